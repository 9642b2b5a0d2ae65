/*
 * Holds UI text constants under PLaceholders.Text. They include field labels, sort option
 * captions, URL scheme prefixes, HDMI captions, notices about removed login settings and a
 * password mask. Several are composite format strings whose {0} and {1} slots the caller fills.
 */
namespace Sharelink.Data.Abstractions
{
	public static class PLaceholders
	{
		public static class Text
		{
			public const string up = "up";
			public const string down = "down";
			public const string DefaultUsername = "Default Username";
			public const string Role = "Role";
			public const string Password = "Password";
			public const string AccessCode = "Access Code";
			public const string EnterHostnameOrIPAddress = "Enter Hostname or IP address";
			public const string IP_Address = "IP Address";
			public const string Hostname = "Hostname";

			/// <summary>
			/// The sort captions come in ascending and descending pairs for hostname, IP address
			/// and user count; NumberOfUsersConnected is the plain label.
			/// </summary>
			public const string NumberOfUsersConnected = "Number of Users Connected";
			public const string HostnameAscending = "Hostname (A-Z)";
			public const string HostnameDescending = "Hostname (Z-A)";
			public const string IpAddressAscending = "IP Address (Low-High)";
			public const string IpAddressDescending = "IP Address (High-Low)";
			public const string NumberOfUsersConnectedAscending = "User Count (Low-High)";
			public const string NumberOfUsersConnectedDescending = "User Count (High-Low)";

			public const string EnterCodeToConnect = "Enter Code to Connect";

			public const string http = "http://";
			public const string https = "https://";

			public const string Hdmi = "HDMI";

			public const string HdmiWindow = "HDMI Window";
			public const string HdmiFullScreen = "HDMI Fullscreen";
			/// <summary>
			/// HdmiInstructions has one {0} slot: formatting it with "HDMI 2" gives "Present from
			/// HDMI 2". HdmiInstructionsEmptyString is the same text with "HDMI" already filled in.
			/// </summary>
			public const string HdmiInstructions = "Present from {0}";
			public const string HdmiInstructionsEmptyString = "Present from HDMI";
			public const string ShareOptions = "Share Options";

			public const string Unknown = "Unknown";

			public const string RememberPassword =
				"Remember Password";

			public const string RememberAccessCode =
				"Remember Code";

			public const string AllLoginSettingsHaveBeenRemoved =
				"All login settings have been removed";

			/// <summary>
			/// This string takes two arguments in order, the removed item and then the host name,
			/// e.g. "Removed Password for host1".
			/// </summary>
			public const string RemovedParameterForHostname =
				"Removed {0} for {1}";

			public const string RemovedLoginSettingsForHostname =
				"Removed login settings for {0}";

			/// <summary>
			/// The value starts with a space, so it can be appended straight after a name.
			/// </summary>
			public const string Airplay_Parentheses	= " (AirPlay)";

            public const string DisplayPowerText = "Turn On / Turn Off the display associated with the ShareLink Pro device.";

            public const string WalkThrough = "Walkthrough";
            public const string WalkThrough_Caps = "WALKTHROUGH";

            /// <summary>
            /// A fixed run of asterisks; it is not derived from any actual password.
            /// </summary>
            public const string PASSWORD_MASK = "***************";
        }
	}
}
