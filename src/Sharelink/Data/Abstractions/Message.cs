/*
 * Collects the message and title strings shown for connection loss, disconnection, sharing,
 * uploads, file loading, empty device lists and camera permissions. Most are constants. A few are
 * static strings that any code can reassign, and two methods build messages that need a host name
 * or a user name. Titles pair with their messages by name, such as ShareFailedMessageTitle with
 * ShareFailedMessage. Several texts hold {0} and {1} placeholders for string.Format, and line
 * breaks are mostly \r\n with some \n.
 */
using System.Linq;

namespace Sharelink.Data.Abstractions
{
    public static class Message
    {
        public const string UnifiedThumbnailMessage = "Please wait while gathering the presentation view...";
        public const string LostConnectionTitle = "Lost Connection";

        /// <summary>
        /// Upper-case title for the Wi-Fi case; NetworkNotAvailableTitle holds the same word in
        /// mixed case.
        /// </summary>
        public const string WIFINetworkNotAvailableTitle = "OFFLINE";
        public const string WIFINetworkNotAvailableMessage = "It looks like you're not connected to Wi-Fi. Please check your network connection.";
        public const string NetworkNotAvailableTitle = "Offline";

        /// <summary>
        /// Static rather than const, so it can be reassigned at runtime; the same holds for
        /// ConnectTimeoutMessage, IncompatibleHardware, the three Filter messages and
        /// NoSearchResultsFound.
        /// </summary>
        public static string AttemptingToConnect = "Attempting to connect ...";
        public const string CheckNetworkConnection = "It looks like you have gone offline. Please check your network connection.";
        public const string YouHaveBeenDisconnected = "You have been disconnected from the ShareLink Pro device.";
        /// <summary>
        /// Ends with a question and pairs by name with UnsupportedHDMISignalTitle below.
        /// </summary>
        public const string HDMIUnsupportedSignal = "HDMI Signal cannot be supported in window mode.\r\n\r\nView HDMI content in fullscreen layout?";
        public const string UnsupportedHDMISignalTitle = "Unsupported Signal";
        public const string YouHaveBeenDisconnectedByModerator = "The moderator has declined your access to the session.";
        public const string YouHaveBeenDisconnectedTitle = "Session Ended";
        public const string YouHaveBeenDisconnectedForStandByModeMessage = "The session has ended because an administrator has enabled Expo mode.";
        public const string YouHaveBeenDisconnectedForSystemResetMessage = "The system settings have been reset. Please try reconnecting or contact your administrator.";
        public const string YouHaveBeenDisconnectedByModeratorFromActiveSessionPendingParticipant = "You have been disconnected by the moderator from the session";

        /// <summary>
        /// NoConnectionDeviceNotAdded holds exactly this text, and NoConnectionButDeviceAdded
        /// extends it with a second paragraph.
        /// </summary>
        public const string NoConnection = "Connection has not been made for this device.";
        public const string NoConnectionButDeviceAdded = "Connection has not been made for this device.\r\n\r\nThis device has been added to the list.";
        /// <summary>
        /// The caller fills {0} and {1} with string.Format, and each value sits on a line of its
        /// own before the closing sentence.
        /// </summary>
        public const string NoConnectionButDeviceAddedWindows = "Connection has not been made to this ShareLink Pro:\r\n\r\n{0}\r\n{1}\r\n\r\nThis ShareLink Pro has been added to the list.";
        public const string NoConnectionButDeviceAddedTitle = "Connection Unsuccessful";
        public const string NoConnectionDeviceNotAdded = "Connection has not been made for this device.";
        /// <summary>
        /// Same template as the one above, without its last paragraph.
        /// </summary>
        public const string NoConnectionDeviceNotAddedWindows = "Connection has not been made to this ShareLink Pro:\r\n\r\n{0}\r\n{1}";
        public static string ConnectTimeoutMessage = "This ShareLink Pro device cannot be reached.";
        public static string IncompatibleHardware = "Incompatible Hardware";

        public static string NoConnectionFor(string hostNameOrIP)
        {
            // Concatenates the argument after a blank line; for "room-1" the message ends with
            // "\r\n\r\nroom-1". A null argument is concatenated as an empty string.
            return "Connection has not been made to this ShareLink Pro:\r\n\r\n" + hostNameOrIP;
        }

        public const string iOSMirrorScreenWarning = "Launch the Control Center to share your screen with an iOS device. From Control Center, tap 'Screen Mirroring' and select the ShareLink Pro device you would like to share to.";
        public const string iOSMirrorScreenWarningTitle = "Mirror Screen";
        public const string ShareFailedMessage = "Please try again.";
        public const string ShareFailedMessageTitle = "Sharing Failed";
        /// <summary>
        /// The limit of four shares is written into the text only; nothing here enforces it.
        /// </summary>
        public const string CannotShareMessage = "Only 4 contents are allowed to be shared concurrently in a presentation.\n\nStop a shared content first before starting a new one.";
        public const string CannotShareMessageTitle = "Cannot Share Content";

