/*
 * Mirrors the device's web-share setting as an "enabled" flag and sends the matching "disabled"
 * value to the device when its command runs. The constructor subscribes to the data parent's
 * config-change event, which refreshes the flag; Init loads the initial value.
 */
using Lanterex;
using Sharelink.Data.Abstractions.Services;
using static Sharelink.Data.Abstractions.Supported;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Sharelink.Infrastructure.Model;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using System;
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    public class WebShareViewModel : ViewModelBase, IWebShare, IDisposable
    {
        private bool _isEnabledChecked;
        private ICommand _webShareCommand;

        private IDiscoveredDeviceViewModel Device => Locator.Current.ConnectDeviceService.Device;
        private IDataParent DataParent => Locator.Current.SessionParent;

        public WebShareViewModel()
        {
            DataParent.WebShareConfigChangedEventHandler += DataParent_WebShareConfigChangedEventHandler;
        }

        public void Init()
        {
            // The flag is the inverse of the data parent's disabled state; the change handler
            // below applies the same rule.
            IsEnabledChecked = !DataParent.IsWebShareDisabled;
        }

        private void DataParent_WebShareConfigChangedEventHandler(object sender, EventArgs e)
        {
            IsEnabledChecked = !DataParent.IsWebShareDisabled;
        }

        public bool IsEnabledChecked
        {
            get => _isEnabledChecked;
            set
            {
                _isEnabledChecked = value;
                RaisePropertyChanged(() => IsEnabledChecked);
            }
        }

        /// <summary>
        /// Sends the inverse of the flag, so a checked box sends disabled = false. The command does
        /// not change IsEnabledChecked itself; that comes from the bound setter and the
        /// config-change event.
        /// </summary>
        public ICommand WebShareCommand => _webShareCommand ?? (_webShareCommand = new RelayCommand(() =>
        {
            Device.SendMessage(Message.SetWebShareDisabled(!IsEnabledChecked));
        }, false));

        public void Dispose()
        {
        }
    }
}
