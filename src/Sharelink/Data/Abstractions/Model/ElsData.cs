using System.Collections.Generic;
using Newtonsoft.Json;

namespace Sharelink.Data.Abstractions.Model
{
  /// <summary>
  /// The device list that the lecture-capture (ELS) server returns.
  /// </summary>
  public class ElsData
  {
    [JsonProperty("devices")]
    public List<ElsClient> Devices { get; set; }

    public static ElsData FromJson(string json) => JsonConvert.DeserializeObject<ElsData>(json);
  }
}
