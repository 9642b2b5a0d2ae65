/*
 * Gives share buttons their common state and flow: subclasses supply IsSharing, Start and Stop,
 * while this base keeps ListOfSharedStreamIDs, Count and BadgeText in step and passes
 * sharing-status changes on to subscribers. The constructor takes the socket from the discovered
 * device and subscribes to session stream changes, so removing a tracked stream lowers Count and,
 * at zero, calls the subclass Stop. CanShareStream reads the global total through Parent.Parent,
 * and RefreshStreamCount asks that same object to recount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Lanterex;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.EventArgs;
using static Sharelink.Data.Abstractions.Icons;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.ViewModels
{
    /// <summary>
    /// Common base for share buttons: enforces the global share cap, keeps the badge count, and
    /// stops sharing when its last tracked stream is deleted.
    /// </summary>
    public abstract class ShareableViewModel : ViewModelBase, IShareableViewModel
    {
        private int _count;
        private bool isMute;
        /// <summary>
        /// Backing delegates of the two obsolete events; only OnScreenShareStarted and
        /// OnShareTimeout invoke them, and they do nothing when empty.
        /// </summary>
        private event EventHandler _shareStarted;
        private event EventHandler _shareTimeout;
        private event EventHandler<Data.Abstractions.Enums.SharingStatus> _sharingStatusChanged;
        private bool _isEnabled = true;
        private string _badgeText = string.Empty;

        /// <summary>
        /// IsSharing is abstract, so the assignment below runs the subclass setter before the
        /// subclass constructor body; for LocalHdmiViewModel it already sets HdmiState to Off and
        /// Title to "OFF". The device must not be null, since d.Socket is read.
        /// </summary>
        protected ShareableViewModel(IDiscoveredDeviceViewModel d, IMediaOptionTab p)
        {
            DiscoveredDevice = d;
            Parent = p;
            IsSharing = false;
            Socket = d.Socket;
            // Every item receives every stream change, so the handler filters by this item's own
            // ListOfSharedStreamIDs.
            Locator.Current.SessionParent.StreamChanged += SessionParent_StreamChanged;
        }

        /// <summary>
        /// async void event handler: exceptions from Stop are not seen by the raiser.
        /// </summary>
        private async void SessionParent_StreamChanged(object sender, IStreamChangedEventArgs e)
        {
            // Other statuses are ignored; IDs enter the list only through subclasses, for example
            // ScreenViewModel.Start adding its WebRTC stream ID.
            if (e.Status == Data.Abstractions.EventArgs.StreamChangedStatus.Remove)
            {
                int streamId = 0;

                // Example: list [12, 30] and stream 30 removed gives streamId 30; the list becomes
                // [12], Count 1 and the badge "1", so Stop is not called.
                streamId = ListOfSharedStreamIDs.Where((s) => s == e.Stream.Id).FirstOrDefault();
                // Zero doubles as "not found" from FirstOrDefault, so a stream with ID 0 is never
                // removed.
                if (streamId != 0)
                {
                    // Remove stream deleted/empty id
                    ListOfSharedStreamIDs.Remove(streamId);

                    // Update count
                    Count = ListOfSharedStreamIDs.Count;

                    // Stop runs only when a tracked stream was removed and none remain.
                    if (Count == 0)
                    {
                        // Example: list [30] and stream 30 removed leaves Count 0 and a blank
                        // badge, and Stop then tears the subclass share down.
                        await Stop();
                    }
                }
            }
        }

        public event EventHandler<Data.Abstractions.Enums.SharingStatus> SharingStatusChanged
        {
            add
            {
                _sharingStatusChanged += value;
            }
            remove
            {
                _sharingStatusChanged -= value;
            }
        }

        /// <summary>
        /// Internal virtual: ScreenViewModel forwards its WebRTC wrapper's status here; the
        /// incoming sender is dropped and this item is passed instead.
        /// </summary>
        internal virtual void OnSharingStatusChanged(object sender, Data.Abstractions.Enums.SharingStatus e)
        {
            _sharingStatusChanged?.Invoke(this, e);
        }

       
        /// <summary>
        /// Marked obsolete with error=true: any code that subscribes fails to compile.
        /// </summary>
        [System.Obsolete("'ShareTimeout' has been deprecated. Please use 'SharingStatusChanged' instead!", true)]
        public event EventHandler ShareTimeout
        {
            add
            {
                _shareTimeout += value;
            }
            remove
            {
                _shareTimeout -= value;
            }
        }

        protected virtual void OnShareTimeout(object sender, EventArgs e)
        {
            _shareTimeout?.Invoke(this, e);
        }

        [System.Obsolete("'SharingStarted' has been deprecated. Please use 'SharingStatusChanged' instead!", true)]
        public event EventHandler SharingStarted
        {
            add
            {
                _shareStarted += value;
            }
            remove
            {
                _shareStarted -= value;
            }
        }

        protected virtual void OnScreenShareStarted(object sender, EventArgs e)
        {
            _shareStarted?.Invoke(this, e);
        }

        public Data.Abstractions.ViewModels.IDiscoveredDeviceViewModel DiscoveredDevice { get; private set; }

        public IMediaOptionTab Parent { get; private set; }

        /// <summary>
        /// LocalHdmiViewModel overrides this with an empty string and ScreenViewModel with its
        /// mirror icon.
        /// </summary>
        public virtual string RowHeaderIcon
        {
            get
            {
                return Row.DefaultNoImage;
            }
        }

        public string ActiveIcon
        {
            get
            {
                return string.Empty;
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        /// <summary>
        /// SetMuteAudio is the public way to change it; ScreenViewModel also passes the state on to
        /// its WebRTC wrapper.
        /// </summary>
        public virtual bool IsAudioMuted
        {
            get { return isMute; }
            protected set
            {
                isMute = value;
                RaisePropertyChanged(() => IsAudioMuted);
            }
        }

        protected IWebSocketWrapper Socket;
        /// <summary>
        /// CanShareStream compares against this cap, while its message text states the number
        /// separately, so the two must change together.
        /// </summary>
        public const int MaxGlobalShareCount = 4;

        private List<int> _listOfSharedStreamStreams;

        /// <summary>
        /// Returns an already completed task and shows the message box itself on refusal. Example:
        /// a global count of 4 or more gives false, and 3 gives true.
        /// </summary>
        public Task<bool> CanShareStream()
        {
            bool bVal = true;
            // The count is the parent tab's parent total across all share types.
            if (Parent.Parent.GlobalShareCount >= MaxGlobalShareCount)
            {
                CrossUtility.Current.ShowMessageBox("Cannot Share Content",
                    "Only 4 contents are allowed to be shared concurrently in a presentation.\n\nStop a shared content first before starting a new one.");
                bVal = false;
            }

            return Task.FromResult(bVal);
        }

        public int Count
        {
            get
            {
                return _count;
            }
            // The badge shows a count only above zero; for example 3 shows "3", while 0 or a
            // negative count shows an empty badge.
            protected set
            {
                _count = value;
                RaisePropertyChanged(() => Count);

                if (value > 0)
                {
                    BadgeText = Count.ToString();
                }
                else
                {
                    BadgeText = string.Empty;
                }
            }
        }

        public string CircleIcon
        {
            get { return "share_circle.png"; }
        }

        /// <summary>
        /// Both default to false; LocalHdmiViewModel and ScreenViewModel override CanShowActiveIcon
        /// to true, and LocalHdmiViewModel keeps CanShowCircleIcon false.
        /// </summary>
        public virtual bool CanShowActiveIcon { get; } = false;
        public virtual bool CanShowCircleIcon { get; } = false;

        private ICommand _startCommand;
        /// <summary>
        /// Start runs only while not sharing; the Stop command below calls Stop unconditionally,
        /// leaving any check to the subclass Stop.
        /// </summary>
        public virtual ICommand StartCommand
        {
            get
            {
                return _startCommand ?? (_startCommand = new RelayCommand(async () =>
                {
                    if (IsSharing == false)
                    {
                        await Start();
                    }
                }));
            }
        }

        private ICommand _stopCommand;
        public virtual ICommand StopCommand
        {
            get
            {
                return _stopCommand ?? (_stopCommand = new RelayCommand(async () =>
                {
                    await Stop();
                }));
            }
        }

        /// <summary>
        /// A positive count marks the item as sharing, but zero or less never clears IsSharing.
        /// </summary>
        public void SetCount(int value)
        {
            Count = value;

            // Example: SetCount(2) shows the badge "2" and sets IsSharing true; SetCount(0) blanks
            // the badge and leaves IsSharing as it was.
            if (Count > 0)
            {
                IsSharing = true;
            }
        }

        /// <summary>
        /// Leaves ListOfSharedStreamIDs untouched, so the next tracked removal resets Count to the
        /// list size. Example: Count 2 from two increments with list [7]; removing stream 7 gives
        /// Count 0 and calls Stop.
        /// </summary>
        public void IncrementCount()
        {
            IsSharing = true;
            Count++;
        }

        public virtual void SetMuteAudio(bool state)
        {
            IsAudioMuted = state;
        }

        public virtual ICommand MuteCommand
        {
            get
            {
                // A new command is made on every read, unlike the cached commands above.
                return new RelayCommand(() =>
                {
                    bool isMuted = !IsAudioMuted;
                    SetMuteAudio(isMuted);
                });
            }
        }

        public string BadgeText
        {
            get
            {
                return _badgeText;
            }
            set
            {
                _badgeText = value;
                RaisePropertyChanged(() => BadgeText);
            }
        }

        /// <summary>
        /// Created on first read; the list itself is returned, so subclasses add IDs to it directly
        /// and the Remove handler takes them out.
        /// </summary>
        public virtual List<int> ListOfSharedStreamIDs
        {
            get
            {
                return _listOfSharedStreamStreams ?? (_listOfSharedStreamStreams = new List<int>());
            }
        }

        /// <summary>
        /// Subclass setters may do more than store the value, as LocalHdmiViewModel picks the HDMI
        /// button state; the constructor, SetCount and IncrementCount all call them.
        /// </summary>
        public abstract bool IsSharing { get; protected set; }

        public abstract ShareActionType ShareableType { get; }

        public abstract void Dispose();

        public abstract Task<bool> Start();

        public abstract Task Stop();

        public virtual void OnMessageReceived(IMessageEventArgs e)
        {
        }

        /// <summary>
        /// async void: callers cannot await the refresh, and with no socket it does nothing.
        /// </summary>
        public virtual async void RefreshStreamCount()
        {
            if (Socket == null)
            {
                return;
            }

            // Awaited on the parent of the parent tab, the same object whose GlobalShareCount
            // CanShareStream checks.
            await Parent.Parent.RefreshStreamCount();
        }
    }
}
