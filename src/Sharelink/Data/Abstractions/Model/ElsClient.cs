using Newtonsoft.Json;

namespace Sharelink.Data.Abstractions.Model
{
  /// <summary>
  /// One device known to the ELS server, with the state of its two network links.
  /// </summary>
  public class ElsClient
  {
    [JsonProperty("hostname")]
    public string Hostname { get; set; }

    [JsonProperty("ip_addr_a")]
    public string IpAddrA { get; set; }

    [JsonProperty("ip_addr_b")]
    public string IpAddrB { get; set; }

    [JsonProperty("mac_addr_a")]
    public string MacAddrA { get; set; }

    [JsonProperty("mac_addr_b")]
    public string MacAddrB { get; set; }

    [JsonProperty("lan_a_up")]
    public bool IsLANaUp { get; set; }

    [JsonProperty("lan_b_up")]
    public bool IsLANbUp { get; set; }
  }
}
