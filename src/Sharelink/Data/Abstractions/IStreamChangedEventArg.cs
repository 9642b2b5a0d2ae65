/*
 * Event data that pairs a stream id with the action that occurred on it.
 */
using Sharelink.Data.Abstractions.Enums;
using System;

namespace Sharelink.Data.Abstractions
{
    public interface IStreamChangedEventArg
    {
        int Id { get; }
        StreamAction Action { get; }
    }
}
