using System;
using System.Threading.Tasks;

namespace Sharelink.Plugin.Abstractions.WebRTC
{
    /// <summary>
    /// Shares the screen over WebRTC. Signalling goes through Send and comes back through
    /// AddSdpAnswer and AddIceCandidate.
    /// </summary>
    public interface IWebrtcClient : IDisposable
    {
        int ConnectionID { get; set; }

        /// <summary>
        /// The stream id the device gave this client; 0 until it is known.
        /// </summary>
        int SID { get; set; }

        /// <summary>
        /// Sends a signalling message to the device.
        /// </summary>
        Func<string, Task> Send { get; set; }

        void CreateOffer();

        /// <summary>
        /// Asks for capture permission and starts capturing. Item1 tells whether it started,
        /// Item2 what the user answered.
        /// </summary>
        Task<Tuple<bool, WebRtcPermissionResult>> Connect(StreamType? streamType = null, IntPtr? windowHandle = null);

        Task Disconnect();

        void AddIceCandidate(string json);

        void AddSdpAnswer(string json);
    }
}
