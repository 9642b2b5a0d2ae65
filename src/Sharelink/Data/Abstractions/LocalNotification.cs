/*
 * A notification record serialized with Newtonsoft.Json under JSON keys equal to its property
 * names; ToString joins Id, Title, Body and ConnectIdentity with ", ".
 */
using Newtonsoft.Json;

namespace Sharelink.Data.Abstractions
{
    public class LocalNotification
	{
		[JsonProperty(PropertyName = "Id")]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "Title")]
		public string Title { get; set; }

		[JsonProperty(PropertyName = "Body")]
		public string Body { get; set; }

		[JsonProperty(PropertyName = "ConnectIdentity")]
		public int ConnectIdentity { get; set; }

		public override string ToString()
		{
			return string.Format("{0}, {1}, {2}, {3}", Id, Title, Body, ConnectIdentity);
		}
	}
}
