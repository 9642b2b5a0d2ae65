using System;
using Xamarin.Forms;

namespace Lanterex.Platform
{
    /// <summary>
    /// The device the app runs on: its description (CrossDeviceInfo) and the host's main thread.
    /// </summary>
    public static class CrossDevice
    {
        private static readonly Lazy<HostDevice> implementation = new Lazy<HostDevice>(() => new HostDevice());

        public static HostDevice Current => implementation.Value;

        public class HostDevice
        {
            public CrossDeviceInfo.HostDeviceInfo Info => CrossDeviceInfo.Current;

            /// <summary>
            /// Queues the action on the host's main thread and returns at once.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);

            /// <summary>
            /// Runs the action on the host's main thread and returns when it has run: at once when
            /// the caller is on the main thread, else after the main thread has taken it.
            /// </summary>
            public void InvokeOnMainThread(Action action)
            {
                if (Device.IsInvokeRequired)
                    Device.InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();
                else
                    action();
            }
        }
    }
}
