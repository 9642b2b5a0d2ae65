/*
 * Lists stream actions with explicit values from 0 to 8. It mixes playback commands with
 * file-write results and connection results.
 */
namespace Sharelink.Data.Abstractions.Enums
{
    public enum StreamAction
    {
        None = 0,
        Play = 1,
        Pause = 2,
        Stop = 3,
        Resume = 4,
        NotEnoughSpace = 5,
        WritingFileFailed = 6,
        StreamConnected = 7,
        StreamDisconnected = 8,
    }
}
