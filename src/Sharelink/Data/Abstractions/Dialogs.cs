/*
 * Holds the user-facing text for connection, login, role, sharing and device-list dialogs as
 * constants, plus two methods that fill values into message templates. Entries ending in Message,
 * Title or Caption pair up by name. Several texts come in both an upper-case form and a mixed-case
 * form. Some constants contain {0} placeholders and are meant for string.Format rather than for
 * display as they stand.
 */
namespace Sharelink.Data.Abstractions
{
    public static class Dialogs
    {
        /// <summary>
        /// Nested so that callers write Dialogs.Text.Name; the outer class holds nothing else.
        /// </summary>
        public static class Text
        {
            /// <summary>
            /// Plain constants for short labels and titles; anything that needs a runtime value is
            /// a method or a {0} template.
            /// </summary>
            public const string WaitingForModApproval = "Waiting for moderator approval";
            public const string NearbyDevices = "Nearby devices...";
            public const string Connecting = "Connecting...";
            public const string CodeNotWorkingOrUnavailable = "Code not working or unavailable? Try searching for devices.";
            public const string EnterCodeShownOnDisplay = "Enter code shown on display";
            public const string AttemptingToJoin = "Attempting to Join";
            public const string RememberRole = "Remember Role";
            public const string RememberPassword = "Remember Password";
            public const string RememberCode = "Remember Code";
            public const string UpdatePassword = "Update Password";
            public const string UpdateCode = "Update Code";
            public const string Moderators = "Moderators";
            public const string Participants = "Participants";

            /// <summary>
            /// Inserts both version strings as given, with no checks; for example "2.1" and "1.0"
            /// fill the two slots of the sentence in that order.
            /// </summary>
            public static string IncompatibleFirmwareVersionMessage(string swVersion, string fwVersion)
            {
                return $"Software verion {swVersion} is incompatible with Firmware Version {fwVersion}.";
            }

            /// <summary>
            /// Builds two short lines, three blank lines, then the reason, all broken with \r\n;
            /// for example code 5 with text "Busy" ends in "Reason Code: 5:Busy".
            /// </summary>
            public static string UnableToShareMessage(long reasonCode, string reasonText)
            {
                return $"We were unable to share your content at this time.\r\nPlease try again.\r\n\r\n\r\nReason Code: {reasonCode}:{reasonText}";
            }

            /// <summary>
            /// Made by joining three literals, so the text holds two \r\n breaks and is still a
            /// compile-time constant.
            /// </summary>
            public const string MODERATOR_DESCRIPTION = "A moderator can accept or decline\r\n"+
                "participants, stop shared content and\r\n"+ 
                "remove active participants from a session.";
            public const string PARTICIPANT_DESCRIPTION = "A participant can request to join a session\r\nbut must be approved by a moderator.";

            public const string PASSWORD = "PASSWORD";
            /// <summary>
            /// Template whose {0} takes a role name; string.Format with "MODERATOR" gives
            /// "MODERATOR PASSWORD".
            /// </summary>
            public const string ROLE_PASSWORD = "{0} PASSWORD";
            public const string SELECTROLE = "SELECT ROLE";

            public const string ENTERCODE = "ENTER CODE";
            public const string ADDSHARELINK = "ADD A SHARELINK PRO";

            public const string WAITING_FOR_APPROVAL = "WAITING FOR APPROVAL";

            public const string CONNECTIONERROR = "CONNECTION ERROR";

            public const string EnterPassword = "ENTER PASSWORD";
            public const string AddSharelink = "Add ShareLink Pro";

            public const string ConfigurationChangedTitle = "Configuration Changed";
            public const string ConfigurationChangedMessage = "Configuration has changed. Please re-enter credentials.";

            public const string PasswordClearedSinceTheAssociatedRoleWasNeverSaved = "Save role to remember password.";
            
            public const string InvalidPassword = "INVALID PASSWORD";
            public const string InvalidAccessCode = "INVALID CODE";

            public const string InvalidPasswordTryAgain = "Invalid Password. Try Again.";
            
            public const string InvalidELSCodeMessage = "Code does not match any nearby ShareLink Pro devices.";
            public const string InvalidPasswordMessage = "Invalid Password.Please try again";
            public const string PleaseTryAgain = "Please try again";
            public const string InvalidAccessCodeTryAgain = "Invalid Access Code. Try Again.";
            /// <summary>
            /// The caller fills {0} through string.Format; the template itself adds only the word
            /// "Invalid".
            /// </summary>
            public const string InvalidIPAddressHostName = "Invalid {0}";
            /// <summary>
            /// {0} takes the device name, which appears inside single quotes.
            /// </summary>
            public const string DeviceAlreadyExistsMessage = "Device '{0}' already exists";
            public const string YouAreConnectedToSharelink = "You are connected to ShareLink Pro:";
            public const string CONNECTED = "CONNECTED";

            public const string PresentFromHdmiInputCaption = "Present from HDMI Input";
            /// <summary>
            /// Same text as Part1 and Part2 joined with "\n\n". The split pair holds the two
            /// sentences separately, and this message breaks lines with \n rather than \r\n.
            /// </summary>
            public const string PresentFromHdmiInputMessage = "Present from HDMI by plugging your source into the ShareLink Pro HDMI cable and activate from this screen.\n\nSwitch to fullscreen mode for unsupported signals.";
            public const string PresentFromHdmiInputMessagePart1 = "Present from HDMI by plugging your source into the ShareLink Pro HDMI cable and activate from this screen.";
            public const string PresentFromHdmiInputMessagePart2 = "Switch to fullscreen mode for unsupported signals.";
            public const string PresentFromHdmiInputOkButtonText = "CLOSE";
            public const string IncompatibleFirmwareVersionTitle = "Incompatible Firmware Version";
            public const string UnsuccessfulConnection = "Connection Unsuccessful";
            public const string MaxConnectionCountTitle = "Maximum Connections";
            public const string MaxConnectionCount = "The maximum number of connections has been exceeded.";
            public const string EnableWebShare = "Enable WebView";
            public const string WebShareFooter = "WebView allows users to remotely view meeting content through a web portal.";
            public const string LockoutRowCardTapTitle = "Device Unavailable";
            public const string LockoutRowCardTapMessage = "We are unable to connect to this device while it is locked in Expo Mode. Contact an administrator to disable this feature.";
            public const string UnableToShareTitle = "Unable to Share";
            public const string PendingParticipantNotificationTitle = "Someone wants to join this session";
        }
    }
}
