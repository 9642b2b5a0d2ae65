/*
 * Declares a Frame subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls {
	public class BorderFrame : Frame {
	}
}
