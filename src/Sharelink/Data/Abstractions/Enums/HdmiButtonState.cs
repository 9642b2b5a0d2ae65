namespace Sharelink.Data.Abstractions.Enums
{
	/// <summary>
	/// Display states of the HDMI button.
	/// </summary>
	public enum HdmiButtonState
	{
		None,
		Default,
		On,
		Active,
		Off,
		// shared in a window
		OnAndCool,
		// shared full screen
		OnAndHot
	}
}
