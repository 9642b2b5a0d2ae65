/*
 * Defines event argument objects for stream changes, stream player status reports and participant
 * connection updates, each also implementing an abstraction interface. The two stream types take
 * all values through the constructor and have private setters. The connection update type is built
 * empty and filled in by assigning its properties.
 */
using System;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Websocket;

namespace Sharelink.Toolkit.Wrapper.WebSocket
{
    public class StreamChangedEventArg : EventArgs, IStreamChangedEventArg
    {
        public StreamChangedEventArg(int id,StreamAction a)
        {
            this.Id = id;
            this.Action = a;
        }

        public int Id { get; private set; }
        public StreamAction Action { get; private set; }
    }

    public class StreamPlayerStatusChangedEventArg : EventArgs, IStreamPlayerStatusChangedEventArg
    {

        /// <summary>
        /// The values are fixed here, and the private setters keep handlers from altering them
        /// afterwards.
        /// </summary>
        public StreamPlayerStatusChangedEventArg(int s_id, long status, string fileName, string message)
        {
            this.StreamId = s_id;
            this.Status = status;
            this.FileName = fileName;
            this.Message = message;
        }

        public int StreamId { get; private set; }

        public long Status {get; private set; }

        public string FileName {get; private set; }

        public string Message { get; private set; }
    }

    public class ConnectionUpdateEventArgs : EventArgs, IConnectionUpdateEventArgs
    {

        /// <summary>
        /// Callers assign each property after construction, and any property left unset keeps its
        /// default value: 0, null or the enum's default.
        /// </summary>
        public ConnectionUpdateEventArgs() {}

        public int ConnectionID { get; set; }

        public ParticipantConnectionStatus ConnectionStatus {get;set;}

        public int ConnectionAge { get; set; }

        public string ParticipantName { get; set; }
    }


}
