/*
 * Plain data holder with a connection id, reason text, numeric code and value string, whose member
 * names are spelled as JSON keys.
 */
using Newtonsoft.Json;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;

namespace Sharelink.Infrastructure.Model
{
    public class ByeJsonMessage
    {
        public int connection_id { get; set; }
        public string reason { get; set; }
        public int code { get; set; }
        public string value { get; set; }
    }
    
}
