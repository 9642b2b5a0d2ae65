/*
 * Declares a disposable screen-sharing wrapper. Sharing starts asynchronously with an optional
 * stream type and window handle, plus a timeout defaulting to 7000. It can stop sharing, mute
 * audio and report status changes through an event.
 */
using System;
using System.Threading.Tasks;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Plugin.Abstractions.WebRTC;

namespace Sharelink.Toolkit.Wrapper.WebRTC
{
    public interface IWebRtcWrapper : IDisposable
    {
        Task<bool> StartShareScreen(StreamType? streamType = null, IntPtr? windowHandle = null, int shareTimeout = 7000);
        Task StopShareScreen();

        int SID { get; }

        bool IsSharing { get; }

        int AudioPortId { get; }

        void SetMuteAudio(bool state);

        event EventHandler<SharingStatus> SharingStatusChanged;
    }
}
