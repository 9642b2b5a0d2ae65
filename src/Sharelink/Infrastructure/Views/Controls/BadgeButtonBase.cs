/*
 * Abstract button base that can start with an image and that reports every size allocation to
 * ButtonSizeAllocated listeners after the base layout has run.
 */
using System;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views.Controls {
	public abstract class BadgeButtonBase : SharelinkButtonBase {
		public BadgeButtonBase() {
		}

		public BadgeButtonBase(FileImageSource fileImageSource)
			: this() {
			Image = fileImageSource;
		}

		public event EventHandler<SizeAllocatedEventArgs> ButtonSizeAllocated;

		protected override void OnSizeAllocated(double width, double height) {
			base.OnSizeAllocated(width, height);

			// Without subscribers, no event args are created and nothing is raised.
			if (ButtonSizeAllocated != null)
				ButtonSizeAllocated(this, new SizeAllocatedEventArgs(width, height));
		}
	}
}
