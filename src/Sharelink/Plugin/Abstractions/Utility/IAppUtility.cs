using System;
using System.Collections.Generic;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.Utility;
using Sharelink.Data.Abstractions.ViewModels;

namespace Sharelink.Plugin.Abstractions.Utility
{
    /// <summary>
    /// The app's platform services: logging, UI thread, dialogs, assets, network and text helpers,
    /// and factories for discovery objects.
    /// </summary>
    public interface IAppUtility
    {
        IAdvancedTimer CreateTimerInstance();

        IAppVersionReader Version { get; }

        ILogger DebugLogger { get; }

        INetwork Network { get; }

        RealTargetPlatform TargetPlatform { get; }

        string DeviceName { get; }

        string GetClientDeviceIPAdrress();

        ITextUtility TextToolkit { get; }

        /// <summary>
        /// Creates the view model at once; adding it to the list happens later on the UI thread.
        /// </summary>
        IDiscoveredDeviceViewModel AddDeviceOnUIThread(IDiscoveryViewModel discoveryViewModelBase, IDiscoveredEventArgs e);

        /// <summary>
        /// Runs the action right away on the caller's thread.
        /// </summary>
        void ExecuteOnCallingThread(Action action);

        /// <summary>
        /// Queues the action for the UI thread and returns before it runs.
        /// </summary>
        void ExecuteOnUIThread(Action action);

        string SelectFile();

        nint SelectWindows();

        /// <summary>
        /// Shows an alert and returns without waiting for the user.
        /// </summary>
        void ShowMessageBox(string title, string message, string okButtonText = "", string cancelButtonText = "");

        /// <summary>
        /// The text of a bundled asset, or an empty string when it cannot be read.
        /// </summary>
        string GetFileContents(string textFilePath);

        IDiscoveredDevice CreateDiscoveredDevice(IDictionary<string, string> values);

        IDiscoveredDeviceViewModel CreateDiscoveredDeviceViewModel(IDiscoveredDevice model);

        IDiscoveryViewModel CreateDiscoveryViewModel(IDiscoveryService discoveryService);
    }
}
