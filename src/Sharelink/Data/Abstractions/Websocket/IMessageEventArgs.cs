/*
 * Parsed websocket message: type, original and parsed JSON, params, error state and connection ID,
 * with GetValue reading a typed value whose key defaults to "id".
 */
using System;
using System.Collections.Generic;
using Lanterex.Platform.Abstractions;

namespace Sharelink.Data.Abstractions.Websocket
{
  public interface IMessageEventArgs
  {
    Exception Error { get; }
    bool HasError { get; }
    List<string> Params { get; }
    MessageType MessageType { get; }
    string OriginalJson { get; }
    string ParsedJson { get; }
    T GetValue<T>(string valueTokenKey = "id");
    int ConnectionID { get; }
  }
}
