/*
 * Builds a media option tab from share options that the subclass supplies and reports whether any
 * of them is sharing. The constructor gets the options from GetOptions and hooks each option's
 * PropertyChanged so that an option's IsSharing change is raised again as the tab's IsSharing. It
 * then loads all the options into ShareOptions in one ReplaceRange. IsSharing is worked out fresh
 * on every read, and the stop and mute commands come from the parent page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Lanterex.Data.Abstractions;
using Lanterex.Platform;

using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Collections;
using Sharelink.Data.Abstractions.Helpers;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Plugin;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.ViewModels
{
    public abstract class MediaOptionTabViewModel : ViewModelBase, IMediaOptionTab, IDisposable
    {
        /// <summary>
        /// This one collection instance is kept for the tab's whole life, so bindings to
        /// ShareOptions stay attached, and its contents change only through ReplaceRange.
        /// </summary>
        readonly ObservableRangeCollection<IShareableViewModel> _shareOptions = new ObservableRangeCollection<IShareableViewModel>();
        public virtual ObservableRangeCollection<IShareableViewModel> ShareOptions { get { return _shareOptions; } }

        protected MediaOptionTabViewModel(IDiscoveredDeviceViewModel d, IMediaOptionPageViewModel p)
        {
            DiscoveredDevice = d;
            Parent = p;

            // This virtual call runs inside the base constructor, before the subclass constructor
            // body, so GetOptions can rely only on DiscoveredDevice and Parent, which are set just
            // above.
            var options = GetOptions();

            options.ForEach(o =>
            {
                // Every option must be a ShareableViewModel, or this cast throws an
                // InvalidCastException while the tab is being built.
                var sh = (ShareableViewModel)o;
                sh.PropertyChanged += (s, e) =>
                {
                    // Only a change named IsSharing is forwarded, and the tab raises no change for
                    // an option's other properties.
                    if (string.Compare(e.PropertyName, nameof(IsSharing)) == 0)
                        RaisePropertyChanged(() => IsSharing);
                };
            });
            ShareOptions.ReplaceRange(options);
        }

        protected abstract List<IShareableViewModel> GetOptions();

        public virtual bool IsSharing
        {
            get
            {
                // Stop-presenting and mute-all options do not count here. If only a StopPresenting
                // option reports IsSharing true, the result is false.
                return ShareOptions
                    .Where(i => i.ShareableType != ShareActionType.StopPresenting && i.ShareableType != ShareActionType.MUTE_ALL_AUDIO)
                    .Any(o => o.IsSharing);
            }
        }

        public IDiscoveredDeviceViewModel DiscoveredDevice
        {
            get;
            private set;
        }
        public IMediaOptionPageViewModel Parent
        {
            get;
            private set;
        }

        public ICommand StopSharingCommand => Parent.StopSharingCommand;
        public ICommand MuteAllAudioCommand => Parent.MuteAllAudioCommand;

        public abstract void OnMessageReceived(IMessageEventArgs e);
        public abstract MediaTabOptionType MediaTabOptionId { get; }
        public abstract Task StopSharing(ShareContentType c);

        public abstract string ImageSource { get; }
        #region IDisposable Support
        private bool disposed;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Repeat calls return at once, and the finally block sets the flag even if the cleanup
        /// step throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            try
            {
            }
            catch
            { }
            finally
            {
                disposed = true;
            }
        }
        #endregion
    }
}
