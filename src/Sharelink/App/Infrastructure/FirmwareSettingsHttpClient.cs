/*
 * Fetches a device's firmware settings JSON over HTTPS and copies the values onto a
 * discovered-device view model. RefreshAsync resolves a URI either from a host string or from the
 * device's IP address and host names, passes only that URI's Host to GetJsonSettings, and calls
 * ConsumeResponse when the result is not null. GetJsonSettings creates a new web client on each
 * call, keeps it in a field and disposes and clears it in finally, so overlapping calls on one
 * instance share that field. ConsumeResponse runs a fixed series of update helpers that turn
 * firmware strings into access mode, confirmation mode, presentation mode, connection count,
 * addresses, name and version.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Lanterex.Platform;
using Newtonsoft.Json;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Lanterex.Platform.Net;

namespace Sharelink.App.Infrastructure
{
    public class FirmwareSettingsHttpClient : IFirmwareSettingsHttpClient
    {
        /// <summary>
        /// Path placed after the host in every URL built here, with the https scheme in front of
        /// the host name or IP.
        /// </summary>
        private const string suffix = "/www/public/.settings/settings.json";
        IWebClient webClient;
     
        /// <summary>
        /// Timeout given to each web client that GetJsonSettings creates; the constructor sets it
        /// once.
        /// </summary>
        int _timeout = 10000;
        public FirmwareSettingsHttpClient(int client_TIMEOUT = 10000)
        {
            _timeout = client_TIMEOUT;
        }

        /// <summary>
        /// Uses the model's IP address when it is set and not "unknown" (checked
        /// case-insensitively). Otherwise it falls back to the credentials host name, then the
        /// model host name, under the same test. Returns null for a null device or when none of the
        /// three qualifies.
        /// </summary>
        System.Uri ResolveUri(IDiscoveredDeviceViewModel device)
        {
            System.Uri uri = null;
            if (device == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(device.Model.IPAddress) || device.Model.IPAddress.ToLower() == "unknown")
            {
                // try hostname, Devicemodel.hostname, 
                if (!string.IsNullOrEmpty(device.Credentials.HostName) && device.Credentials.HostName.ToLower() != "unknown")
                {
                    uri = new System.Uri("https://" + device.Credentials.HostName + suffix);
                }
                else if (!string.IsNullOrEmpty(device.Model.HostName) && device.Model.HostName.ToLower() != "unknown")
                {
                    uri = new System.Uri("https://" + device.Model.HostName + suffix);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // use this.Model.ipaddress
                uri = new System.Uri("https://" + device.Model.IPAddress + suffix);
            }
            return uri;
        }

        /// <summary>
        /// Only null or empty input is rejected; a host string that cannot form a URI makes the Uri
        /// constructor throw.
        /// </summary>
        System.Uri ResolveUri(string hostNameOrIpAddress)
        {
            if (string.IsNullOrEmpty(hostNameOrIpAddress))
            {
                return null;
            }
            return new System.Uri("https://" + hostNameOrIpAddress + suffix);
        }

        /// <summary>
        /// Returns null when the download or parsing fails. Every exception is swallowed, so
        /// callers learn of a failure only through a null result.
        /// </summary>
        public async Task<FirmwareSettings> GetJsonSettings(string hostNameOrIpAddresss)
        {
            FirmwareSettings result = null;
            System.Uri uri = null;
            try
            {
                // A client is created for each call and kept in the field only until the finally
                // block disposes it.
                webClient = CrossNet.WebClient.Create("", "", "", null, 10000);
                webClient.Timeout = _timeout;
                uri = ResolveUri(hostNameOrIpAddresss);
                byte[] bytes = await webClient.DownloadDataTaskAsync(uri);
                // The body is decoded as UTF-8.
                string json = System.Text.Encoding.UTF8.GetString(bytes);
                result = JsonConvert.DeserializeObject<FirmwareSettings>(json);
                // Compared case-sensitively, unlike getConfirmMode. For els_pin the ELS server
                // name is written to the global Settings.Current, a side effect every caller
                // shares. An exception on this line is caught after result is already set, so the
                // parsed settings are still returned.
                if (result != null && result.FWConfirmationModeSettings.Mode == "els_pin")
                    Settings.Current.ElsHostname = result.ElsServer.Name.ToString();
            }
            catch (Exception)
            {
                // return empty
            }
            finally
            {
                webClient?.Dispose();
                webClient = null;
            }
            return await Task.FromResult(result);
        }

        public async Task<bool> RefreshAsync(IDiscoveredDeviceViewModel device, string hostNameOrIpAddress)
        {
            System.Uri uri = ResolveUri(hostNameOrIpAddress);
            if (uri == null)
            {
                // Null or empty input gives false without any network call.
                return await Task.FromResult(false);
            }
            FirmwareSettings fwSettings = await GetJsonSettings(uri.Host);
            if (fwSettings == null)
            {
                return false;
            }
            // Unlike the other overload, an exception thrown while applying the settings is not
            // caught here and reaches the caller.
            ConsumeResponse(device, fwSettings);
            return true;
        }

        /// <summary>
        /// The address comes from the device itself, and any exception from fetching or applying
        /// the settings is reported as false.
        /// </summary>
        public async Task<bool> RefreshAsync(IDiscoveredDeviceViewModel device)
        {
            System.Uri uri = ResolveUri(device);
            if (uri == null)
            {
                return await Task.FromResult(false);
            }

            try
            {
                FirmwareSettings fwSettings = await GetJsonSettings(uri.Host);
                if (fwSettings == null)
                {
                    return false;
                }

                ConsumeResponse(device, fwSettings);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Order matters: updateIPAdress reads Model.HostName before updateUnitName replaces it
        /// with the firmware's unit name.
        /// </summary>
        void ConsumeResponse(IDiscoveredDeviceViewModel device, FirmwareSettings fwSettings)
        {
            updateAccessMode(device, fwSettings.FWAccessModeSettings);
            updateConfirmationMode(device, fwSettings.FWConfirmationModeSettings);
            updateConnectionCount(device, fwSettings.ApprovedCount);
            updateIPAdress(device, fwSettings);
            updateUnitName(device, fwSettings.UnitName);
            updateFirmwareVersion(device, fwSettings.UnitVersion);
            updatePresentationMode(device, fwSettings.StandbyScreen);
            // Airplay is replaced only when both collections are present; otherwise the device
            // keeps its previous value.
            if (fwSettings.AirplayInterfaces != null && fwSettings.AirplayAvahiInterfaces != null)
                device.Airplay = new Airplay(fwSettings.AirplayInterfaces, fwSettings.AirplayAvahiInterfaces);
            device.Model.PasswordMaskMode = fwSettings.AvcClientSettings.MaskIpAddr;
        }

        void updateAccessMode(IDiscoveredDeviceViewModel device, FWAccessModeSettings fwAccessModeSettings)
        {
            device.Model.AccessMode = getAccessMode(device, fwAccessModeSettings).ToString();
        }

        void updateConfirmationMode(IDiscoveredDeviceViewModel device, FWConfirmationModeSettings fwConfirmationModeSettings)
        {
            device.Model.ConfirmMode = getConfirmMode(fwConfirmationModeSettings).ToString();
        }

        /// <summary>
        /// Sets the view-model value and copies it onto Model when Model exists.
        /// </summary>
        void updatePresentationMode(IDiscoveredDeviceViewModel device, StandbyScreen standby)
        {
            device.PresentationMode = getPresentationMode(standby).ToString();
            if (device.Model != null)
                device.Model.PresentationMode = device.PresentationMode;
        }

        /// <summary>
        /// Maps the lower-cased firmware mode to AccessMode and, as a side effect, sets
        /// device.IsModerated. The flag is reset to false first, so only the two moderated outcomes
        /// leave it true. Any unrecognised mode returns None.
        /// </summary>
        Lanterex.Data.Net.AccessMode getAccessMode(IDiscoveredDeviceViewModel device, FWAccessModeSettings fWAccessModeSettings)
        {
            Lanterex.Data.Net.AccessMode result = Lanterex.Data.Net.AccessMode.None;

            device.IsModerated = false;
            // fWAccessModeSettings.mode => [current, full_control, moderated, runtime]
            // fWAccessModeSettings.current_mode => [full_control, moderated]
            switch (fWAccessModeSettings.Mode.ToLower())
            {
                case "full_control":
                    result = Lanterex.Data.Net.AccessMode.Open;
                    break;
                case "moderated":
                    result = Lanterex.Data.Net.AccessMode.Moderated;
                    device.IsModerated = true;
                    break;
                // For runtime, the effective mode comes from CurrentMode: "moderated" gives
                // RuntimeModerated, and anything else, including full_control, gives RuntimeOpen.
                case "runtime":
                    // the zero client is configured with runtime mode, current mode is either full_control or moderated
                    if (fWAccessModeSettings.CurrentMode.ToLower() == "moderated")
                    {
                        result = Lanterex.Data.Net.AccessMode.RuntimeModerated;
                        device.IsModerated = true;
                    }
                    else
                    {
                        result = Lanterex.Data.Net.AccessMode.RuntimeOpen;
                    }
                    break;
                default: // ==corrupt==
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the mode as a numeric string: none is 0, fixed 1, random 2, els_pin 3. Unknown
        /// values also give 0, so a 0 cannot tell none apart from an unrecognised mode.
        /// </summary>
        string getConfirmMode(FWConfirmationModeSettings fwConfirmationModeSettings)
        {
            string retValue = "0";
            switch (fwConfirmationModeSettings.Mode.ToLower())
            {
                case "none":
                    retValue = "0";
                    break;
                case "fixed":
                    retValue = "1";
                    break;
                case "random":
                    retValue = "2";
                    break;
                case "els_pin":
                    retValue = "3";
                    break;
                default:
                    retValue = "0";
                    break;
            }
            return retValue;
        }

        /// <summary>
        /// A null standby block or an unknown mode gives Disabled. The result is the enum member
        /// name, so "CONTINUOUS" or "continuous" both give "Continuous".
        /// </summary>
        string getPresentationMode(StandbyScreen standby)
        {
            var result = Data.Abstractions.Enums.PresentationMode.Disabled;
            string retValue = result.ToString();
            if (standby == null)
            {
                return retValue;
            }

            switch (standby.Mode.ToLower())
            {
                case "disabled":
                    result = Data.Abstractions.Enums.PresentationMode.Disabled;
                    retValue = result.ToString();
                    break;
                case "continuous":
                    result = Data.Abstractions.Enums.PresentationMode.Continuous;
                    retValue = result.ToString();
                    break;
                case "temporary":
                    result = Data.Abstractions.Enums.PresentationMode.Temporary;
                    retValue = result.ToString();
                    break;
                default: // ==corrupt==
                    result = Data.Abstractions.Enums.PresentationMode.Disabled;
                    retValue = result.ToString();
                    break;
            }

            return retValue;
        }

        /// <summary>
        /// ConnectionCount is left unchanged when the firmware omits ApprovedCount; otherwise it
        /// gets the decimal text, so 3 gives "3".
        /// </summary>
        void updateConnectionCount(IDiscoveredDeviceViewModel device, int? count)
        {
            if (count.HasValue)
            {
                int? intValue = count;
                device.Model.ConnectionCount = intValue.ToString() ?? "";
            }
        }

        void updateIPAdress(IDiscoveredDeviceViewModel device, FirmwareSettings fWSettings)
        {
            if (fWSettings.NetworkInterface0 == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(device.Model.IPAddress) || device.Model.IPAddress.ToLower() == "unknown")
            {
                if (!string.IsNullOrEmpty(device.Credentials.HostName) && device.Credentials.HostName.ToLower() != "unknown") // try host name
                {
                    // An IPv4-looking host name is matched like a known IP, but Model.IPAddress
                    // stays empty. Any IPv4 string other than interface 1's address, even one
                    // matching neither interface, falls through to interface 0.
                    if (CrossNet.Utility.Current.IP.LooksLikeAnIPv4Address(device.Credentials.HostName))
                    {
                        if (device.Credentials.HostName == fWSettings.NetworkInterface1.IpAddress)
                        {
                            device.Model.MacAddress = fWSettings.NetworkInterface1.MacAddress;
                            return;
                        }
                        device.Model.MacAddress = fWSettings.NetworkInterface0.MacAddress;
                        return;
                    }
                    else if (fWSettings.NetworkInterface0.IpAddress != "0.0.0.0")
                    {
                        device.Model.IPAddress = fWSettings.NetworkInterface0.IpAddress;
                        device.Model.MacAddress = fWSettings.NetworkInterface0.MacAddress;
                        return;
                    }
                    else
                    {
                        device.Model.IPAddress = fWSettings.NetworkInterface1.IpAddress;
                        device.Model.MacAddress = fWSettings.NetworkInterface1.MacAddress;
                        return;
                    }
                }
                else if (!string.IsNullOrEmpty(device.Model.HostName) && device.Model.HostName.ToLower() != "unknown") // try reap host name
                {
                    if (fWSettings.NetworkInterface0.IpAddress != "0.0.0.0")
                    {
                        device.Model.IPAddress = fWSettings.NetworkInterface0.IpAddress;
                        device.Model.MacAddress = fWSettings.NetworkInterface0.MacAddress;
                        return;
                    }
                    else
                    {
                        device.Model.IPAddress = fWSettings.NetworkInterface1.IpAddress;
                        device.Model.MacAddress = fWSettings.NetworkInterface1.MacAddress;
                        return;
                    }
                }
            }
            else
            {
                if (device.Model.IPAddress == fWSettings.NetworkInterface1.IpAddress)
                {
                    device.Model.MacAddress = fWSettings.NetworkInterface1.MacAddress;
                    return;
                }
                device.Model.MacAddress = fWSettings.NetworkInterface0.MacAddress;
                return;
            }
        }

        void updateUnitName(IDiscoveredDeviceViewModel device, string unitName)
        {
            if (!string.IsNullOrWhiteSpace(unitName))
            {
                device.Model.HostName = unitName;
            }
        }

        void updateFirmwareVersion(IDiscoveredDeviceViewModel device, UnitVersion uv)
        {
            device.FirmwareVersion = uv.FirmwareVersion;
            var v1_5_0_14 = new System.Version(1, 5, 0, 14);
            if (uv.FirmwareVersion < v1_5_0_14)
            {
                MessageCenter.Message.Do_FW_1_5_0_13();

            }
        }

    }
}
