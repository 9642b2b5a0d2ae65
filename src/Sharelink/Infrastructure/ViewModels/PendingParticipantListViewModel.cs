/*
 * Maintains the live list of participants waiting to be admitted, with per-row waiting times and
 * bulk accept and decline commands. The constructor seeds the list from the session's pending
 * connections and subscribes to connection updates, which then add, rename or remove rows on the
 * UI thread. Every add or remove goes through one helper pair that reassigns the count. The
 * count's setter starts or stops a periodic timer that rewrites each row's humanized waiting time.
 * Init and UnInit attach and detach that timer handler, while Dispose drops the session
 * subscription.
 */
using Lanterex;
using Humanizer;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Utility;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Message = Sharelink.Data.Abstractions.Websocket.MessageCenter.Message;
using Sharelink.Infrastructure.Model;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    public class PendingParticipantListViewModel : ViewModelBase, IPendingParticipantListViewModel, IDisposable
    {
        private bool IsInit = false;
        /// <summary>
        /// Interval passed to WaitingTimer.Start on every start.
        /// </summary>
        private const int UpdatingWatingTimeFrequency = 60000;

        private ICommand _acceptAllCommand;
        private ICommand _declineAllCommand;
        private IAdvancedTimer _waitingTimer;
        private ObservableCollection<IPendingParticipantViewModel> _pendingParticipants;
        private int _pendingParticipantsCount;
        private bool _isVisibleList;
        private bool _isListEmpty;
        private bool _isAcceptDeclineAllVisible;
        public string DeclineAllButtonImage => "icn_menu_xCancel_FFFFFF.png";
        public string AcceptAllButtonImage => "icn_successful_connection.png";

        public PendingParticipantListViewModel()
        {
            Title = "Manage";

            PendingParticipants = new ObservableCollection<IPendingParticipantViewModel>();
            Locator.Current.SessionParent.ConnectionUpdated += SessionParent_ConnectionUpdated;

            InitPendingParticipantsList();
        }

        public void Init()
        {
            // Guarded so repeated calls do not attach the Elapsed handler more than once. UnInit
            // resets the flag so Init can run again.
            if (IsInit) return;
            IsInit = true;

            // Refreshes the texts right away, since they may have gone stale while the timer
            // handler was detached.
            UpdateWaitingTime();
            WaitingTimer.Elapsed += _waitingTimer_Elapsed;
            if (PendingParticipantsCount > 0)
            {
                WaitingTimer.Start(UpdatingWatingTimeFrequency, true);
            }
        }

        public void UnInit()
        {
            if (!IsInit) return;
            IsInit = false;
            WaitingTimer?.Stop();
            if (WaitingTimer != null)
                WaitingTimer.Elapsed -= _waitingTimer_Elapsed;
        }

        /// <summary>
        /// Adds only connections not already in the list, keyed by connection ID, so it can be
        /// re-run without creating duplicates. Entries are visited oldest
        /// first, so the longest-waiting appear at the top.
        /// </summary>
        private void InitPendingParticipantsList()
        {
            // Age is treated as seconds. For example, an Age of 90 sets WaitingTime to 90 seconds
            // before now and the text to "1 minute ago".
            foreach (var item in Locator.Current.SessionParent.GetPendingParticipantList().OrderByDescending(part => part.Age))
            {
                try
                {
                    if (!PendingParticipants.Any(p => p.ParticipantConnectionID == item.Id))
                    {
                        // A connection that is not a SessionConnection gives null here, so reading
                        // its profile throws. The error is logged, that entry is skipped, and the
                        // loop goes on.
                        SessionConnection c = item as SessionConnection;
                        var participant = new PendingParticipantViewModel
                        {
                            ParticipantName = string.IsNullOrEmpty(c.Profile.UserName) ? "unknown" : (c.Profile.UserName),
                            HumanizedWaitingTime = HumanizeWaitingTime(DateTime.Now - new TimeSpan(0, 0, c.Age)),
                            WaitingTime = DateTime.Now - new TimeSpan(0, 0, c.Age),
                            ParticipantConnectionID = c.Id
                        };
                        AddPendingParticipant(participant);
                    }
                }
                catch (Exception e)
                {
                    CrossUtility.Current.DebugLogger.Trace(LogLevel.Error, e.Message);
                }
            }
        }

        private void _waitingTimer_Elapsed(object sender, ElapsedTimeEventArgs e)
        {
            UpdateWaitingTime();
        }

        /// <summary>
        /// Called by Init and on each timer tick. Only the text changes; WaitingTime stays the
        /// moment waiting began.
        /// </summary>
        private void UpdateWaitingTime()
        {
            foreach (var p in PendingParticipants)
            {
                p.HumanizedWaitingTime = HumanizeWaitingTime(p.WaitingTime);
            }
        }

        /// <summary>
        /// Measures from the given moment to now, so rows age without WaitingTime changing.
        /// Anything under one minute gives a fixed text. Otherwise Humanizer keeps only the largest
        /// unit, up to weeks, so 150 minutes becomes "2 hours ago".
        /// </summary>
        private string HumanizeWaitingTime(DateTime time)
        {
            var totalMins = (DateTime.Now - time).TotalMinutes;
            if (totalMins < 1)
            {
                return "A few seconds ago";
            }
            var timeAgo = TimeSpan.FromMinutes(totalMins).Humanize(precision: 1, maxUnit: Humanizer.Localisation.TimeUnit.Week, minUnit: Humanizer.Localisation.TimeUnit.Millisecond) + " ago";
            return timeAgo;
        }

        private void SessionParent_ConnectionUpdated(object sender, IConnectionUpdateEventArgs e)
        {
            // The lookup and the change both happen on the UI thread, so an entry added just before
            // is found.
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                var participant = PendingParticipants.Where(p => p.ParticipantConnectionID == e.ConnectionID).FirstOrDefault();
                // In these removal branches the lookup may find nothing. Removing null from the
                // collection changes nothing, but the count and change notifications are still
                // refreshed.
                if (e.ConnectionStatus == ParticipantConnectionStatus.Approved)
                {
                    // A connection that was approved has left the waiting state, so its row is
                    // removed.
                    RemovePendingParticipant(participant);
                }
                else if (e.ConnectionStatus == ParticipantConnectionStatus.UnApproved || e.ConnectionStatus == ParticipantConnectionStatus.Disconnected)
                {
                    RemovePendingParticipant(participant);
                }
                else if (e.ConnectionStatus == ParticipantConnectionStatus.Pending)
                {
                    // A Pending update for a connection already listed is ignored, so the initial
                    // load and repeated events do not create duplicates.
                    if (participant == null)
                    {
                        AddPendingParticipant(new PendingParticipantViewModel()
                        {
                            ParticipantName = e.ParticipantName,
                            WaitingTime = DateTime.Now - new TimeSpan(0, 0, e.ConnectionAge),
                            ParticipantConnectionID = e.ConnectionID,
                            HumanizedWaitingTime = HumanizeWaitingTime(DateTime.Now - new TimeSpan(0, 0, e.ConnectionAge))
                        });
                    }
                }
                else if (e.ConnectionStatus == ParticipantConnectionStatus.ParticipantNameChanged)
                {
                    // Updates with no matching row are dropped. An empty name becomes "Unknown" in
                    // the row's setter.
                    if (participant != null)
                        participant.ParticipantName = e.ParticipantName;
                }
            });
        }

        private void AddPendingParticipant(IPendingParticipantViewModel participant)
        {
            PendingParticipants.Add(participant);
            // Reassigning the count goes through its setter, which starts or stops the timer and
            // also raises IsListEmpty.
            PendingParticipantsCount = PendingParticipants.Count;
            RaisePropertyChanged(() => PendingParticipants);
            RaisePropertyChanged(() => PendingParticipantsCount);
            RaisePropertyChanged(() => IsAcceptDeclineAllVisible);
            RaisePropertyChanged(() => IsVisibleList);
        }

        private void RemovePendingParticipant(IPendingParticipantViewModel participant)
        {
            PendingParticipants.Remove(participant);
            PendingParticipantsCount = PendingParticipants.Count;
            RaisePropertyChanged(() => PendingParticipants);
            RaisePropertyChanged(() => PendingParticipantsCount);
            RaisePropertyChanged(() => IsAcceptDeclineAllVisible);
            RaisePropertyChanged(() => IsVisibleList);
        }

        public void Dispose()
        {
            // Only the session subscription is removed here; the timer handler is detached by
            // UnInit.
            if (Locator.Current.SessionParent != null) Locator.Current.SessionParent.ConnectionUpdated -= SessionParent_ConnectionUpdated;
        }

        public ICommand AcceptAllCommand => _acceptAllCommand ??
             (_acceptAllCommand = new RelayCommand(() =>
             {
                 // Sends one approval per listed connection without changing the collection. Rows
                 // leave only when a ConnectionUpdated event for them is handled.
                 if (PendingParticipants.Count > 0)
                     foreach (var p in PendingParticipants)
                     {
                         Locator.Current.ConnectDeviceService.Device.SendMessage(Message.ParticipantConnectionApproved(p.ParticipantConnectionID));
                     }
             }));


        public ICommand DeclineAllCommand => _declineAllCommand ??
             (_declineAllCommand = new RelayCommand(() =>
             {
                 // Same pattern as accept-all, but sends a delete message for each listed
                 // connection.
                 if (PendingParticipants.Count > 0)
                     foreach (var p in PendingParticipants)
                     {
                         Locator.Current.ConnectDeviceService.Device.SendMessage(Message.DeleteConnection(p.ParticipantConnectionID));
                     }
             }));

        /// <summary>
        /// The timer is created on first use, so the count setter, Init and UnInit share one
        /// instance.
        /// </summary>
        private IAdvancedTimer WaitingTimer => _waitingTimer ??
            (_waitingTimer = CrossUtility.Current.CreateTimerInstance());

        public ObservableCollection<IPendingParticipantViewModel> PendingParticipants
        {
            get { return _pendingParticipants; }
            // Set once in the constructor. Notifications for the derived flags are raised with it
            // so bindings read them afresh.
            private set
            {
                _pendingParticipants = value;
                RaisePropertyChanged(() => PendingParticipants);
                RaisePropertyChanged(() => PendingParticipantsCount);
                RaisePropertyChanged(() => IsAcceptDeclineAllVisible);
                RaisePropertyChanged(() => IsVisibleList);
            }
        }

        public int PendingParticipantsCount
        {
            get
            {
                // The getter recomputes from the collection each time, so the stored field only
                // mirrors it.
                _pendingParticipantsCount = PendingParticipants.Count;
                return _pendingParticipantsCount;
            }
            private set
            {
                _pendingParticipantsCount = value;

                // Start is called on every set above zero, including each add, and Stop is called
                // once the list is empty.
                if (value > 0)
                    WaitingTimer.Start(UpdatingWatingTimeFrequency, true);
                else
                    WaitingTimer.Stop();

                RaisePropertyChanged(() => PendingParticipantsCount);
                RaisePropertyChanged(() => IsVisibleList);
                RaisePropertyChanged(() => IsListEmpty);
                RaisePropertyChanged(() => IsAcceptDeclineAllVisible);
            }
        }

        public bool IsVisibleList
        {
            get
            {
                // Each flag is derived from the live count on read, so a stored value never
                // overrides it.
                _isVisibleList = PendingParticipantsCount > 0;
                return _isVisibleList;
            }
            private set
            {
                _isVisibleList = value;
                RaisePropertyChanged(() => IsVisibleList);
            }
        }


        public bool IsListEmpty
        {
            get
            {
                _isListEmpty = PendingParticipantsCount == 0;
                return _isListEmpty;
            }
            private set
            {
                _isListEmpty = value;
                RaisePropertyChanged(() => IsListEmpty);
            }
        }

        public bool IsAcceptDeclineAllVisible
        {
            get
            {
                // Needs more than one entry. With a single waiting participant the list shows but
                // the bulk buttons stay hidden, leaving only the row's own accept and decline.
                _isAcceptDeclineAllVisible = PendingParticipantsCount > 1;
                return _isAcceptDeclineAllVisible;
            }
            private set
            {
                _isAcceptDeclineAllVisible = value;
                RaisePropertyChanged(() => IsAcceptDeclineAllVisible);
            }
        }

    }
}
