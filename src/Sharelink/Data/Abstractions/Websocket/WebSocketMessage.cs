using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Data.Abstractions.Websocket
{
  /// <summary>
  /// One websocket frame or event: its text, which way it went and the connect status it reports.
  /// </summary>
  public class WebSocketMessage
  {
    public WebSocketMessage(string message)
    {
      Message = message;
    }

    public WebSocketMessage(MessageDirection direction, string message)
    {
      Direction = direction;
      Message = message;
    }

    public WebSocketMessage(MessageDirection direction, string message, ConnectStatus socketStatus)
    {
      Direction = direction;
      Message = message;
      SocketStatus = socketStatus;
    }

    public MessageDirection Direction { get; }
    public string Message { get; }
    public ConnectStatus SocketStatus { get; }
  }
}