        public static string YouHaveBeenDisconnectedByModeratorFromActiveSession(string mUserName)
        {
            // Places the name between "moderator" and "from"; for "Host" it gives "...by the
            // moderator Host from the session.", and null leaves two spaces there.
            return "You have been disconnected by the moderator " + mUserName + " from the session.";
        }

        /// <summary>
        /// One text per device-list filter (all, favorites and manually added), each for when no
        /// devices are found.
        /// </summary>
        public static string Filter_All_NoDevicesFoundMessage = "No ShareLink Pro receivers have been discovered.\r\n\r\nAdd a ShareLink Pro with hostname or IP address in the Manually Added view.";
        public static string Filter_Fav_NoDevicesFoundMessage = "No ShareLink Pro receiver has been\r\nset as a favorite.";
        public static string Filter_Man_NoDevicesFoundMessage = "No ShareLink Pro receiver has been\r\nmanually added.\r\n\r\nTo add a ShareLink Pro receiver, click on the\r\n+ button on the above right corner.";
        public static string NoSearchResultsFound = "No Results";

        public const string TabSharePageTitle = "Let's start presenting content with the following:";
        public const string TabDisconnectPageTitle = "You are connected to:";
        public const string DisconnectAndEndSessionTitle = "Disconnect Everyone and End Session";
        /// <summary>
        /// Uses \n breaks, unlike the \r\n used by most messages here.
        /// </summary>
        public const string DisconnectAndEndSessionQuestion = "Are you sure you want to end this presentation session?\n\nEnding the session will disconnect everyone from the ShareLink Pro device.";

        public const string SpaceAvailableExceededTitle = "Space Available Exceeded";
        public const string SpaceAvailableExceededMessage = "The file you are attempting to share exceeds the space available on ShareLink Pro.";

        public const string UploadErrorTitle = "Upload Error";
        public const string UploadErrorMessage = "File could not be uploaded.";

        public const string InvalidFormatTitle = "Invalid Format";
        public const string InvalidFormatMessage = "The image or video being shared has content that does not match the source extension.";

        public const string NoInternetConnectionTitle = "Is Internet connection down?";
        public const string NoInternetConnectionMessage = "The file selected to download requires ACTIVE Internet connection. Make sure your Internet connection is up.";

        public const string StopSharingMediaItemTitle = "Stop Sharing Media Item";
        public const string StopSharingMediaItemQuestion = "Are you sure you want to stop sharing the following media item?";

        public const string IsModeratedSessionTitle = "This is now a Moderated Session.";
        public const string IsModeratedSessionText1 = "A moderator may end your session and shared items.";
        /// <summary>
        /// Begins with a space, so a name joined in front, such as "Host", reads "Host is the
        /// moderator."
        /// </summary>
        public const string IsModeratedSessionText2 = " is the moderator.";

        public const string TakePhotoUploadingFilesTitleText = "Uploading file";
        public const string TakePhotoUploadStalledTitleText = "Another upload in progress... Please wait.";
        /// <summary>
        /// The caller fills {0} through string.Format; the other three upload texts are plain.
        /// </summary>
        public const string TakePhotoUploadErrorTitleText = "Error uploading file: {0}";
        public const string TakePhotoUploadCanceledTitleText = "Upload canceled.";

        public const string NetworkConnectionIssueTitle = "Network Connection Issue";
        public const string NetworkFileLoadingIssueMessage = "Failed to load file due to network connection issue.";
        public const string OperationCancelledTitle = "Cancel Operation";
        public const string OperationCancelledMessage = "Operation is canceled.";
        public const string ErrorLoadingFileTitle = "Error Loading File";
        public const string ErrorLoadingFileFromNetworkMessage = "Error loading file from network.";
        public const string ErrorOccurredLoadingFileMessage = "Error occurred in loading file.";

        public const string CameraPermissionRequestTitle = "Permission Request?";
        /// <summary>
        /// Seven variants, one for each non-empty combination of Photos, Camera and Microphone; the
        /// caller picks one by which of the three it names.
        /// </summary>
        public const string CameraPermissionRequestMessage_PhotosCameraMicrophone = "To take pictures, please allow ShareLink Pro permission to use Photos, Camera, and Microphone from the Settings menu.";
        public const string CameraPermissionRequestMessage_PhotosCamera = "To take pictures, please allow ShareLink Pro permission to use Photos and Camera from the Settings menu.";
        public const string CameraPermissionRequestMessage_PhotosMicrophone = "To take pictures, please allow ShareLink Pro permission to use Photos and Microphone from the Settings menu.";
        public const string CameraPermissionRequestMessage_CameraMicrophone = "To take pictures, please allow ShareLink Pro permission to use Camera and Microphone from the Settings menu.";
        public const string CameraPermissionRequestMessage_Photos = "To take pictures, please allow ShareLink Pro permission to use Photos from the Settings menu.";
        public const string CameraPermissionRequestMessage_Camera = "To take pictures, please allow ShareLink Pro permission to use Camera from the Settings menu.";
        public const string CameraPermissionRequestMessage_Microphone = "To take pictures, please allow ShareLink Pro permission to use Microphone from the Settings menu.";
    }
}
