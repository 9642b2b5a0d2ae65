/*
 * Wraps one JSON text message received on a websocket connection. The constructor parses the text
 * and records a device error from its returncode. It then classifies the message into a
 * MessageType and logs it, hiding the body for password-related types. Classification reads the
 * top-level "uri" (and sometimes "method", "value" and "returncode") and walks an ordered chain of
 * substring and regex tests, where the first hit wins. Consumers read MessageType, HasError/Error,
 * Params and GetValue<T>, which pulls a typed result out of "value" or "returncode". Properties
 * have private setters and are filled during construction, except Params, whose list callers can
 * still change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using Humanizer;

using Sharelink.Plugin.Utility;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Toolkit.Wrapper
{
    public class MessageEventArgs : EventArgs, IMessageEventArgs
    {

        /// <summary>
        /// Device error codes mapped to readable messages. ScanJsonForErrors turns the first code
        /// it finds in the message text into Error; a code absent from this table leaves Error
        /// null.
        /// </summary>
        private static Dictionary<string, string> PossibleErrors = new Dictionary<string, string>
        {
            {"E01","Invalid input number"},
            {"E06","Invalid switch attempt in this mode / Invalid input channel change"},
            {"E10","Invalid command / Unrecognized command"},
            {"E11","Invalid preset number"},
            {"E12","Invalid port or output number"},
            {"E13","Invalid parameter"},
            {"E14","Not valid for this configuration"},
            {"E17","Invalid command for signal type"},
            {"E18","System/command timed out"},
            {"E21","Invalid room number"},
            {"E22","Busy"},
            {"E24","Privilege violation"},
            {"E25","Device not present"},
            {"E26","Maximum number of connections exceeded"},
            {"E27","Invalid event number"},
            {"E28","Bad filename / File not found"},
            {"E30","Hardware Failure (followed by colon and descriptor #)"},
            {"E31","Attempt to break Port Pass-thru when not set"},
            {"E32","Incorrect V-Chip password"},
            {"E33","Bad file type or size"},
            {"E34","Key does not exist"}
        };

        /// <summary>
        /// Backing list for Params, created on first access.
        /// </summary>
        private List<string> _params;
        /// <summary>
        /// con_id is this client's connection id. The classifier builds the user-name and
        /// local-stream-count uris from it and compares it with the id in an approval notification,
        /// so the default 0 only fits messages that do not depend on it. The steps below run in
        /// order: ScanJsonForErrors needs ParsedJson, and classification needs ParsedJobject.
        /// </summary>
        public MessageEventArgs(string json, int con_id = 0)
        {
            // Null or empty input throws here; whitespace-only text passes this check and fails in
            // JObject.Parse instead.
            if (string.IsNullOrEmpty(json))
            {
                throw new ArgumentNullException("'json' is null!");
            }

            MessageType = MessageType.None;
            OriginalJson = json;
            ConnectionID = con_id;
            try
            {
                // JObject.Parse throws on malformed JSON or on a root that is not an object (for
                // example an array); the catch rethrows, so the constructor fails rather than
                // producing a None message.
                ParsedJobject = JObject.Parse(json);
                // ParsedJson is the re-serialised, indented form; error scanning, logging and
                // GetValue all work from this text, not from OriginalJson.
                ParsedJson = ParsedJobject.ToString();
                // Error detection does not depend on the type, so a message can classify normally
                // and still carry an Error.
                ScanJsonForErrors();
                MessageType = this.GetMessageType();
                if (MessageType == MessageType.None)
                {
                    // Unclassified messages are logged in full at Warning level.
                    string text = "*****WARNING*****  MESSAGE TYPE ASSIGNED 'MessageType.None'\r\n" + ParsedJson;
                    CrossUtility.Current.DebugLogger.Trace(LogLevel.Warning, text);
                }else
                {
                    // Password-related types (see CarriesSecret) log a placeholder instead of the
                    // body; every other type logs the full parsed JSON at Info level.
                    string logged = CarriesSecret(MessageType) ? "[payload hidden]" : ParsedJson;
                    CrossUtility.Current.DebugLogger.Trace(LogLevel.Info, "RECEIVED:" + MessageType.ToString() + "\r\n" + logged);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Tests run top to bottom and the first match returns, so order decides the result
        /// whenever a uri satisfies more than one test. For example, any uri containing "ping"
        /// anywhere becomes ping before any later test is tried. IndexOf tests are plain substring
        /// checks; HasMatch tests treat the ReplyTo value as a case-insensitive regex. A uri that
        /// matches nothing gives None.
        /// </summary>
        private MessageType GetMessageType()
        {
            if (string.IsNullOrWhiteSpace(this.OriginalJson))
            {
                return MessageType.None;
            }
            // A uri missing from the top level comes back as string.Empty and yields None; a
            // non-string uri is compared in its JSON text form.
            string tokenValue = this.GetTokenValue(this.ParsedJobject, "uri");

            // Several notification uris count only when method is "pub", and the bye uris only
            // when it is "del"; under any other method those uris fall through to later tests.
            var method = this.GetTokenValue(this.ParsedJobject, "method");
            if (tokenValue == string.Empty)
            {
                return MessageType.None;
            }
            if (tokenValue.IndexOf("ping") >= 0)
            {
                return MessageType.ping;
            }

            if (tokenValue.IndexOf("write_file") >= 0)
            {
                return MessageType.write_file;
            }

            // A register reply becomes max_count only when returncode contains an "e" in any case
            // and value contains "Max connection count reached." ignoring case. For example,
            // returncode "E26" with that text gives max_count, while returncode "0" gives
            // register.
            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.Register) >= 0)
            {
                string tokenValueByName = this.GetTokenValue(this.ParsedJobject, "value");

                string returnCode = GetTokenValue(this.ParsedJobject, "returncode");
                if ((returnCode?.ToLower().Contains("E".ToLower()) ?? false)
                    && tokenValueByName?.ToLower().Contains("Max connection count reached.".ToLower()) == true)
                {
                    return MessageType.max_count;
                }

                return MessageType.register;
            }
            // The user-name reply uri is built from ConnectionID, so it only matches replies
            // addressed to this connection's id.
            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.UserName(ConnectionID)) >= 0)
            {
                return MessageType.user_name;
            }
            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.UserNameChangedNotification) && method == "pub")
            {
                return MessageType.user_name_changed_notification;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ConnectionDetails) >= 0)
            {
                return MessageType.connection_detail;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.StreamsDetail) >= 0)
            {
                return MessageType.streams_detail;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ConnectionChanged) >= 0)
            {
                return MessageType.connection_changed;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.StreamChanged) >= 0)
            {
                return MessageType.stream_changed;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.AudioPortChanged) >= 0)
            {
                return MessageType.audio_port_changed;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.VideoPortChanged) >= 0)
            {
                return MessageType.video_port_changed;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.SubscribeToPasswordChanged) >= 0)
            {
                return MessageType.password_changed;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ModeratorPassword) >= 0)
            {
                return MessageType.read_moderator_password;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ParticipantPassword) >= 0)
            {
                return MessageType.read_participant_password;
            }

            // A full-screen HDMI uri that contains "error" in any case does not return here; it
            // falls through to the later tests and may end as another type or as None.
            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.PlayFullScreenHdmi) >= 0 || tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.SubscribeToFullScreenHDMIUpdate) >= 0)
            {
                if (!tokenValue.ToLower().Contains("error"))
                {
                    return MessageType.play_full_screen_hdmi;
                }
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.FullScreenHdmiDetails) >= 0)
            {
                return MessageType.full_screen_hdmi_details;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.StopFullScreenHdmi) >= 0)
            {
                return MessageType.stop_full_screen_hdmi;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.SetCurrentModeToModerator) >= 0)
            {
                return MessageType.set_current_mode_to_moderator;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.SessionConnectionsDetails) >= 0)
            {
                return MessageType.session_connections_details;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.SessionStreamsDetails) >= 0)
            {
                return MessageType.session_streams_details;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.SessionAudioPortDetails) >= 0)
            {
                return MessageType.session_audio_port_details;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.SessionVideoPortDetails) >= 0)
            {
                return MessageType.session_video_port_details;
            }
            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ConnectionCount) >= 0)
            {
                return MessageType.connection_count;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.GlobalStreamsCount) >= 0)
            {
                return MessageType.global_streams_count;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.XCoordinateChangedNotification) || this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.YCoordinateChangedNotification))
            {
                return MessageType.coordinate_Changed_Notification;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.UnmutedVideoPortsCount) >= 0)
            {
                return MessageType.unmuted_video_ports_count;
            }

            // Like the user-name check, the local stream count uri is built from ConnectionID.
            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.LocalConnectionStreamsCount(ConnectionID)) >= 0)
            {
                return MessageType.local_streams_count;
            }
            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.StreamsCountSub))
            {
                return MessageType.stream_count;
            }
            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ConfirmationMode) >= 0)
            {
                return MessageType.confirm_mode;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.PlayHdmi) >= 0)
            {
                return MessageType.play_hdmi;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.StopHdmi) >= 0)
            {
                return MessageType.stop_hdmi;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.Hdmi) >= 0)
            {

                return MessageType.get_hdmi;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.MacAddressPortA) >= 0 || tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.MacAddressPortB) >= 0)
            {
                return MessageType.mac_address;
            }


            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.RequestStream) >= 0)
            {

                return MessageType.DidRequestStreams;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.PlayStream) >= 0)
            {

                return MessageType.play_stream;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.FileExtensions) >= 0)
            {

                return MessageType.file_extensions;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ListFiles) >= 0)
            {
                return MessageType.list_files;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.Firmware) >= 0)
            {
                return MessageType.DidRetrieveFirmware;
            }

            // A plain substring test: any uri containing "join" ends here unless an earlier test
            // matched it.
            if (tokenValue.IndexOf("join") >= 0)
            {
                return MessageType.join;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.UploadPath))
            {
                return MessageType.uf_upload_path;
            }

            if (tokenValue.IndexOf("sdp_offer") >= 0)
            {
                return MessageType.sdp_offer;
            }

            if (tokenValue.IndexOf("ice_candidate") >= 0)
            {
                return MessageType.ice_candidate;
            }

            if (tokenValue.IndexOf("sdp_answer") >= 0)
            {
                return MessageType.sdp_answer;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.Model) >= 0)
            {
                return MessageType.model;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.HostName) >= 0)
            {

                return MessageType.name;
            }

            // Bye uris count only with method "del"; the same uri under another method continues
            // down the chain.
            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.StreamBye) && this.GetTokenValue(this.ParsedJobject, "method") == "del")
            {
                return MessageType.stream_bye;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ConnectionBye) && this.GetTokenValue(this.ParsedJobject, "method") == "del")
            {
                // The reason text sits at value.value. Only the exact, case-sensitive string
                // "Deleted by moderator" marks a moderator removal; anything else, including a
                // missing field, counts as removal by the system.
                if ((string)this.ParsedJobject.SelectToken("value")?.SelectToken("value") == "Deleted by moderator")
                {
                    return MessageType.deleted_by_moderator_bye;
                }
                return MessageType.deleted_by_system_bye;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.SubscribeToUnifiedThumbnailUpdate) >= 0)
            {
                return MessageType.SubscribeToUnifiedThumbnailChange;
            }
            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.SubscribeToConnectionApproved) >= 0)
            {
                return MessageType.subscribe_connection_approved;
            }
            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.SubscribeToAccessModeChanged) >= 0)
            {
                return MessageType.access_mode_changed;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ConnectionModeratorNotificationRegx) && method == "pub")
            {
                return MessageType.connection_changed_to_moderator;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.AccessModeChangedNotification) && method == "pub")
            {
                return MessageType.access_mode_changed_notification;
            }

            if (tokenValue.IndexOf("video_thmbnail_update") >= 0)
            {
                return MessageType.video_thmbnail_update;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.NotificationToUnifiedThumbnailUpdate) >= 0)
            {
                return MessageType.unified_thumbnail_update;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.DeleteFile) >= 0)
            {
                return MessageType.delete_file;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.AudioPortMuteNotification))
            {
                // Takes the participant id as the first run of digits and dots in the uri. The uri
                // is split on every run of other characters, and lone "." or empty pieces are
                // dropped. For example, "x/12/y" splits to "", "12", "" and yields "12". If the
                // uri holds no digits, FirstOrDefault returns null and the ToString call throws.
                string participantId = Regex.Split(this.ParsedJobject.SelectTokens("uri").FirstOrDefault().ToString(), "[^0-9\\.]+").Where((string c) => c != "." && c.Trim() != "").FirstOrDefault().ToString();
                // The id is appended to Params for the caller to read after classification; within
                // this class, this branch is the only place that adds to it.
                this.Params.Add(participantId);
                return MessageType.audio_port_mute_notification;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.AdminPasswordChangedNotification))
            {
                return MessageType.admin_password_changed_notification;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.UserPasswordChangedNotification))
            {
                return MessageType.user_password_changed_notification;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ModeratorPasswordChangedNotification))
            {
                return MessageType.moderator_password_changed_notification;
            }

            // GetTokenValue uses JToken.ToString, so a JSON boolean true reads as "True"; a false
            // or missing value skips this branch.
            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ConnectionApprovedNotificationRegx) && this.GetTokenValue(this.ParsedJobject, "value") == "True")
            {
                // The fourth segment of the uri, split on '/', is the connection id. ElementAt
                // throws if there are fewer than four segments. A match with our own ConnectionID
                // is the moderator's approval of this client; any other id is another
                // participant's approval.
                var id = tokenValue.Split('/')?.ElementAt(3);
                int res;
                if (id != null && int.TryParse(id, out res))
                {
                    if (res == ConnectionID)
                    {
                        return MessageType.SetAddrConfirm;
                    }
                    else
                    {
                        return MessageType.connection_approved_notification;

                    }
                }
                else
                {
                    // A non-numeric fourth segment returns None at once instead of trying the
                    // later tests.
                    return MessageType.None;
                }
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ParticipantConnectionApproved))
            {
                return MessageType.participant_connection_approved;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.VideoPortMuteNotification))
            {
                return MessageType.video_port_mute_notification;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.StreamChangedNotification))
            {
                return MessageType.stream_changed_notification;
            }
            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.ConnectionChangedNotification))
            {
                return MessageType.connection_changed_notification;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.AudioPortChangedNotification))
            {
                return MessageType.audio_port_changed_notification;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.VideoPortChangedNotification))
            {
                return MessageType.video_port_changed_notification;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.UnifiedThumbnailPath) >= 0)
            {
                return MessageType.unified_thumbnail_path;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.AvailableSpace) >= 0)
            {
                return MessageType.available_space;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.StreamPlayerStatusChanged) && method == "pub")
            {
                return MessageType.stream_player_status_changed;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.HdmiSignalStatusNotification))
            {
                return MessageType.hdmi_status_notification;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.HdmiSignalStatusChanged))
            {
                return MessageType.hdmi_status_changed;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.GetHdmiDetails))
            {
                return MessageType.hdmi_details;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.HdmiNameChanged))
            {
                return MessageType.hdmi_name_changed;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.HdmiNameNotification))
            {
                return MessageType.hdmi_name_notification;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.EnableHDMIButtonsChanged))
            {
                return MessageType.share_hdmi_enable_changed;
            }

            if (this.HasMatch(tokenValue, Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.EnableHDMIButtonsNotification))
            {
                return MessageType.share_hdmi_enable_notification;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.Path_AccessMode) >= 0)
            {
                return MessageType.access_mode;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.WebShareDisabled) >= 0)
            {
                return MessageType.web_share_disabled;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.WebShareDisabled_replyto) >= 0)
            {
                return MessageType.web_share_disabled;
            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.WebShareAuthMode) >= 0)
            {
                return MessageType.web_share_auth_mode;

            }

            if (tokenValue.IndexOf(Sharelink.Data.Abstractions.Websocket.MessageCenter.Message.ReplyTo.WebShareAuthMode_replyto) >= 0)
            {
                return MessageType.web_share_auth_mode;
            }
            return MessageType.None;
        }

        /// <summary>
        /// Reads only top-level properties, by exact name. A string returns its raw text without
        /// quotes, and other tokens return their JSON text (objects and arrays indented). A missing
        /// key returns string.Empty, never null, which is why callers compare against string.Empty.
        /// </summary>
        private string GetTokenValue(JObject localParsedJObject, string key)
        {
            JToken jToken = null;
            if (localParsedJObject.TryGetValue(key, out jToken))
            {
                return jToken.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Treats regx as a regular expression, not literal text, so metacharacters in a ReplyTo
        /// value keep their regex meaning. Matching ignores case and lets "." match newlines.
        /// Callers pass the uri string as the first argument.
        /// </summary>
        private bool HasMatch(string json, string regx)
        {
            return Regex.Matches(json, regx, RegexOptions.IgnoreCase | RegexOptions.Singleline).Count > 0;
        }

        /// <summary>
        /// Decides which types have their body replaced in the receive log; a new password-bearing
        /// type has to be listed here, or its body is logged in full.
        /// </summary>
        private static bool CarriesSecret(MessageType type)
        {
            return type == MessageType.read_moderator_password
                || type == MessageType.read_participant_password
                || type == MessageType.password_changed
                || type == MessageType.admin_password_changed_notification
                || type == MessageType.user_password_changed_notification
                || type == MessageType.moderator_password_changed_notification;
        }

        public MessageType MessageType { get; private set; }

        public int ConnectionID { get; private set; }

        public string ParsedJson { get; private set; }
        /// <summary>
        /// The parsed object that every token read in the classifier uses; GetValue parses
        /// ParsedJson again instead of using it.
        /// </summary>
        public JObject ParsedJobject { get; private set; }

        /// <summary>
        /// The exact text passed to the constructor, before re-serialisation.
        /// </summary>
        public string OriginalJson { get; private set; }

        /// <summary>
        /// Sets Error only when the top-level returncode text starts with "E" in any case and one
        /// of the PossibleErrors keys appears anywhere in the message text, not only in returncode.
        /// A returncode of "0", a numeric non-zero code, an unknown E-code or a missing returncode
        /// leaves Error null. For example, returncode "E13" finds key "E13" and sets Error to
        /// "Invalid parameter".
        /// </summary>
        private void ScanJsonForErrors()
        {
            if (string.IsNullOrEmpty(ParsedJson))
            {
                return;
            }
            // A cheap text check before the property lookup. It also matches a "returncode" nested
            // deeper, in which case the top-level lookup below fails and nothing is set.
            if (ParsedJson.IndexOf("returncode") >= 0)
            {
                JToken value = null;

                if (ParsedJobject.TryGetValue("returncode", out value))
                {
                    var rcValue = value.Value<string>();
                    var code = -1;
                    // A returncode that parses as the integer 0 means success. For example, "0"
                    // returns here, while "-1" or "5" skip both branches and leave Error null.
                    if (int.TryParse(rcValue, out code) && code == 0)
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(rcValue) && rcValue.ToUpper().StartsWith("E"))
                    {
                        foreach (var error in PossibleErrors)
                        {
                            // Searches the whole serialised message, so a code mentioned inside
                            // value text also counts; the first key found while enumerating the
                            // table wins.
                            if (ParsedJson.IndexOf(error.Key) >= 0)
                            {
                                Error = new InvalidOperationException(error.Value);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null unless ScanJsonForErrors recognised a device error code; this class only stores it
        /// and never throws it.
        /// </summary>
        public Exception Error { get; private set; }



        public bool HasError
        {
            get { return Error != null; }
        }



        /// <summary>
        /// Never null: an empty list is created on first read. It holds values the classifier
        /// extracts from the uri; in this class, that is the participant id of an audio-port mute
        /// notification.
        /// </summary>
        public List<string> Params
        {
            get
            {
                return _params ?? (_params = new List<string>());
            }
            private set { _params = value; }
        }

        /// <summary>
        /// Parses ParsedJson again and uses the first of top-level "value" or "returncode" that is
        /// present. If that token is an object and its valueTokenKey property converts to a
        /// non-null T, that property is returned; otherwise the whole token is converted to T. For
        /// example, {"value":{"id":7}} with GetValue&lt;int&gt;() returns 7. Throws
        /// InvalidOperationException when neither key exists or when valueTokenKey is empty.
        /// </summary>
        public T GetValue<T>(string valueTokenKey = "id")
        {
            if (valueTokenKey == string.Empty)
            {
                throw new InvalidOperationException("ValueTokenKey Cannot be empty.");
            }
            var jobject = JObject.Parse(ParsedJson);

            JToken value = null;
            var tokenList = new List<string>() { "value", "returncode" };
            for (int i = 0; i <= tokenList.Count - 1; i++)
            {
                var tokenKey = tokenList[i];
                if (jobject.TryGetValue(tokenKey, out value))
                {
                    // Reaching the last key means no "value" was present, so the result comes from
                    // returncode and a debug note is logged.
                    if (i == tokenList.Count - 1)
                    {

                        CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, "The firmware sent us a message we didn't ask for, or was not ready to receive. (publicaiton).");
                    }
                    if (value.Type == JTokenType.Object && value.Value<T>(valueTokenKey) != null)
                    {
                        return value.Value<T>(valueTokenKey);
                    }

                    return value.Value<T>();
                }
            }
            throw new InvalidOperationException("Cannot get Value from JToken");
        }

    }
}
