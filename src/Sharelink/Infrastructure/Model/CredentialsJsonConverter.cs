/*
 * Newtonsoft converter that handles only ICredentials. On write, it base64-encodes the credentials
 * through NetworkCredentials, then temporarily blanks the access code, password or role the user
 * chose not to remember. It writes the encoded token, prefixing a "Keys" array that names its
 * properties, and restores the blanked fields afterwards. On read, it populates a fresh
 * NetworkCredentials and then base64-decodes the MAC address, username, password and access code
 * at the paths named by the object's own property-name members.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Infrastructure.Model
{
    public class CredentialsJsonConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return true; }
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ICredentials);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            try
            {
                var creds = value as ICredentials;
                if (creds == null)
                {
                    return;
                }
                // Originals are saved here so they can be put back after writing, because the
                // blanking below changes the caller's object.
                var passkey = creds.Password;
                var accesscode = creds.AccessCode;
                var role = creds.Role;
                // The encoded object is produced before the blanking, and it is serialized only
                // after the blanking.
                var x = NetworkCredentials.Base64Encode(creds);
                //Hide Password if neccessary
                if (!creds.RememberAccesscode)
                {
                    creds.AccessCode = "";
                }
                if (!creds.RememberPassword)
                {
                    creds.Password = "";
                }
                if (!creds.RememberRole)
                {
                    creds.Role = Role.None;
                }
                // For an encoded object with properties A and B, the output is
                // {"Keys":["A","B"],"A":...,"B":...}; the list is taken before Keys itself is
                // added.
                var json = JToken.FromObject(x);
                if (json.Type == JTokenType.Object)
                {
                    var jsonObject = (JObject)json;
                    var propList = jsonObject.Properties().Select(p => p.Name).ToList();
                    jsonObject.AddFirst(new JProperty("Keys", new JArray(propList)));
                    jsonObject.WriteTo(writer);
                }
                else
                {
                    json.WriteTo(writer);
                }
                //recover passkey
                creds.Role = role;
                // These restores run only when nothing above throws; the empty catch returns
                // without restoring, and the caller gets no exception.
                creds.Password = passkey;
                creds.AccessCode = accesscode;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A JSON null gives null. Populate fills the settable members first, then the four encoded
        /// fields are overwritten with decoded text, and empty values stay empty. All four paths
        /// must exist, because ToString on a missing token throws.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            NetworkCredentials creds = null;
            if (reader.TokenType != JsonToken.Null)
            {
                var jo = JObject.Load(reader);
                // Starts from empty strings and Role.None, so members absent from the JSON keep
                // these values after Populate.
                creds = new NetworkCredentials(string.Empty, string.Empty, string.Empty, string.Empty, Role.None);
                serializer.Populate(jo.CreateReader(), creds);
                var mac = jo.SelectToken(creds.MacAddressProperty).ToString();
                var user = jo.SelectToken(creds.UsernameProperty).ToString();
                var pass = jo.SelectToken(creds.PasswordProperty).ToString();
                var acce = jo.SelectToken(creds.AccessCodeProperty).ToString();
                
                creds.MacAddress = string.IsNullOrEmpty(mac) ? string.Empty : NetworkCredentials.Base64Decode(mac);
                creds.Username = string.IsNullOrEmpty(user) ? string.Empty : NetworkCredentials.Base64Decode(user);
                creds.Password = string.IsNullOrEmpty(pass) ? string.Empty : NetworkCredentials.Base64Decode(pass);
                creds.AccessCode = string.IsNullOrEmpty(acce) ? string.Empty : NetworkCredentials.Base64Decode(acce);
            }
            return creds;
        }
    }
}
