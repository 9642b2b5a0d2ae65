/*
 * A content stream that adds an async URI template and fills its fields from a JSON envelope whose
 * "value" member holds the stream object. InitializeUsingJson copies the id, connection id,
 * approval flag, port ids, stream type and template, then returns true. It returns false when
 * "value" is absent or is not a JSON object.
 */
using Newtonsoft.Json.Linq;
using Sharelink.Data.Abstractions.Model;
using System;

namespace Sharelink.Infrastructure.Model
{
   public class WebRtcContentStream : ContentStream, IWebRtcContentStream
    {
        private string _asyncUriTemplate = string.Empty;
        public WebRtcContentStream()
        {

        }
        public string AsyncUriTemplate
        {
            get { return this._asyncUriTemplate; }
            set { this._asyncUriTemplate = value; }
        }
        public override bool InitializeUsingJson(string parsedJson)
        {
            var value = JObject.Parse(parsedJson); JToken contentStream = null;
            if (value == null)
                throw new InvalidOperationException("Cannot get Value from JToken");

            // The type check keeps the field reads below from running on a scalar or array
            // "value".
            if (value.TryGetValue("value", out contentStream) && contentStream.Type == JTokenType.Object)
            {
                this.StreamId = contentStream.Value<int>("id");
                this.ConnectionId = contentStream.Value<int>("connection_id");
                this.IsApproved = contentStream.Value<bool>("approved");
                this.AudioPortId = contentStream.Value<int>("audio_port_id");
                this.VideoPortId = contentStream.Value<int>("video_port_id");
                // The "type" string is converted to a stream type by the base class helper.
                this.StreamType = ConvertStringToStreamType(contentStream.Value<string>("type"));
                this.AsyncUriTemplate = contentStream.Value<string>("async_uri_template"); 
                return true;
            }
            return false;
        }
    }
}
