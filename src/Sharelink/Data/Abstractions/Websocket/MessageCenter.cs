/*
 * Builds JSON request text from a key-to-path table that is read once from an embedded resource,
 * and builds an answer to an incoming message in Ping. SetAppResource supplies the i_a01 instance
 * that ParseUris hands the resource bytes to. The lazy Uris property then parses the result into a
 * dictionary, and every builder and every ReplyTo getter reads that dictionary by key. Each
 * builder assembles a JObject from method, uri and, for most of them, replyto and value
 * properties, and returns it serialized. Most builders append the shared MessageId counter to
 * replyto and advance it, so consecutive messages get consecutive suffixes. Do_FW_1_5_0_13
 * rewrites some of the cached values in place, and later lookups see the rewritten text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanterex.Platform.Abstractions;

namespace Sharelink.Data.Abstractions.Websocket
{
    /// <summary>
    /// Static container with no state of its own; the lookup table, the counter and the builders
    /// all live in the nested Message class.
    /// </summary>
    public static class MessageCenter
    {
        /// <summary>
        /// Every member is static, so the parsed table and the MessageId counter are shared by all
        /// callers in the process. SetAppResource has to run before any builder or ReplyTo getter
        /// is used.
        /// </summary>
        public static class Message
        {
            /// <summary>
            /// Stays null until the Uris getter first runs ParseUris. After that it is kept for the
            /// life of the process and is never rebuilt, even if SetAppResource is called again
            /// with a different argument.
            /// </summary>
            private static Dictionary<string, string> urisDictionary = null;
            /// <summary>
            /// Assigned by SetAppResource and read only inside ParseUris. It must be set before the
            /// table is first built, because ParseUris calls z on it.
            /// </summary>
            private static i_a01 appResource;
            #region Properties
            /// <summary>
            /// Shared counter that most builders read with a post-increment. A builder uses the
            /// current value in its replyto and leaves the next value for the following call.
            /// Starting from 0, the first such message ends in /0 and the second in /1.
            /// </summary>
            static long MessageId = 0;

            /// <summary>
            /// Public names and values. The builders below use replyto and value as JSON property
            /// names, and approved as a key inside Join's value. The rest are available to code
            /// outside this class.
            /// </summary>
            public const string replyto = "replyto";
            /// <summary>
            /// Property names that every message built here carries; uri is also the name that Ping
            /// rewrites.
            /// </summary>
            private const string method = "method";
            private const string uri = "uri";

            /// <summary>
            /// Values written into the method property: set writes, get reads, and a deletion is
            /// sent as the shorter spelling "del", not "delete".
            /// </summary>
            private const string set = "set";
            private const string get = "get";
            private const string delete = "del";
            public const string value = "value";
            public const string full_control = "full_control";
            public const string current_mode = "current_mode";
            public const string runtime = "runtime";
            public const string moderated = "moderated";
            public const string mode = "mode";
            public const string ip_address = "ip_address";
            public const string mac_address = "mac_address";
            /// <summary>
            /// The leading underscore is required because fixed is a C# keyword; the string value
            /// itself has no underscore.
            /// </summary>
            public const string _fixed = "fixed";
            public const string name = "name";
            public const string random = "random";
            public const string els_pin = "els_pin";
            public const string number = "number";
            public const string path_sm = "path_sm";

            public const string none = "none";
            public const string unknown = "unknown";

            public const string continuous = "continuous";
            public const string disabled = "disabled";
            public const string temporary = "temporary";
            public const string moderator = "moderator";
            public const string participant = "participant";

            public const string approved = "approved";
            #endregion

            #region OldJsonProperties
            /// <summary>
            /// Private names used only for properties nested inside a message's value object, such
            /// as the register profile, the stream request, the SDP offer or the display power
            /// command.
            /// </summary>
            private const string type = "type";
            private const string async_uri_template = "async_uri_template";
            private const string description = "description";
            private const string flags = "flags";
            private const string data = "data";
            private const string sdpMLineIndex = "sdpMLineIndex";
            private const string sdpMid = "sdpMid";
            private const string candidate = "candidate";

            private const string path = "path";
            private const string audio_video = "audio_video";
            private const string device_name = "device_name";
            private const string user_name = "user_name";
            private const string credentials = "credentials";
            private const string confirmation_code = "confirmation_code";
            private const string profile = "profile";
            private const string client_id = "client_id";
            private const string ml_app = "ml_app";
            private const string offer = "offer";
            private const string sdp = "sdp";
            private const string cmd_type = "cmd_type";
            private const string cmd_data = "cmd_data";
            private const string pwron = "pwron";
            private const string pwroff = "pwroff";
            #endregion

            /// <summary>
            /// An explicit static constructor, even an empty one, stops the type from being marked
            /// beforefieldinit. The static field initializers therefore run at first use of Message
            /// rather than at a time the runtime chooses earlier.
            /// </summary>
            static Message()
            {
            }

            /// <summary>
            /// Reading Uris.Count() forces the lazy getter to run ParseUris now, so the first call
            /// to SetAppResource is where a missing or malformed resource surfaces. The count
            /// itself is not used afterwards. If the table was already built, this only reads the
            /// cached dictionary.
            /// </summary>
            private static void InitializeUriDictionary()
            {
                int uriCount = Uris.Count();
            }

            /// <summary>
            /// Must run before any builder or ReplyTo getter, since they all read Uris and the
            /// table cannot be built without appResource. A null argument throws before the
            /// assignment, so the previously stored value stays in place.
            /// </summary>
            public static void SetAppResource(i_a01 arg1)
            {
                if (arg1 == null)
                {
                    throw new ArgumentNullException("'arg1' cannot be null!");
                }
                appResource = arg1;
                // Runs after the assignment so that the parse can use the new appResource. If the
                // table was built earlier, nothing is reparsed.
                InitializeUriDictionary();
            }

            /// <summary>
            /// Reads the embedded resource from the assembly of the method that calls this one,
            /// which here is the Uris getter. It converts the stream with ToArray, hands that
            /// together with false to appResource.z, and reads the GetBytes result as text lines of
            /// the form key~value. Each key may appear only once. If a key repeats, an exception
            /// leaves this method, no table is stored, and the next Uris read tries the whole parse
            /// again.
            /// </summary>
            private static Dictionary<string, string> ParseUris()
            {
                // Filled locally and only handed back on success, so a failure part-way never
                // leaves a half-filled dictionary in urisDictionary.
                Dictionary<string, string> dic = new Dictionary<string, string>();
                // GetManifestResourceStream matches the full resource name including its namespace
                // prefix, and returns null when no resource has that exact name. The using block
                // disposes the stream when the parse ends.
                using (Stream s = Assembly.GetCallingAssembly().GetManifestResourceStream("Sharelink.Data.Abstractions.uris.png"))
                {
                    // Wrapping the bytes in a MemoryStream lets StreamReader read them line by
                    // line, with its default UTF-8 decoding and byte-order-mark detection.
                    using (StreamReader sr = new StreamReader(new MemoryStream(appResource.z(s.ToArray(), false).GetBytes())))
                    {
                        string line = string.Empty;
                        // ReadLine returns null only at the end of the data, so every line, blank
                        // ones included, reaches the split below.
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Empty segments are dropped, so "a~~b" gives two parts and "a~b~c"
                            // gives three, the third of which is ignored. Every line, including a
                            // blank one, must yield at least two non-empty parts for parts[1] to
                            // exist.
                            string[] parts = line.Split(new char[1] { '~' }, StringSplitOptions.RemoveEmptyEntries);
                            // A key that repeats is rejected rather than overwritten, so a later
                            // line can never silently replace an earlier one. The whole parse
                            // stops with an exception instead.
                            if (!dic.ContainsKey(parts[0]))
                            {
                                dic.Add(parts[0], parts[1]);
                            }
                            else
                            {
                                throw new KeyNotFoundException("Cannot find the key for this resource!");
                            }
                        }
                    }
                }
            // The caller stores this dictionary in urisDictionary, and all later lookups read this
            // same object.
            return dic;
            }

            /// <summary>
            /// Lazy accessor used by every builder and every ReplyTo getter. The first read parses
            /// the resource. Later reads return the same dictionary object, so changes written
            /// through it, as Do_FW_1_5_0_13 does, persist for the rest of the process.
            /// </summary>
            private static Dictionary<string, string> Uris
            {
                get
                {
                    // The null test is the only guard here. If parsing throws, the field stays
                    // null and the next read repeats the parse.
                    if (urisDictionary == null)
                    {
                        urisDictionary = ParseUris();
                    }
                    return urisDictionary;
                }
            }

            /// <summary>
            /// Rewrites, in the cached table, every value whose key starts with "WebShare",
            /// replacing each occurrence of "webview" with "webshare". For example, a value
            /// "/x/webview/auth" becomes "/x/webshare/auth". Because "webshare" does not contain
            /// "webview", a second call changes nothing further. The WebShare, WebShare_replyto,
            /// WebShareDisabled and WebShareAuthMode getters read such keys, so their results
            /// change after this runs.
            /// </summary>
            public static void Do_FW_1_5_0_13()
            {
                // The matching keys are copied into a list first, so the loop assigns new values
                // without enumerating the dictionary's own key collection at the same time.
                var keys = Uris.Keys.Where(u => u.StartsWith("WebShare")).ToList();
                for (int i = keys.Count - 1; i >= 0; i--)
                {
                    var s = keys[i];
                    // Replace substitutes every occurrence in the value, and the key itself is
                    // left unchanged.
                    Uris[s] = Uris[s].Replace("webview", "webshare");
                }
            }

            /// <summary>
            /// Builds a batch of 21 get and subscribe messages in a fixed order; con_id is used
            /// only by SubscribeLocalStreamsCount. The collection initializer calls each builder in
            /// the listed order, so 20 of them take consecutive MessageId values, and
            /// SubscribeToUnmutedVideoPortsCount takes none. Starting with MessageId 10, the first
            /// message ends in /10, GetWebShareDisabled ends in /29, and the counter is left at 30.
            /// </summary>
            public static IEnumerable<string> GetPublications(int con_id)
            {
                List<string> tempList = new List<string>()
                {
                    SubscribeToUnifiedThumbnailUpdate(),
                    SubscribeToFullScreenHDMIUpdate(),
                    SubscribeToEnableShareHDMIChanged(),
                    SubscribeToHDMINameChanged(),
                    SubscribeToHDMISignalStatusChanged(),
                    GetHDMIDetails(),
                    GetFullScreenHDMI(),
                    SubscribeToUnmutedVideoPortsCount(),
                    SubscribeLocalStreamsCount(con_id),
                    SubscribeToConnectionsChanged(),
                    SubscribeToVideoPortChanged(),
                    SubscribeToAudioPortChanged(),
                    SubscribeToAccessModeChanged(),
                    GetSessionConnectionList(),
                    GetSessionStreamsList(),
                    GetVideoPortList(),
                    GetAudioPortList(),
                    SubscribeToPasswordChanged(),
                    SubscribeToWebShareUpdate(),
                    GetWebShareAuthMode(),
                    GetWebShareDisabled(),
                };
                // The list is already filled at this point, so every message is built, and every
                // counter value taken, during this call rather than when the caller enumerates the
                // result.
                return tempList.AsEnumerable();
            }

            /// <summary>
            /// Builds a set message whose value holds type ml_app, a profile, credentials and the
            /// register async template. clientid is added to the profile only when it is non-empty.
            /// accessCode becomes credentials.confirmation_code only when it is non-empty;
            /// otherwise credentials is sent as an empty object {} and is never left out.
            /// </summary>
            public static string Register(string deviceName, string userName, string accessCode = "", string clientid = "")
            {
                // The *_uri and *_async_uri_template keys used here are separate table entries
                // from the Register key that ReplyTo.Register reads.
                string temp_async_uri_template = Uris["Register_async_uri_template"];
                string temp_uri = Uris["Register_uri"];

                // replyto is the Register path, a slash and the counter. With MessageId 4 it is
                // the Register value followed by /4, and the counter is left at 5.
                string received_replyto = string.Format("{0}/{1}", ReplyTo.Register, MessageId++);
                JObject value_JSON = null;
                JObject device_profile = null;
                // Both branches list device_name and user_name first; client_id is appended only
                // in the first branch.
                if (!string.IsNullOrEmpty(clientid))
                {
                    device_profile = new JObject(
                                            new JProperty(device_name, deviceName),
                                            new JProperty(user_name, userName),
                                            new JProperty(client_id, clientid)
                                        );
                }
                else
                {
                    device_profile = new JObject(new JProperty(device_name, deviceName), new JProperty(user_name, userName));
                }
                // The two branches differ only in what credentials holds, so the value always
                // carries exactly four properties.
                if (!string.IsNullOrEmpty(accessCode))
                {
                    value_JSON = new JObject(
                    new JProperty(type, ml_app),
                    new JProperty(profile, device_profile),
                    new JProperty(credentials, new JObject(new JProperty(confirmation_code,accessCode))),
                    new JProperty(async_uri_template, temp_async_uri_template)
                    );
                }
                else
                {
                    value_JSON = new JObject(
                    new JProperty(type, ml_app),
                    new JProperty(profile, device_profile),
                    new JProperty(credentials, new JObject()),
                    new JProperty(async_uri_template, temp_async_uri_template)
                    );
                }

                // Property order is method, uri, replyto, value. JObject.ToString emits indented
                // JSON with line breaks, and every builder here returns text in that form.
                JObject jObject = new JObject(
                    new JProperty(method,set),                   
                    new JProperty(uri, temp_uri),                    
                    new JProperty(replyto, received_replyto),                    
                    new JProperty(value, value_JSON)
                    );

                return jObject.ToString();
            }

            /// <summary>
            /// Plain get request: uri comes from the table, replyto is the ConnectionCount path
            /// plus /MessageId, and no value property is sent. Most of the get builders below
            /// follow this same shape with their own pair of keys.
            /// </summary>
            public static string GetConnectionCount()
            {
                string temp_uri = Uris["GetConnectionCount_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.ConnectionCount, MessageId++);
                JObject jObject = new JObject(
                new JProperty(method, get),
                new JProperty(uri, temp_uri),
                new JProperty(replyto, temp_replyto));
                return jObject.ToString();
            }

            /// <summary>
            /// Same get shape, using the GetGlobalStreamsCount_uri key and the GlobalStreamsCount
            /// reply path.
            /// </summary>
            public static string GetGlobalStreamsCount()
            {
                string temp_uri = Uris["GetGlobalStreamsCount_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.GlobalStreamsCount, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto));
                return jObject.ToString();
            }

            /// <summary>
            /// Get for one connection's stream count. The reply path here is LocalStreamsCount, not
            /// the con_id-based LocalConnectionStreamsCount used by the subscription below.
            /// </summary>
            public static string GetLocalStreamsCount(int con_id)
            {
                // Replace fills every {con_id} in the table value. For example, con_id 3 turns
                // "/c/{con_id}/n" into "/c/3/n".
                string temp_uri = Uris["GetLocalStreamsCount_uri"].Replace("{con_id}", con_id.ToString());
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.LocalStreamsCount, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto));
                return jObject.ToString();
            }

            /// <summary>
            /// Subscription request: a set sent to the shared Path_Server_Subscribe path, with the
            /// watched path, con_id filled in, as the string value. replyto is the
            /// LocalConnectionStreamsCount template with con_id filled in, followed by /MessageId.
            /// </summary>
            public static string SubscribeLocalStreamsCount(int con_id)
            {
                string temp_pub_path_server = Uris["Path_Server_Subscribe"];
                string temp_value = Uris["SubscribeLocalStreamsCount_value"].Replace("{con_id}", con_id.ToString());
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.LocalConnectionStreamsCount(con_id), MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_pub_path_server),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value));
                return jObject.ToString();
            }

            /// <summary>
            /// Same get shape for the confirmation mode keys; this builder is not part of the
            /// GetPublications batch.
            /// </summary>
            public static string GetConfirmationMode()
            {
                string temp_uri = Uris["GetConfirmationMode_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.ConfirmationMode, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// value is the JSON boolean itself, not a string.
            /// </summary>
            public static string SetHdmi(bool state)
            {
                string temp_uri = Uris["SetHdmi_uri"];
                // There is no slash between the Hdmi path and the flag, and a bool formats as
                // "True" or "False". With state true and MessageId 2, replyto is the Hdmi value
                // followed by "True/2".
                string temp_replyto = string.Format("{0}{1}/{2}", ReplyTo.Hdmi, state, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, state)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Uses ReplyTo.WebShareDisabled, which reads the WebShareDisabled_uri key, as the uri.
            /// Both keys start with WebShare, so this builder sends the rewritten paths once
            /// Do_FW_1_5_0_13 has run.
            /// </summary>
            public static string SetWebShareDisabled(bool state)
            {
                // These locals hide the constants uri and replyto of the same names. That is why
                // the property names below are written as MessageCenter.Message.uri and
                // MessageCenter.Message.replyto: an unqualified uri here would use the path text
                // as the property name.
                string uri = ReplyTo.WebShareDisabled;
                string replyto = ReplyTo.WebShareDisabled_replyto;
                // The flag is lowercased and set off by slashes. State false with MessageId 6
                // gives a replyto ending in "/false/6", unlike SetHdmi's "False".
                replyto = string.Format("{0}/{1}/{2}", replyto, state.ToString().ToLower(), MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(MessageCenter.Message.uri, uri),
                    new JProperty(MessageCenter.Message.replyto, replyto),
                    new JProperty(MessageCenter.Message.value, state)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Same paths as SetWebShareDisabled, but sent as a get with no value and no flag
            /// segment in replyto. The same shadowing of uri and replyto applies here.
            /// </summary>
            public static string GetWebShareDisabled()
            {

                string uri = ReplyTo.WebShareDisabled;
                string replyto = ReplyTo.WebShareDisabled_replyto;
                replyto = string.Format("{0}/{1}", replyto, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(MessageCenter.Message.uri, uri),
                    new JProperty(MessageCenter.Message.replyto, replyto)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Same shape as GetWebShareDisabled for the auth mode keys. Both are in the
            /// GetPublications batch, and both read keys that Do_FW_1_5_0_13 can rewrite.
            /// </summary>
            public static string GetWebShareAuthMode()
            {
                string uri = ReplyTo.WebShareAuthMode;
                string replyto = ReplyTo.WebShareAuthMode_replyto;
                replyto = string.Format("{0}/{1}", replyto, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(MessageCenter.Message.uri, uri),
                    new JProperty(MessageCenter.Message.replyto, replyto)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Follows SetHdmi: the FullScreenHdmi path, then True or False with no separator, then
            /// a slash and the counter.
            /// </summary>
            public static string SetFullScreenHdmi(bool state)
            {
                string temp_uri = Uris["SetFullScreenHdmi_uri"];
                string temp_replyto = string.Format("{0}{1}/{2}", ReplyTo.FullScreenHdmi, state, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, state)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// The parameter name hides the constant name inside this method, which does not
            /// otherwise use it. The counter is appended to the filled SetUserName_replyto template
            /// with no separator, so any slash must already end the template. For example, con_id 2
            /// and MessageId 8 give the template with 2 filled in, followed directly by 8.
            /// </summary>
            public static string SetUserName(int con_id, string name)
            {
                string temp_uri = Uris["SetUserName_uri"].Replace("{con_id}", con_id.ToString());
                string temp_replyto = Uris["SetUserName_replyto"].Replace("{con_id}", con_id.ToString()) + MessageId++;
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, name)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Sends value true to the connection's path with con_id filled in.
            /// Convert.ToBoolean(true) returns true unchanged.
            /// </summary>
            public static string SetCurrentModeToModerator(int con_id)
            {
                string temp_uri = Uris["SetCurrentModeToModerator_uri"].Replace("{con_id}", con_id.ToString());
                // The format "{0}{1}" puts the counter straight after the
                // SetCurrentModeToModerator path with no slash.
                string temp_replyto = string.Format("{0}{1}", ReplyTo.SetCurrentModeToModerator, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, Convert.ToBoolean(true))
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Get for the MacAddressPortA key pair; the port B reply path exists in ReplyTo, but
            /// no builder here reads it.
            /// </summary>
            public static string GetMacAddressPortA()
            {
                string temp_uri = Uris["GetMacAddressPortA_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.MacAddressPortA, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Model, Firmware and HostName below share this shape, each taking one counter value.
            /// </summary>
            public static string GetModel()
            {
                string temp_uri = Uris["GetModel_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.Model, MessageId++);
                JObject jObject = new JObject(
                new JProperty(method, get),
                new JProperty(uri, temp_uri),
                new JProperty(replyto, temp_replyto)
                );
                return jObject.ToString();
            }

            public static string GetFirmware()
            {
                string temp_uri = Uris["GetFirmware_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.Firmware, MessageId++);
                JObject jObject = new JObject(
                new JProperty(method, get),
                new JProperty(uri, temp_uri),
                new JProperty(replyto, temp_replyto)
                );
                return jObject.ToString();
            }

            public static string GetHostName()
            {
                string temp_uri = Uris["GetHostName_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.HostName, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Unlike the other gets, replyto is the bare FileExtensions path with no counter.
            /// Repeated calls produce identical text and leave MessageId unchanged.
            /// </summary>
            public static string GetFileExtensions()
            {
                string temp_uri = Uris["GetFileExtensions_uri"];
                string temp_replyto = ReplyTo.FileExtensions;
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// A set to the connection's RequestStream uri with the fixed RequestStream replyto and
            /// no counter.
            /// </summary>
            public static string RequestStream(int con_id, string fileName = "")
            {
                string screenshare_uri = Uris["RequestStream_uri"].Replace("{con_id}", con_id.ToString());
                string screenshare_replyto = ReplyTo.RequestStream;
                string screenshare_template = Uris["RequestStream_async_uri_template"];

                JObject content_stream = new JObject(
                                                new JProperty(method, set),
                                                new JProperty(uri, screenshare_uri),
                                                new JProperty(replyto, screenshare_replyto)
                                        );

                // The value object, holding type audio_video, the async template and fileName as
                // description, is added only when fileName has non-whitespace text. With the
                // default "", the message has no value property at all.
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    JObject json_file_stream = new JObject(
                                                            new JProperty(type, audio_video),
                                                            new JProperty(async_uri_template, screenshare_template),
                                                            new JProperty(description, fileName)
                                                          );
                    // Add appends, so when present value comes after replyto, matching the
                    // property order of the other builders.
                    content_stream.Add(value, json_file_stream);
                }

                return content_stream.ToString();
            }

            /// <summary>
            /// replyto is the PlayStream path, the s_id digits with no separator, a slash, and the
            /// counter.
            /// </summary>
            public static string PlayStream(string pathToStream, string fileName, int s_id)
            {
                string temp_uri = Uris["PlayStream_uri"].Replace("{s_id}", s_id.ToString());
                string temp_replyto = string.Format("{0}{1}/{2}", ReplyTo.PlayStream, s_id, MessageId++);
                string temp_value = "file:///" + string.Join("/", pathToStream.Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries)) + "/" + fileName;
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Takes the stream id as a string and sends a set with only method and uri: no
            /// replyto, no value and no counter step. Calling ToString on a string returns the same
            /// string.
            /// </summary>
            public static string StopStream(string s_id)
            {
                var temp_uri = Uris["StopStream_uri"].Replace("{s_id}", s_id.ToString());
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// asyncuri is inserted verbatim, with no escaping, in place of {asyncuri}; like
            /// StopStream, no replyto is sent.
            /// </summary>
            public static string StopStreamByURI(string asyncuri)
            {
                var temp_uri = Uris["StopStreamByURI_uri"].Replace("{asyncuri}", asyncuri);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Fills both {c_id} and {s_id}. The method is "del", and replyto is the DeleteStream
            /// path, s_id, a slash and the counter.
            /// </summary>
            public static string DeleteStream(int c_id, int s_id)
            {
                string temp_uri = Uris["DeleteStream_uri"].Replace("{c_id}", c_id.ToString()).Replace("{s_id}", s_id.ToString());
                string temp_replyto = string.Format("{0}{1}/{2}", ReplyTo.DeleteStream, s_id, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, delete),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Unlike the other deletes, asyncuri is used as the uri directly with no table lookup.
            /// replyto is the literal prefix /Test/ plus the counter.
            /// </summary>
            public static string DeletePresentationStream(string asyncuri)
            {
                JObject jsonObject = new JObject(
                    new JProperty(method, delete),
                    new JProperty(uri, asyncuri),
                    new JProperty(replyto, string.Format("/Test/{0}", MessageId++))
                    );
                return jsonObject.ToString();
            }

            /// <summary>
            /// The parameter path hides the constant of that name inside this method. value is an
            /// absolute path with slashes collapsed: path "uploads//x/" and fileName "b.pdf" give
            /// "/uploads/x/b.pdf", and an empty path gives "//b.pdf".
            /// </summary>
            public static string DeleteUploadedFile(string path, string fileName)
            {
                string temp_uri = Uris["DeleteUploadedFile_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.DeleteFile, MessageId++);
                string temp_value = "/" + string.Join("/", path.Split(new char[1] { '/' }, StringSplitOptions.RemoveEmptyEntries)) + "/" + fileName;
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Sends a set whose value carries type audio_video, approved true and the Join async
            /// template.
            /// </summary>
            public static string Join(int con_id)
            {
                string temp_uri = Uris["Join_uri"].Replace("{con_id}", con_id.ToString());
                // The counter is appended directly, with no separator, to the Join_replyto
                // template after con_id is filled in.
                string temp_replyto = Uris["Join_replyto"].Replace("{con_id}", con_id.ToString()) + MessageId++;
                string temp_async_uri_template = Uris["Join_async_uri_template"];
                JObject value_JSON = new JObject(
                                                new JProperty(type, audio_video),
                                                new JProperty(approved, true),
                                                new JProperty(async_uri_template, temp_async_uri_template)
                                                );
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, value_JSON)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// No counter is used: the replyto for a given port is the same text on every call, and
            /// value is the boolean state.
            /// </summary>
            public static string SetMuteState(int audio_port, bool state)
            {
                string temp_uri = Uris["SetMuteState_uri"].Replace("{audio_port}", audio_port.ToString());
                string temp_replyto = Uris["SetMuteState_replyto"].Replace("{audio_port}", audio_port.ToString());
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, state)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// The parameter description hides the constant of that name, so description here is
            /// the offer text. value becomes {type: "offer", sdp: description}, the shape of an SDP
            /// offer.
            /// </summary>
            public static string Sdp(string description, int s_id)
            {
                string temp_uri = Uris["Sdp_uri"].Replace("{s_id}", s_id.ToString());
                // The counter is appended straight after the filled Sdp_replyto template, as in
                // Join and LocalCandidate.
                string temp_replyto = Uris["Sdp_replyto"].Replace("{s_id}", s_id.ToString()) + MessageId++;
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, new JObject(new JProperty(type, offer), new JProperty(sdp, description)))
                    );
                return jObject.ToString();                
            }

            /// <summary>
            /// Both uri and replyto are templates with con_id filled in, and no counter value is
            /// taken.
            /// </summary>
            public static string GetUploadFilePath(int con_id)
            {
                string temp_uri = Uris["GetUploadFilePath_uri"].Replace("{con_id}", con_id.ToString());
                string temp_replyto = Uris["GetUploadFilePath_replyto"].Replace("{con_id}", con_id.ToString());
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// replyto is the fixed UnifiedThumbnailPath value, so no counter value is taken.
            /// </summary>
            public static string GetUnifiedThumbnailFilePath()
            {
                string temp_uri = Uris["GetUnifiedThumbnailFilePath_uri"];
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, ReplyTo.UnifiedThumbnailPath)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// The AvailableSpace table value is used as both uri and replyto, and there is no
            /// table lookup by a *_uri key.
            /// </summary>
            public static string GetAvailableSpace()
            {
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(uri, ReplyTo.AvailableSpace),
                    new JProperty(replyto, ReplyTo.AvailableSpace)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// value holds sdpMLineIndex, sdpMid and candidate, the three fields of a WebRTC ICE
            /// candidate. The index is written as a JSON number and the other two as strings.
            /// </summary>
            public static string LocalCandidate(int sdpmlineindex, string sdpmid, string sdk_candidate, int s_id)
            {
                string temp_uri = Uris["LocalCandidate_uri"].Replace("{s_id}", s_id.ToString());
                string temp_replyto = Uris["LocalCandidate_replyto"].Replace("{s_id}", s_id.ToString()) + MessageId++;
                var value_json = new JObject(new JProperty(sdpMLineIndex, sdpmlineindex),
                                                    new JProperty(sdpMid, sdpmid),
                                                    new JProperty(candidate, sdk_candidate)
                                                    );
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, value_json)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Turns a received message into its answer by reusing the same object: the old replyto
            /// becomes uri and the replyto property is removed, while method, value and any other
            /// properties are kept. For {"method":"set","uri":"/p","replyto":"/r/1","value":3} the
            /// result is {"method":"set","uri":"/r/1","value":3}, with uri keeping its original
            /// position.
            /// </summary>
            public static string Ping(string json)
            {
                // JObject.Parse throws for text that is not valid JSON or whose root is not an
                // object.
                JObject user = JObject.Parse(json);
                if(user == null)
                {
                    throw new InvalidOperationException("Unable to create the Ping message");
                }
                // The explicit int cast throws when value is missing or cannot be converted to an
                // int, so such a message raises an exception here.
                int pingValue = (int)user["value"];
                string replyto_backup = (string)user["replyto"];
                // Setting through the indexer replaces an existing uri in place; if the input had
                // no uri, one is added at the end.
                user["uri"] = replyto_backup;
                // Property returns null when replyto is absent, so the input must carry replyto
                // for this removal to succeed.
                user.Property("replyto").Remove();
                return user.ToString();
            }

            /// <summary>
            /// Sends "del" to the connection path with con_id filled in; there is no replyto and no
            /// counter step.
            /// </summary>
            public static string DeleteConnection(int con_id)
            {
                string temp_uri = Uris["DeleteConnection_uri"].Replace("{con_id}",con_id.ToString());
                JObject jObject = new JObject(
                    new JProperty(method, delete),
                    new JProperty(uri, temp_uri)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// A "del" to a single fixed table path with no replyto, no value and no counter step.
            /// </summary>
            public static string DeleteAllStreams()
            {
                string temp_uri = Uris["DeleteAllStreams_uri"];
                JObject jObject = new JObject(
                    new JProperty(method, delete),
                    new JProperty(uri, temp_uri)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// The id fills the {ParticipantconnectionID} placeholder, whose spelling must match
            /// the table text exactly, case included. value true is written before replyto, which
            /// is the fixed ParticipantConnectionApproved path with no counter.
            /// </summary>
            public static string ParticipantConnectionApproved(int ParticipantconnectionID)
            {
                string temp_uri = Uris["ParticipantConnectionApproved_uri"].Replace("{ParticipantconnectionID}", ParticipantconnectionID.ToString());                
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(value, true),
                    new JProperty(replyto, ReplyTo.ParticipantConnectionApproved)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// The subscribe builders send a set to the shared Path_Server_Subscribe path. This one
            /// takes its value string from its own table key, and its replyto is the matching
            /// ReplyTo path plus /MessageId.
            /// </summary>
            public static string SubscribeToUnifiedThumbnailUpdate()
            {
                string temp_pub_path_server = Uris["Path_Server_Subscribe"];
                string temp_value = Uris["SubscribeToUnifiedThumbnailUpdate_value"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.SubscribeToUnifiedThumbnailUpdate, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_pub_path_server),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            public static string SubscribeToFullScreenHDMIUpdate()
            {
                string temp_pub_path_server = Uris["Path_Server_Subscribe"];
                // value is "pub " followed by the watched path, and replyto is that same path with
                // /MessageId appended, so both carry the same path.
                string temp_value = "pub " + ReplyTo.SubscribeToFullScreenHDMIUpdate;
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.SubscribeToFullScreenHDMIUpdate, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_pub_path_server),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Reads the subscribe path through ReplyTo.Path_Server_Subscribe, which returns the
            /// same table value the other builders read directly. This builder is not in the
            /// GetPublications batch.
            /// </summary>
            public static string SubscribeToAllMessagesFromShareLinkDevice()
            {
                string temp_pub_path_server = ReplyTo.Path_Server_Subscribe;
                // value names the root path "/" instead of a looked-up path, and replyto is the
                // literal /ml/pub/ followed by the counter.
                string temp_value = "pub /";                
                string temp_replyto = string.Format("/ml/pub/{0}", MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_pub_path_server),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// value uses the WebShare_uri entry and replyto the WebShare_replyto entry plus the
            /// counter. Both keys start with WebShare, so Do_FW_1_5_0_13 changes the text this
            /// produces.
            /// </summary>
            public static string SubscribeToWebShareUpdate()
            {
                string temp_pub_path_server = Uris["Path_Server_Subscribe"];
                string temp_value = "pub " + ReplyTo.WebShare;
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.WebShare_replyto, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_pub_path_server),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Same shape for the auth mode keys. Neither this nor the disabled variant below is in
            /// GetPublications, which sends plain gets for those two instead.
            /// </summary>
            public static string SubscribeToWebShareAuthModeUpdate()
            {
                string temp_pub_path_server = Uris["Path_Server_Subscribe"];
                string temp_value = "pub " + ReplyTo.WebShareAuthMode;
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.WebShareAuthMode_replyto, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_pub_path_server),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Uses the WebShareDisabled_uri entry for value and the WebShareDisabled_replyto entry
            /// plus the counter for replyto.
            /// </summary>
            public static string SubscribeToWebShareDisabledUpdate()
            {
                string temp_pub_path_server = Uris["Path_Server_Subscribe"];
                string temp_value = "pub " + ReplyTo.WebShareDisabled;
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.WebShareDisabled_replyto, MessageId++);
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_pub_path_server),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }


            /// <summary>
            /// Both replyto and value are templates with {sID} filled in. No counter is taken, so
            /// repeated subscriptions for one stream produce identical text.
            /// </summary>
            public static string SubscribeToStreamStatus(int sID)
            {
                string temp_uri = Uris["Path_Server_Subscribe"];
                string temp_replyto = Uris["SubscribeToStreamStatus_replyto"].Replace("{sID}", sID.ToString());
                string temp_value = Uris["SubscribeToStreamStatus_value"].Replace("{sID}", sID.ToString());
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// replyto is the ConnectionChanged path with /MessageId, and value comes from this
            /// builder's own *_value table key.
            /// </summary>
            public static string SubscribeToConnectionsChanged()
            {
                string temp_uri = Uris["Path_Server_Subscribe"];                
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.ConnectionChanged, MessageId++);
                string temp_value = Uris["SubscribeToConnectionsChanged_value"];
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Same as the connection subscription, using the VideoPortChanged reply path and its
            /// own value key.
            /// </summary>
            public static string SubscribeToVideoPortChanged()
            {
                string temp_uri = Uris["Path_Server_Subscribe"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.VideoPortChanged, MessageId++);
                string temp_value = Uris["SubscribeToVideoPortChanged_value"];
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Same shape, using the AudioPortChanged reply path.
            /// </summary>
            public static string SubscribeToAudioPortChanged()
            {
                string temp_uri = Uris["Path_Server_Subscribe"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.AudioPortChanged, MessageId++);
                string temp_value = Uris["SubscribeToAudioPortChanged_value"];
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// replyto uses the EnableHDMIButtonsChanged path, whose name differs from this
            /// method's, while the value key matches the method name.
            /// </summary>
            public static string SubscribeToEnableShareHDMIChanged()
            {
                string temp_uri = Uris["Path_Server_Subscribe"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.EnableHDMIButtonsChanged, MessageId++);
                string temp_value = Uris["SubscribeToEnableShareHDMIChanged_value"];
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Same shape, using the HdmiNameChanged reply path and the matching value key.
            /// </summary>
            public static string SubscribeToHDMINameChanged()
            {
                string temp_uri = Uris["Path_Server_Subscribe"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.HdmiNameChanged, MessageId++);
                string temp_value = Uris["SubscribeToHDMINameChanged_value"];
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Same shape, using the HdmiSignalStatusChanged reply path.
            /// </summary>
            public static string SubscribeToHDMISignalStatusChanged()
            {
                string temp_uri = Uris["Path_Server_Subscribe"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.HdmiSignalStatusChanged, MessageId++);
                string temp_value = Uris["SubscribeToHDMISignalStatusChanged_value"];
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Here the reply path and value keys both carry this method's name.
            /// </summary>
            public static string SubscribeToPasswordChanged()
            {
                string temp_uri = Uris["Path_Server_Subscribe"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.SubscribeToPasswordChanged, MessageId++);
                string temp_value = Uris["SubscribeToPasswordChanged_value"];
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Same shape for access mode, with the reply path and value keys named after the
            /// method.
            /// </summary>
            public static string SubscribeToAccessModeChanged()
            {
                string temp_uri = Uris["Path_Server_Subscribe"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.SubscribeToAccessModeChanged, MessageId++);
                string temp_value = Uris["SubscribeToAccessModeChanged_value"];
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// Generic get for a path the caller already has. uri is messagePath, and replyto is
            /// messagePath, a slash and the counter, so "/a/b" with MessageId 7 gives replyto
            /// "/a/b/7".
            /// </summary>
            public static string Send_GET_Request(string messagePath)
            {
                JObject jObject = new JObject(
                    new JProperty(method, get),
                    new JProperty(uri, messagePath),
                    new JProperty(replyto, string.Format("{0}/{1}", messagePath, MessageId++))
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// {con_id} is filled in only in value; replyto is the fixed
            /// SubscribeToConnectionApproved path plus /MessageId.
            /// </summary>
            public static string SubscribeToConnectionApproved(int con_id)
            {
                string temp_uri = Uris["Path_Server_Subscribe"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.SubscribeToConnectionApproved, MessageId++);
                string temp_value = Uris["SubscribeToConnectionApproved_value"].Replace("{con_id}", con_id.ToString());
                JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, temp_value)
                    );
                return jObject.ToString();
            }

            /// <summary>
            /// The four list gets below each read one *_uri key and one Session*Details reply path.
            /// All four are in the GetPublications batch, and each takes one counter value.
            /// </summary>
            public static string GetSessionConnectionList()
            {
                string temp_uri = Uris["GetSessionConnectionList_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.SessionConnectionsDetails, MessageId++);
                JObject jObject = new JObject(
                new JProperty(method, get),
                new JProperty(uri, temp_uri),
                new JProperty(replyto, temp_replyto));
                return jObject.ToString();
            }

            public static string GetSessionStreamsList()
            {
                string temp_uri = Uris["GetSessionStreamsList_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.SessionStreamsDetails, MessageId++);
                JObject jObject = new JObject(
                new JProperty(method, get),
                new JProperty(uri, temp_uri),
                new JProperty(replyto, temp_replyto));
                return jObject.ToString();
            }

            public static string GetAudioPortList()
            {
                string temp_uri = Uris["GetAudioPortList_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.SessionAudioPortDetails, MessageId++);
                JObject jObject = new JObject(
                new JProperty(method, get),
                new JProperty(uri, temp_uri),
                new JProperty(replyto, temp_replyto));
                return jObject.ToString();
            }

            public static string GetVideoPortList()
            {
                string temp_uri = Uris["GetVideoPortList_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.SessionVideoPortDetails, MessageId++);
                JObject jObject = new JObject(
                new JProperty(method, get),
                new JProperty(uri, temp_uri),
                new JProperty(replyto, temp_replyto));
                return jObject.ToString();
            }

            /// <summary>
            /// Reads the full-screen HDMI state; the reply path is FullScreenHdmiDetails, not the
            /// FullScreenHdmi prefix used by SetFullScreenHdmi.
            /// </summary>
            public static string GetFullScreenHDMI()
            {
                string temp_uri = Uris["GetFullScreenHDMI_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.FullScreenHdmiDetails, MessageId++);
                JObject jObject = new JObject(
                new JProperty(method, get),
                new JProperty(uri, temp_uri),
                new JProperty(replyto, temp_replyto));
                return jObject.ToString();
            }

            /// <summary>
            /// Get whose reply path comes from the GetHdmiDetails table key.
            /// </summary>
            public static string GetHDMIDetails()
            {
                string temp_uri = Uris["GetHDMIDetails_uri"];
                string temp_replyto = string.Format("{0}/{1}", ReplyTo.GetHdmiDetails, MessageId++);
                JObject jObject = new JObject(
                new JProperty(method, get),
                new JProperty(uri, temp_uri),
                new JProperty(replyto, temp_replyto));
                return jObject.ToString();
            }

            /// <summary>
            /// Sends only method, uri and value: there is no replyto and the counter is not
            /// advanced. That is why GetPublications takes 20 counter values for its 21 messages.
            /// </summary>
            public static string SubscribeToUnmutedVideoPortsCount()
            {
                string temp_uri = Uris["Path_Server_Subscribe"];
                string temp_value = "pub " + ReplyTo.UnmutedVideoPortsCount;
                JObject jObject = new JObject(
                new JProperty(method, set),
                new JProperty(uri, temp_uri),
                new JProperty(value, temp_value));
                return jObject.ToString();
            }

            /// <summary>
            /// Both branches share the uri and cmd_type 1. They differ in the replyto path
            /// (DisplayPowerON or DisplayPowerOFF) and in cmd_data (pwron or pwroff), and each
            /// branch takes one counter value.
            /// </summary>
            public static string DisplayPowerCommand(bool on)
            {
                string temp_uri = Uris["DisplayPowerCommand_uri"];                
                if (on)
                {
                    string temp_replyto = string.Format("{0}/{1}", ReplyTo.DisplayPowerON, MessageId++);
                    JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, new JObject(
                                                    new JProperty(cmd_type, 1),
                                                    new JProperty(cmd_data, pwron)
                                                   )));
                    return jObject.ToString();
                }
                else
                {
                    string temp_replyto = string.Format("{0}/{1}", ReplyTo.DisplayPowerOFF, MessageId++);
                    JObject jObject = new JObject(
                    new JProperty(method, set),
                    new JProperty(uri, temp_uri),
                    new JProperty(replyto, temp_replyto),
                    new JProperty(value, new JObject(
                                                    new JProperty(cmd_type, 1),
                                                    new JProperty(cmd_data, pwroff)
                                                   )));
                    return jObject.ToString();
                }
                
            }

            /// <summary>
            /// A "del" to a fixed path with no replyto and no counter step, like DeleteAllStreams.
            /// </summary>
            public static string DisconnectAllAttendees()
            {
                string temp_uri = Uris["DisconnectAllAttendees_uri"];
                JObject jObject = new JObject(
                    new JProperty(method, delete),
                    new JProperty(uri, temp_uri)
                    );

                return jObject.ToString();
            }

            /// <summary>
            /// Builds, once, the text "returncode":"0", quotes included. It is a single JSON member
            /// with no spaces, not a whole object.
            /// </summary>
            public static class ReturnCode
            {
                public const string ReturnCodeString = "returncode";
                private static string _success = string.Empty;
                public static string Success
                {
                    get
                    {
                        // _success starts as an empty string, so the first read builds and stores
                        // the text and later reads return the stored copy. Since the content never
                        // varies, building it a second time would give identical text.
                        if (string.IsNullOrEmpty(_success))
                        {
                            char quote = '\"';
                            StringBuilder successResponseBuilder = new StringBuilder();
                            successResponseBuilder.Append(quote);
                            successResponseBuilder.Append(ReturnCodeString);
                            successResponseBuilder.Append(quote);
                            successResponseBuilder.Append(':');
                            successResponseBuilder.Append(quote);
                            successResponseBuilder.Append('0');
                            successResponseBuilder.Append(quote);
                            _success = successResponseBuilder.ToString();
                        }
                        return _success;
                    }
                }
            }

            /// <summary>
            /// Each getter looks up its key in Uris on every call rather than keeping a copy, so it
            /// sees any edits made by Do_FW_1_5_0_13, and it throws KeyNotFoundException if the key
            /// is absent from the table. These keys are separate from the *_uri keys the builders
            /// read; for example, Register here is a different entry from Register_uri.
            /// </summary>
            public static class ReplyTo
            {
                /// <summary>
                /// Prefix of Register's replyto, which appends a slash and the counter.
                /// </summary>
                public static string Register
                {
                    get
                    {
                        return Uris["Register"];
                    }
                }

                public static string MacAddressPortA
                {
                    get
                    {
                        return Uris["MacAddressPortA"];
                    }
                }

                public static string MacAddressPortB
                {
                    get
                    {
                        return Uris["MacAddressPortB"];
                    }
                }

                public static string Model
                {
                    get
                    {
                        return Uris["Model"];
                    }
                }

                public static string HostName
                {
                    get
                    {
                        return Uris["HostName"];
                    }
                }

                public static string Firmware
                {
                    get
                    {
                        return Uris["Firmware"];
                    }
                }

                public static string ModeratorPassword
                {
                    get
                    {
                        return Uris["ModeratorPassword"];
                    }
                }

                public static string ParticipantPassword
                {
                    get
                    {
                        return Uris["ParticipantPassword"];
                    }
                }

                /// <summary>
                /// GetFileExtensions uses this value verbatim as replyto, with no counter.
                /// </summary>
                public static string FileExtensions
                {
                    get
                    {
                        return Uris["FileExtensions"];
                    }
                }

                public static string ListFiles
                {
                    get
                    {
                        return Uris["ListFiles"];
                    }
                }

                /// <summary>
                /// Sent unchanged as RequestStream's replyto.
                /// </summary>
                public static string RequestStream
                {
                    get
                    {
                        return Uris["RequestStream"];
                    }
                }

                public static string PlayStream
                {
                    get
                    {
                        return Uris["PlayStream"];
                    }
                }

                public static string DeleteStream
                {
                    get
                    {
                        return Uris["DeleteStream"];
                    }
                }

                public static string DeletePlayerStream
                {
                    get
                    {
                        return Uris["DeletePlayerStream"];
                    }
                }

                public static string DeleteFile
                {
                    get
                    {
                        return Uris["DeleteFile"];
                    }
                }

                public static string SubscribeToUnifiedThumbnailUpdate
                {
                    get
                    {
                        return Uris["SubscribeToUnifiedThumbnailUpdate"];
                    }
                }

                public static string SubscribeToFullScreenHDMIUpdate
                {
                    get
                    {
                        return Uris["SubscribeToFullScreenHDMIUpdate"];
                    }
                }

                public static string NotificationToUnifiedThumbnailUpdate
                {
                    get
                    {
                        return Uris["NotificationToUnifiedThumbnailUpdate"];
                    }
                }

                public static string UnifiedThumbnailPath
                {
                    get
                    {
                        return Uris["UnifiedThumbnailPath"];
                    }
                }

                public static string SubscribeToVideoThumbnailUpdate
                {
                    get
                    {
                        return Uris["SubscribeToVideoThumbnailUpdate"];
                    }
                }

                public static string DisplayPowerON
                {
                    get
                    {
                        return Uris["DisplayPowerON"];
                    }
                }

                public static string DisplayPowerOFF
                {
                    get
                    {
                        return Uris["DisplayPowerOFF"];
                    }
                }

                /// <summary>
                /// Returns the WebShareDisabled_uri entry. The builders send it as the uri, and its
                /// companion below supplies the replyto prefix.
                /// </summary>
                public static string WebShareDisabled
                {
                    get
                    {
                        return Uris["WebShareDisabled_uri"];
                    }
                }

                public static string WebShareDisabled_replyto
                {
                    get
                    {
                        return Uris["WebShareDisabled_replyto"];
                    }
                }

                public static string WebShareAuthMode
                {
                    get
                    {
                        return Uris["WebShareAuthMode_uri"];
                    }
                }

                public static string WebShareAuthMode_replyto
                {
                    get
                    {
                        return Uris["WebShareAuthMode_replyto"];
                    }
                }

                /// <summary>
                /// Returns the WebShare_uri entry, which SubscribeToWebShareUpdate puts after "pub
                /// " in value.
                /// </summary>
                public static string WebShare
                {
                    get
                    {
                        return Uris["WebShare_uri"];
                    }
                }

                public static string WebShare_replyto
                {
                    get
                    {
                        return Uris["WebShare_replyto"];
                    }
                }

                /// <summary>
                /// GetAvailableSpace sends this one value as both uri and replyto.
                /// </summary>
                public static string AvailableSpace
                {
                    get
                    {
                        return Uris["AvailableSpace"];
                    }
                }

                public static string PlayHdmi
                {
                    get
                    {
                        return Uris["PlayHdmi"];
                    }
                }

                public static string StopHdmi
                {
                    get
                    {
                        return Uris["StopHdmi"];
                    }
                }

                public static string FullScreenHdmi
                {
                    get
                    {
                        return Uris["FullScreenHdmi"];
                    }
                }

                public static string PlayFullScreenHdmi
                {
                    get
                    {
                        return Uris["PlayFullScreenHdmi"];
                    }
                }

                public static string StopFullScreenHdmi
                {
                    get
                    {
                        return Uris["StopFullScreenHdmi"];
                    }
                }

                /// <summary>
                /// SetHdmi appends True or False directly after this value.
                /// </summary>
                public static string Hdmi
                {
                    get
                    {
                        return Uris["Hdmi"];
                    }
                }

                /// <summary>
                /// A method rather than a property because it fills {con_id}; every occurrence of
                /// the placeholder is replaced.
                /// </summary>
                public static string UserName(int con_id)
                {
                    return Uris["UserName"].Replace("{con_id}", con_id.ToString());
                }

                public static string UserNameChangedNotification
                {
                    get
                    {
                        return Uris["UserNameChangedNotification"];
                    }
                }

                public static string ConnectionDetails
                {
                    get
                    {
                        return Uris["ConnectionDetails"];
                    }
                }

                public static string SessionConnectionsDetails
                {
                    get
                    {
                        return Uris["SessionConnectionsDetails"];
                    }
                }

                public static string SessionStreamsDetails
                {
                    get
                    {
                        return Uris["SessionStreamsDetails"];
                    }
                }

                public static string SessionAudioPortDetails
                {
                    get
                    {
                        return Uris["SessionAudioPortDetails"];
                    }
                }

                public static string SessionVideoPortDetails
                {
                    get
                    {
                        return Uris["SessionVideoPortDetails"];
                    }
                }

                public static string FullScreenHdmiDetails
                {
                    get
                    {
                        return Uris["FullScreenHdmiDetails"];
                    }
                }

                public static string ConnectionChanged
                {
                    get
                    {
                        return Uris["ConnectionChanged"];
                    }
                }

                public static string StreamChanged
                {
                    get
                    {
                        return Uris["StreamChanged"];
                    }
                }

                public static string AudioPortChanged
                {
                    get
                    {
                        return Uris["AudioPortChanged"];
                    }
                }

                public static string VideoPortChanged
                {
                    get
                    {
                        return Uris["VideoPortChanged"];
                    }
                }

                public static string SubscribeToPasswordChanged
                {
                    get
                    {
                        return Uris["SubscribeToPasswordChanged"];
                    }
                }

                public static string AdminPasswordChangedNotification
                {
                    get
                    {
                        return Uris["AdminPasswordChangedNotification"];
                    }
                }

                public static string UserPasswordChangedNotification
                {
                    get
                    {
                        return Uris["UserPasswordChangedNotification"];
                    }
                }

                public static string ModeratorPasswordChangedNotification
                {
                    get
                    {
                        return Uris["ModeratorPasswordChangedNotification"];
                    }
                }

                public static string SubscribeToAccessModeChanged
                {
                    get
                    {
                        return Uris["SubscribeToAccessModeChanged"];
                    }
                }

                public static string ConnectionChangedNotification
                {
                    get
                    {
                        return Uris["ConnectionChangedNotification"];
                    }
                }

                public static string StreamChangedNotification
                {
                    get
                    {
                        return Uris["StreamChangedNotification"];
                    }
                }

                public static string AudioPortChangedNotification
                {
                    get
                    {
                        return Uris["AudioPortChangedNotification"];
                    }
                }

                public static string VideoPortChangedNotification
                {
                    get
                    {
                        return Uris["VideoPortChangedNotification"];
                    }
                }

                public static string AudioPortMuteNotification
                {
                    get
                    {
                        return Uris["AudioPortMuteNotification"];
                    }
                }

                public static string VideoPortMuteNotification
                {
                    get
                    {
                        return Uris["VideoPortMuteNotification"];
                    }
                }

                public static string AccessModeChangedNotification
                {
                    get
                    {
                        return Uris["AccessModeChangedNotification"];
                    }
                }

                public static string XCoordinateChangedNotification
                {
                    get
                    {
                        return Uris["XCoordinateChangedNotification"];
                    }
                }

                public static string YCoordinateChangedNotification
                {
                    get
                    {
                        return Uris["YCoordinateChangedNotification"];
                    }
                }

                public static string ConfirmationMode
                {
                    get
                    {
                        return Uris["ConfirmationMode"];
                    }
                }

                public static string ConnectionDetail
                {
                    get
                    {
                        return Uris["ConnectionDetail"];
                    }
                }

                public static string ConnectionCount
                {
                    get
                    {
                        return Uris["ConnectionCount"];
                    }
                }

                public static string GlobalStreamsCount
                {
                    get
                    {
                        return Uris["GlobalStreamsCount"];
                    }
                }

                /// <summary>
                /// Used by SubscribeLocalStreamsCount, which appends a slash and the counter to the
                /// filled template.
                /// </summary>
                public static string LocalConnectionStreamsCount(int con_id)
                {
                    return Uris["LocalConnectionStreamsCount"].Replace("{con_id}", con_id.ToString());
                }

                public static string GetHdmiDetails
                {
                    get
                    {
                        return Uris["GetHdmiDetails"];
                    }
                }

                public static string EnableHDMIButtonsChanged
                {
                    get
                    {
                        return Uris["EnableHDMIButtonsChanged"];
                    }
                }

                public static string EnableHDMIButtonsNotification
                {
                    get
                    {
                        return Uris["EnableHDMIButtonsNotification"];
                    }
                }

                public static string HdmiSignalStatusNotification
                {
                    get
                    {
                        return Uris["HdmiSignalStatusNotification"];
                    }
                }

                public static string HdmiSignalStatusChanged
                {
                    get
                    {
                        return Uris["HdmiSignalStatusChanged"];
                    }
                }

                public static string HdmiNameNotification
                {
                    get
                    {
                        return Uris["HdmiNameNotification"];
                    }
                }

                public static string HdmiNameChanged
                {
                    get
                    {
                        return Uris["HdmiNameChanged"];
                    }
                }

                /// <summary>
                /// Used by GetLocalStreamsCount as its replyto prefix. It is distinct from
                /// LocalConnectionStreamsCount, which takes a con_id.
                /// </summary>
                public static string LocalStreamsCount
                {
                    get
                    {
                        return Uris["LocalStreamsCount"];
                    }
                }

                public static string StreamsCountSub
                {
                    get
                    {
                        return Uris["StreamsCountSub"];
                    }
                }

                public static string StreamsDetail
                {
                    get
                    {
                        return Uris["StreamsDetail"];
                    }
                }

                public static string UnmutedVideoPortsCount
                {
                    get
                    {
                        return Uris["UnmutedVideoPortsCount"];
                    }
                }

                public static string StreamBye
                {
                    get
                    {
                        return Uris["StreamBye"];
                    }
                }

                public static string ConnectionBye
                {
                    get
                    {
                        return Uris["ConnectionBye"];
                    }
                }

                public static string UploadPath
                {
                    get
                    {
                        return Uris["UploadPath"];
                    }
                }
                
                /// <summary>
                /// Fills {con_id}; the ConnectionApprovedNotificationRegx getter below returns its
                /// table text unchanged.
                /// </summary>
                public static string ConnectionApprovedNotification(int con_id)
                {
                    return Uris["ConnectionApprovedNotification"].Replace("{con_id}", con_id.ToString());
                }

                public static string ConnectionApprovedNotificationRegx
                {
                    get
                    {
                        return Uris["ConnectionApprovedNotificationRegx"];
                    }
                }

                /// <summary>
                /// Used verbatim as ParticipantConnectionApproved's replyto, so every approval
                /// message carries the same replyto.
                /// </summary>
                public static string ParticipantConnectionApproved
                {
                    get
                    {
                        return Uris["ParticipantConnectionApproved"];
                    }
                }

                public static string SubscribeToConnectionApproved
                {
                    get
                    {
                        return Uris["SubscribeToConnectionApproved"];
                    }
                }

                public static string StreamPlayerStatusChanged
                {
                    get
                    {
                        return Uris["StreamPlayerStatusChanged"];
                    }
                }

                /// <summary>
                /// The shared destination of all subscribe builders.
                /// SubscribeToAllMessagesFromShareLinkDevice reads it here, while the other
                /// subscribe builders read the same key from Uris directly.
                /// </summary>
                public static string Path_Server_Subscribe
                {
                    get
                    {
                        return Uris["Path_Server_Subscribe"];
                    }
                }

                public static string Path_AccessMode
                {
                    get
                    {
                        return Uris["Path_AccessMode"];
                    }
                }

                /// <summary>
                /// SetCurrentModeToModerator appends the counter to this value with no slash.
                /// </summary>
                public static string SetCurrentModeToModerator
                {
                    get
                    {
                        return Uris["SetCurrentModeToModerator"];
                    }
                }

                public static string ConnectionModeratorNotification(int con_id)
                {
                    return Uris["ConnectionModeratorNotification"].Replace("{con_id}", con_id.ToString());
                }

                /// <summary>
                /// Fills {stream_id}, a different placeholder spelling from the {s_id} and {sID}
                /// used by the stream builders, so the table text must use this exact form.
                /// </summary>
                public static string RemoteSourceAcquired(int stream_id)
                {
                    return Uris["RemoteSourceAcquired"].Replace("{stream_id}", stream_id.ToString());
                }

                /// <summary>
                /// Returns the table text as stored, with no placeholder substitution, unlike
                /// ConnectionModeratorNotification above.
                /// </summary>
                public static string ConnectionModeratorNotificationRegx
                {
                    get
                    {
                        return Uris["ConnectionModeratorNotificationRegx"];
                    }
                }
            }
        }
    }
}
