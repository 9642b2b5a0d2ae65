/*
 * Exposes two commands that send a display power on or off message to the currently connected
 * device. The device is looked up through the locator each time a command runs, so the message
 * goes to whichever device the connect service holds at that moment. Disposal only records that it
 * happened.
 */
using System.Windows.Input;
using Lanterex;
using Sharelink.Data.Abstractions.ViewModels;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.ViewModels
{
    public class DisplayPowerViewModel : ViewModelBase, IDisplayPowerViewModel
    {
        private ICommand _displayPowerONCommand;
        private ICommand _displayPowerOFFCommand;
        private bool disposedValue;

        public DisplayPowerViewModel()
        {
            this.Title = "DISPLAY POWER";
        }

        /// <summary>
        /// Read on every use rather than stored, so no reference to a previously connected device
        /// is kept.
        /// </summary>
        private IDiscoveredDeviceViewModel Device => Locator.Current.ConnectDeviceService.Device;

        public ICommand DisplayPowerONCommand
        {
            get
            {
                // Created on first read and reused, so bindings see the same command instance;
                // true in the message means power on, false power off.
                return this._displayPowerONCommand ?? (this._displayPowerONCommand = new RelayCommand(() =>
                    {
                        this.Device.SendMessage(Message.DisplayPowerCommand(true));
                    }, false));
            }
        }

        public ICommand DisplayPowerOFFCommand
        {
            get
            {
                return this._displayPowerOFFCommand ?? (this._displayPowerOFFCommand = new RelayCommand(() =>
                    {
                        this.Device.SendMessage(Message.DisplayPowerCommand(false));
                    }, false));
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag guards against repeated disposal; no resources are released.
            if (!this.disposedValue)
            {
                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
