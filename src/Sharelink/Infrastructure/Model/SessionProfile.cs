/*
 * JSON mapping of the device name, border color and user name; SessionConnection holds one as its
 * profile.
 */
using Newtonsoft.Json;

namespace Sharelink.Infrastructure.Model
{
    public class SessionProfile : ISessionProfile
    {
        [JsonProperty("device_name")]
        public string DeviceName { get; set; }
        [JsonProperty("border_color")]
        public string BorderColor { get; set; }
        [JsonProperty("user_name")]
        public string UserName { get; set; }
    }
}
