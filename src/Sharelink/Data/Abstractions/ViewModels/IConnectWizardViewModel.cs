/*
 * Contract for the connect wizard's state: the current view, title, placeholder, message and
 * checkbox text, the attempt count and the device. Its methods switch views, set text, and cancel
 * or finish the wizard.
 */
using Sharelink.Data.Abstractions.ViewModels;
using System;

namespace Sharelink.Data.Abstractions.ViewModels
{
    public interface IConnectWizardViewModel
    {
        string ConnectWizardTitle { get; }

        string ConnectWizardTextPlaceHolder { get; }

        /// <summary>
        /// Handlers learn of view switches through ConnectWizardViewTypeChanged and of open or
        /// close requests through DialogChangeRequest.
        /// </summary>
        event EventHandler<ConnectWizardViewType> ConnectWizardViewTypeChanged;

        event EventHandler<DialogChangeType> DialogChangeRequest;

        /// <summary>
        /// ConnectAttempts has no setter; IncrementConnectAttempts is this interface's only member
        /// that changes it.
        /// </summary>
        int ConnectAttempts { get; }

        void IncrementConnectAttempts();

        string Message { get; }

        void SetErrorMessage(string message);

        void SwitchViewWithErrorMessage(ConnectWizardViewType connectWizardViewType, string message);

        IDiscoveredDeviceViewModel Device { get; }

        bool IsUserTryingToAddDevice { get; }

        bool IsConnectWizardVisible { get; }

        void CancelConnectWizard();

        ConnectWizardViewType CurrentView { get; }

        void DoneConnectWizard();

        void SetView(ConnectWizardViewType connectWizardViewType);

        void SetViewTitle(string title);

        string CheckBoxText { get; }
        void SetCheckBoxText(string text);
    }
}
