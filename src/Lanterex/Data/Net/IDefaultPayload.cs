/*
 * Exposes the common fields of a packet's default payload and a string-keyed dictionary form, with
 * hex, byte and text output inherited.
 */
using System.Collections.Generic;

namespace Lanterex.Data.Net
{
    public interface IDefaultPayload : IPayloadConvertable
    {
        string Firmware { get; }
        string HostName { get; }
        string IPAddress { get; }
        string MacAddress { get; }
        string PartNumber { get; }
        bool CanInflate { get; }
        IDictionary<string, string> ToDictionary();
    }
}
