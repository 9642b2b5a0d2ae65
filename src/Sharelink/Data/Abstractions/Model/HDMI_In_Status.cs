/*
 * Lists HDMI input signal states, with signal as the zero default.
 */
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Data.Abstractions.Model
{
	public enum HDMI_In_Status
	{
		signal = 0,
		no_signal,
		unsupported_signal,
		hdcp_content
	}
}
