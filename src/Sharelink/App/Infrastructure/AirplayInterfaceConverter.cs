/*
 * Json.NET converters that let properties typed as Airplay interfaces deserialize by mapping each
 * interface to a concrete class. Each converter claims one exact interface type in CanConvert,
 * loads the current token, creates the concrete instance and lets the serializer populate it, so
 * the usual property mapping still applies. Writing is switched off through CanWrite, so
 * serialization falls back to default handling. The service-details converter differs: it expects
 * a JSON array and returns a list of details rather than a single object.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sharelink.Data.Abstractions;

namespace Sharelink.App.Infrastructure
{
    internal class AirplayInterfaceConverter : JsonConverter
    {
        public override bool CanWrite => false;
        public override bool CanRead => true;

        public override bool CanConvert(Type objectType) {
            // This is an exact type match, so a property declared with the concrete class or with
            // any other type is not handled by this converter.
            return objectType == typeof(IAirplayInterface);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new InvalidOperationException("Use default serialization.");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            // JObject.Load needs the current token to be an object; a JSON null or array at this
            // point throws instead of producing an instance.
            var jobj = JObject.Load(reader);
            var airplayInterface = new AirplayInterface();
            // Populate fills only the properties present in the JSON, so any missing ones keep the
            // defaults of the new instance.
            serializer.Populate(jobj.CreateReader(), airplayInterface);
            return airplayInterface;
        }
    }

    internal class AirplayAvahiInterfaceConverter : JsonConverter
    {
        public override bool CanWrite => false;
        public override bool CanRead => true;

        public override bool CanConvert(Type objectType) {
            return objectType == typeof(IAirplayAvahiInterface);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new InvalidOperationException("Use default serialization.");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            var jobj = JObject.Load(reader);
            var airplayAvahiInterface = new AirplayAvahiInterface();
            serializer.Populate(jobj.CreateReader(), airplayAvahiInterface);
            return airplayAvahiInterface;
        }
    }

    internal class AirplayServicePropertiesConverter : JsonConverter
    {
        public override bool CanWrite => false;
        public override bool CanRead => true;

        public override bool CanConvert(Type objectType) {
            return objectType == typeof(IAirplayServiceProperties);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new InvalidOperationException("Use default serialization.");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            var jobj = JObject.Load(reader);
            var airplayServiceProperties = new AirplayServiceProperties();
            serializer.Populate(jobj.CreateReader(), airplayServiceProperties);
            return airplayServiceProperties;
        }
    }

    /// <summary>
    /// CanConvert matches the single-item interface, but ReadJson reads an array and returns a
    /// List&lt;IAirplayServiceDetails&gt;, so this converter suits JSON that holds an array of
    /// details.
    /// </summary>
    internal class AirplayServiceDetailsConverter : JsonConverter
    {
        public override bool CanWrite => false;
        public override bool CanRead => true;

        public override bool CanConvert(Type objectType) {
            return objectType == typeof(IAirplayServiceDetails);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new InvalidOperationException("Use default serialization.");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            // JArray.Load needs the token to be an array; an empty array gives an empty list.
            var jarray = JArray.Load(reader);
            var airplayServiceDetails = new List<IAirplayServiceDetails>();

            foreach (JToken jtoken in jarray)
            {
                // Each element gets its own new instance, so no values carry over from one element
                // to the next.
                var airplayServiceDetail = new AirplayServiceDetails() as IAirplayServiceDetails;
                serializer.Populate(jtoken.CreateReader(), airplayServiceDetail);
                airplayServiceDetails.Add(airplayServiceDetail);
            }

            return airplayServiceDetails;
        }
    }
}
