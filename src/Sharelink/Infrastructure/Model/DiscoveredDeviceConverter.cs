/*
 * Rebuilds IDiscoveredDevice instances from JSON: ReadJson loads the object, takes a fresh device
 * from CrossUtility's factory and lets the serializer populate it. CanWrite is false, so writing
 * uses default serialization and does not call WriteJson.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Plugin.Utility;
using System;

namespace Sharelink.Infrastructure.Model
{
    public class DiscoveredDeviceConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IDiscoveredDevice);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new InvalidOperationException("Use default serialization.");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObject = JObject.Load(reader);

            IDiscoveredDevice discoveredDevice = CrossUtility.Current.CreateDiscoveredDevice(null);

            serializer.Populate(jObject.CreateReader(), discoveredDevice);

            // Started at once, so a restored device expires after 11 seconds unless Update reports
            // it again.
            discoveredDevice.StartTimer();

            return discoveredDevice;
        }

    }
}
