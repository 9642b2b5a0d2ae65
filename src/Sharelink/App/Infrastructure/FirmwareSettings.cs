/*
 * Maps the unit's flat, path-keyed settings JSON onto typed objects with Json.NET, and turns the
 * unit's raw firmware string into a System.Version. The constructors fill each section with empty
 * objects and strings, so sections missing from the JSON can be read without null checks. The only
 * derived value is in UnitVersion: setting FileSystemsRunning runs parseFirmware and stores the
 * result as FirmwareVersion. The Airplay sections are declared as interfaces, so read-only
 * converters create the concrete classes and populate them from the JSON; nested converters handle
 * deeper levels the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Sharelink.Data.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sharelink.App.Infrastructure
{
    /// <summary>
    /// Each key is a full settings path on the unit. The constructor fills sub-objects so that
    /// paths missing from the JSON leave empty values rather than null.
    /// </summary>
    public class FirmwareSettings
    {
        [JsonProperty("/avc/access")]
        public FWAccessModeSettings FWAccessModeSettings;
        [JsonProperty("/avc/confirm_code")]
        public FWConfirmationModeSettings FWConfirmationModeSettings;
        /// <summary>
        /// Starts at 0 from the constructor, but an explicit JSON null replaces it with null, so
        /// readers still need to check HasValue.
        /// </summary>
        [JsonProperty("/avc/connections/approved_count")]
        public int? ApprovedCount;
        /// <summary>
        /// eth0 and eth1 are read as separate fields; each defaults to empty addresses.
        /// </summary>
        [JsonProperty("/network/interfaces/eth0")]
        public NetworkInterface NetworkInterface0;
        [JsonProperty("/network/interfaces/eth1")]
        public NetworkInterface NetworkInterface1;
        [JsonProperty("/unit/name")]
        public string UnitName;
        /// <summary>
        /// The nested key "filesystems/running" runs the FileSystemsRunning setter, which fills
        /// FirmwareVersion during deserialization.
        /// </summary>
        [JsonProperty("/unit/version")]
        public UnitVersion UnitVersion;
        [JsonProperty("/els/server")]
        public ElsServer ElsServer;
        [JsonProperty("/avc/client_settings")]
        public AvcClientSettings AvcClientSettings;
        [JsonProperty("/standby_screen")]
        public StandbyScreen StandbyScreen;
        /// <summary>
        /// Gets or sets the ELS Airplay service details.
        /// </summary>
        /// <value>The configured Airplay properties.</value>
        [JsonConverter(typeof(AirplayInterfacesConverter))]
        [JsonProperty("/airplay/interfaces")]
        public IAirplayInterfaces AirplayInterfaces;
        /// <summary>
        /// Gets or sets the ELS Airplay service details.
        /// </summary>
        /// <value>The configured Airplay properties.</value>
        [JsonConverter(typeof(AirplayAvahiInterfacesConverter))]
        [JsonProperty("/airplay_avahi_service/interfaces")]
        public IAirplayAvahiInterfaces AirplayAvahiInterfaces;
        /// <summary>
        /// Every reference field except the two Airplay fields gets an empty object or empty string
        /// here. The Airplay fields stay null when their paths are missing from the JSON.
        /// </summary>
        public FirmwareSettings()
        {
            this.UnitVersion = new UnitVersion();
            this.FWAccessModeSettings = new FWAccessModeSettings();
            this.FWConfirmationModeSettings = new FWConfirmationModeSettings();
            this.ApprovedCount = 0;
            this.NetworkInterface0 = new NetworkInterface();
            this.NetworkInterface1 = new NetworkInterface();
            this.UnitName = string.Empty;
            this.StandbyScreen = new StandbyScreen();
            this.ElsServer = new ElsServer();
            this.AvcClientSettings = new AvcClientSettings();
        }
    }

    /// <summary>
    /// Holds the single plus_display flag found under the ELS server's client_properties object.
    /// </summary>
    public class ClientProperties
    {
        [JsonProperty("plus_display")]
        public Boolean PlusDisplay { get; set; }
    }

    public class AvcClientSettings
    {
        public AvcClientSettings()
        {
            MaskIpAddr = false;
        }

        [JsonProperty("mask_ip_addr")]
        public Boolean MaskIpAddr { get; set; }
    }

    public class ElsServer
    {
        /// <summary>
        /// ClientProperties starts as an empty object, so ClientProperties.PlusDisplay can be read
        /// safely unless the JSON sends an explicit null for it.
        /// </summary>
        public ElsServer()
        {
            this.ClientProperties = new ClientProperties();
        }
        [JsonProperty("client_properties")]
        public ClientProperties ClientProperties { get; set; }

        [JsonProperty("enable")]
        public bool Enable { get; set; }
        
        /// <summary>
        /// Declared as object, so any JSON type the unit sends for the name is kept as it is.
        /// </summary>
        [JsonProperty("name")]
        public object Name { get; set; }
    }
    /// <summary>
    /// Both modes are kept as the raw strings the unit sends, with no validation against known
    /// values.
    /// </summary>
    public class FWAccessModeSettings
    {
        [JsonProperty("current_mode")]
        public string CurrentMode;
        [JsonProperty("mode")]
        public string Mode;

        public FWAccessModeSettings()
        {
            CurrentMode = string.Empty;
            Mode = string.Empty;
        }
    }

    public class FWConfirmationModeSettings
    {
        [JsonProperty("mode")]
        public string Mode;
        /// <summary>
        /// Kept as a string even though it names an interval, so callers must parse it themselves.
        /// </summary>
        [JsonProperty("random_interval")]
        public string RandomInterval;

        public FWConfirmationModeSettings()
        {
            Mode = string.Empty;
            RandomInterval = string.Empty;
        }
    }

    /// <summary>
    /// Addresses are stored as sent, with no format check, and both start empty.
    /// </summary>
    public class NetworkInterface
    {
        [JsonProperty("ip_address")]
        public string IpAddress;
        [JsonProperty("mac_address")]
        public string MacAddress;

        public NetworkInterface()
        {
            IpAddress = string.Empty;
            MacAddress = string.Empty;
        }
    }

    public class UnitVersion
    {
        /// <summary>
        /// Starts empty, so the getter returns empty rather than null until a value is set. The
        /// setter stores whatever it receives, including null.
        /// </summary>
        private String fileSystemsRunning = string.Empty;

        public UnitVersion() { }
        [JsonProperty("filesystems/running")]
        public string FileSystemsRunning
        {
            get { return fileSystemsRunning; }
            set
            {
                fileSystemsRunning = value;
                // A null or empty value leaves FirmwareVersion at its previous value. If the value
                // cannot be parsed, FirmwareVersion becomes null.
                if (!string.IsNullOrEmpty(value))
                {
                    Version version = null;
                    // parseFirmware returns an empty string for unusable input, and
                    // Version.TryParse rejects that. For example, "1.2" gives "", so
                    // FirmwareVersion becomes null.
                    Version.TryParse(parseFirmware(value), out version);
                    FirmwareVersion = version;
                }
            }
        }

        [JsonIgnore]
        public Version FirmwareVersion { get; private set; }

        public static string parseFirmware(string version)
        {
            string retFirmware = string.Empty;
            try
            {
                if (!string.IsNullOrWhiteSpace(version))
                {
                    // The separators are the ASCII letters plus the listed punctuation and space.
                    // Characters such as '/', '=' and '~' are not separators, so they stay inside
                    // a group.
                    List<char> cseparator = new List<char>("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ!@#$%^&*()_+[]{}|<>,.;:'- ".ToCharArray());
                    // RemoveEmptyEntries merges runs of separators. For example, "V 1..2" yields
                    // the groups "1" and "2" with no empty groups between them.
                    string[] splitnumbers = version.Split(cseparator.ToArray(), StringSplitOptions.RemoveEmptyEntries);
                    // With fewer than three groups the method returns an empty string.
                    if (splitnumbers.Length >= 3)
                    {
                        // The first three groups are copied unfiltered. A group such as "1/2"
                        // passes through here and later makes Version.TryParse fail.
                        var fver1 = splitnumbers[0];
                        var fver2 = splitnumbers[1];
                        var fver3 = splitnumbers[2];
                        var fver4 = string.Empty;
                        // Only the digits of the fourth group are kept; other characters, such as
                        // symbols outside the separator list, are dropped.
                        if (splitnumbers.Length > 3 && splitnumbers[3].Length > 0)
                        {
                            var fver4chars = splitnumbers[3].ToCharArray();
                            StringBuilder sb = new StringBuilder();
                            foreach (char ch in fver4chars)
                            {
                                if (char.IsNumber(ch))
                                {
                                    sb.Append(ch);
                                }
                            }
                            fver4 = sb.ToString();
                        }
                        // A fourth group with no digits adds nothing. For example, "1.2.3 /" has
                        // the group "/", which reduces to empty, so the result is "1.2.3".
                        retFirmware = fver1 + "." + fver2 + "." + fver3 + (string.IsNullOrEmpty(fver4) ? string.Empty : "." + fver4);
                    }
                }
            }
            catch (Exception)
            {

            }
            // The result is empty for blank or short input and after any exception, because the
            // catch discards it.
            return retFirmware;
        }
    }

    /// <summary>
    /// The presentation mode is kept as a raw string and starts empty.
    /// </summary>
    public class StandbyScreen
    {
        [JsonProperty("presentation_mode")]
        public string Mode;

        public StandbyScreen()
        {
            Mode = string.Empty;
        }
    }

    #region Airplay service implementation
    /// <summary>
    /// Concrete type created by AirplayInterfacesConverter. Each of eth0 and eth1 is read through
    /// its own converter and stays null if its key is absent.
    /// </summary>
    class AirplayInterfaces : IAirplayInterfaces
    {
        [JsonConverter(typeof(AirplayInterfaceConverter))]
        [JsonProperty("eth0")]
        public IAirplayInterface Eth0 { get; set; }

        [JsonConverter(typeof(AirplayInterfaceConverter))]
        [JsonProperty("eth1")]
        public IAirplayInterface Eth1 { get; set; }
    }

    /// <summary>
    /// Concrete type created by AirplayAvahiInterfacesConverter, laid out per interface in the same
    /// way as AirplayInterfaces.
    /// </summary>
    class AirplayAvahiInterfaces : IAirplayAvahiInterfaces
    {
        [JsonConverter(typeof(AirplayAvahiInterfaceConverter))]
        [JsonProperty("eth0")]
        public IAirplayAvahiInterface Eth0 { get; set; }

        [JsonConverter(typeof(AirplayAvahiInterfaceConverter))]
        [JsonProperty("eth1")]
        public IAirplayAvahiInterface Eth1 { get; set; }
    }

    /// <summary>
    /// Holds one interface's Airplay enable flag, which is false when the key is absent.
    /// </summary>
    class AirplayInterface : IAirplayInterface
    {
        [JsonProperty("enable")]
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// Info is read through its own converter into a list of service details. Type is kept as a
    /// string.
    /// </summary>
    class AirplayAvahiService : IAirplayAvahiService
    {
        [JsonConverter(typeof(AirplayServiceDetailsConverter))]
        [JsonProperty("info")]
        public List<IAirplayServiceDetails> Info { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Services must arrive as a JSON array, because AirplayAvahiServiceConverter loads it with
    /// JArray.Load.
    /// </summary>
    class AirplayAvahiInterface : IAirplayAvahiInterface
    {
        [JsonConverter(typeof(AirplayAvahiServiceConverter))]
        [JsonProperty("services")]
        public List<IAirplayAvahiService> Services { get; set; }
        [JsonProperty("enable_proxy")]
        public bool EnableProxy { get; set; }
    }

    /// <summary>
    /// Port is an int, so the JSON value must convert to an integer or deserialization fails.
    /// Properties are read through their own converter.
    /// </summary>
    class AirplayServiceDetails : IAirplayServiceDetails
    {
        [JsonProperty("ip_address")]
        public string IPAddress { get; set; }
        [JsonProperty("mac_address")]
        public string MacAddress { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("port")]
        public int Port { get; set; }
        [JsonConverter(typeof(AirplayServicePropertiesConverter))]
        [JsonProperty("properties")]
        public IAirplayServiceProperties Properties { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Every value is kept as the string the unit sends, with no parsing or checking.
    /// </summary>
    class AirplayServiceProperties : IAirplayServiceProperties
    {
        [JsonProperty("deviceid")]
        public string DeviceId { get; set; }
        [JsonProperty("features")]
        public string Features { get; set; }
        [JsonProperty("flags")]
        public string Flags { get; set; }
        [JsonProperty("model")]
        public string Model { get; set; }
        [JsonProperty("pi")]
        public string pi { get; set; }
        [JsonProperty("pk")]
        public string pk { get; set; }
        [JsonProperty("srcvers")]
        public string srcvers { get; set; }
        [JsonProperty("vv")]
        public string vv { get; set; }
        [JsonProperty("am")]
        public string am { get; set; }
        [JsonProperty("ch")]
        public string ch { get; set; }
        [JsonProperty("cn")]
        public string cn { get; set; }
        [JsonProperty("da")]
        public string da { get; set; }
        [JsonProperty("ek")]
        public string ek { get; set; }
        [JsonProperty("et")]
        public string et { get; set; }
        [JsonProperty("ft")]
        public string ft { get; set; }
        [JsonProperty("md")]
        public string md { get; set; }
        [JsonProperty("pw")]
        public string pw { get; set; }
        [JsonProperty("sf")]
        public string sf { get; set; }
        [JsonProperty("sm")]
        public string sm { get; set; }
        [JsonProperty("sr")]
        public string sr { get; set; }
        [JsonProperty("ss")]
        public string ss { get; set; }
        [JsonProperty("sv")]
        public string sv { get; set; }
        [JsonProperty("tp")]
        public string tp { get; set; }
        [JsonProperty("txtvers")]
        public string txtvers { get; set; }
        [JsonProperty("vn")]
        public string vn { get; set; }
        [JsonProperty("vs")]
        public string vs { get; set; }
    }

    /// <summary>
    /// Json.NET cannot create an interface type, so this converter supplies an AirplayInterfaces
    /// instance for the /airplay/interfaces object.
    /// </summary>
    class AirplayInterfacesConverter : JsonConverter
    {
        /// <summary>
        /// Read-only converter: writing throws, and CanWrite being false keeps Json.NET from
        /// calling it.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanRead => true;

        /// <summary>
        /// Matches only the exact interface type. When the converter is attached by attribute,
        /// Json.NET uses it without consulting this check.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IAirplayInterfaces);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new InvalidOperationException("Use default serialization.");
        }

        /// <summary>
        /// JObject.Load expects the current token to be a JSON object.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Populate fills a fresh concrete instance, so the property-level converters on
            // AirplayInterfaces still apply.
            JObject jsonObject = JObject.Load(reader);
            IAirplayInterfaces retVal = new AirplayInterfaces();
            serializer.Populate(jsonObject.CreateReader(), retVal);
            return retVal;
        }
    }

    /// <summary>
    /// Same read-only pattern for /airplay_avahi_service/interfaces, creating an
    /// AirplayAvahiInterfaces instance.
    /// </summary>
    class AirplayAvahiInterfacesConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanRead => true;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IAirplayAvahiInterfaces);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new InvalidOperationException("Use default serialization.");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jsonObject = JObject.Load(reader);
            // Populating a new concrete instance lets the eth0 and eth1 attribute converters on
            // AirplayAvahiInterfaces run.
            IAirplayAvahiInterfaces retVal = new AirplayAvahiInterfaces();
            serializer.Populate(jsonObject.CreateReader(), retVal);
            return retVal;
        }
    }

    /// <summary>
    /// Reads a services array into a list of concrete AirplayAvahiService objects. Writing is left
    /// to default serialization.
    /// </summary>
    class AirplayAvahiServiceConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanRead => true;

        public override bool CanConvert(Type objectType)
        {
            // CanConvert tests the element type, while ReadJson returns a list. This only matters
            // if the converter is registered on a serializer rather than attached by attribute.
            return objectType == typeof(IAirplayAvahiService);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new InvalidOperationException("Use default serialization.");
        }

        /// <summary>
        /// Used on properties declared as List of IAirplayAvahiService, so the input must be a JSON
        /// array, and each element becomes a new AirplayAvahiService. An empty array gives an empty
        /// list.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JArray jsonArray = JArray.Load(reader);
            List<IAirplayAvahiService> serviceList = new List<IAirplayAvahiService>();
            foreach (var service in jsonArray)
            {
                IAirplayAvahiService serviceObj = new AirplayAvahiService();
                // Populating each element through the serializer applies the converter declared on
                // AirplayAvahiService.Info, so nested service details are built as well.
                serializer.Populate(service.CreateReader(), serviceObj);
                serviceList.Add(serviceObj);
            }
            return serviceList;
        }
    }
    #endregion
}
