using System;
using System.Collections.Generic;

namespace Lanterex.Data.Net
{
    /// <summary>
    /// Splits a received payload into named commands keyed by message-type string.
    /// </summary>
    public interface ICustomPayload : IPayloadConvertable
    {
        /// <summary>
        /// Returns a mapped dictionary (Value to MessageType map).
        /// </summary>
        IDictionary<string, IUdpCommand> ToCommandDictionary();
        /// <summary>
        /// Exports a dictionary of key value pairs where the key is a Message Type string and the value is the receive value for that message type.  Use Indexer to access a single value.
        /// </summary>
        IDictionary<string, string> ToDictionary();
        /// <summary>
        /// Indexes a dictionary of commands and returns a single value for a given key.
        /// </summary>
        /// <param name="key">Message Type</param>
        IUdpCommand this[string key] { get; }
    }
}
