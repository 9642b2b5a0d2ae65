/*
 * Keeps a bindable list of the session's shared content streams, grouped by the user who shares
 * them, plus a separate one-entry group for full-screen HDMI. The constructor subscribes to the
 * session's stream, connection and full-screen events, asks the connected device for its HDMI
 * full-screen state, and loads the current contents. Every stream is held once in AllContents,
 * keyed by StreamId. ContentsGrouped is a view over that list in which each group holds the
 * streams of one connection, keyed by the user name plus a numeric suffix when two connections
 * share a name. Collection changes are queued through CrossUtility's UI-thread call, and positions
 * are copied from the session after each add or remove.
 */
using Lanterex;
using Lanterex.Platform.Abstractions;
using Newtonsoft.Json;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Collections;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.ViewModels;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Message = Sharelink.Data.Abstractions.Websocket.MessageCenter.Message;
using Sharelink.Infrastructure.Model;
using Sharelink.Plugin;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sharelink.Infrastructure.ViewModels
{
    public class ManageContentGroupedListViewModel : ViewModelBase, IManageContentGroupedListViewModel, IDisposable
    {
        #region Private local members
        private bool _isVisibleList = false;
        /// <summary>
        /// Groups shown in the list, created lazily by ContentsGrouped; each key is a user name, or
        /// that name plus "_n" when another connection already holds the plain name.
        /// </summary>
        private ObservableRangeCollection<ObservableGroup<string, IManageContentViewModel>> _contentsGrouped;

        // Hdmi application
        private ObservableRangeCollection<ObservableGroup<string, IManageContentViewModel>> _hdmiGroup;
        #endregion

        #region Constructor
        public ManageContentGroupedListViewModel() : base()
        {
            Title = "Manage";
            // AllContents must exist before the handlers are attached and before InitContentsList
            // runs, because AddContent reads it to skip streams already listed.
            AllContents = new List<IManageContentViewModel>();
            Locator.Current.SessionParent.StreamChanged += SessionParent_StreamChanged;
            Locator.Current.SessionParent.ConnectionUpdated += SessionParent_ConnectionUpdated;
            Locator.Current.SessionParent.FullScreenUpdated += SessionParent_FullScreenUpdated;
            // Null-conditional access means the full-screen query is simply not sent when no
            // device or socket is present, and construction still finishes.
            Locator.Current?.ConnectDeviceService?.Device?.Socket?.Send(Message.GetFullScreenHDMI());
            InitContentsList();

            // HDMI group init
            InitHdmiGroupList();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Only ParticipantNameChanged is handled. Every stream of that connection takes the new
        /// name, and then all groups are rebuilt, since group keys are derived from names.
        /// </summary>
        private void SessionParent_ConnectionUpdated(object sender, Sharelink.Data.Abstractions.Websocket.IConnectionUpdateEventArgs e)
        {
            switch (e.ConnectionStatus)
            {
                case ParticipantConnectionStatus.ParticipantNameChanged:
                    foreach (var item in AllContents.Where(c => c.ConnectionId == e.ConnectionID))
                    {
                        item.UserName = e.ParticipantName;
                    }
                    UpdateUserName();
                    break;
            }
        }

        /// <summary>
        /// Rebuilds ContentsGrouped from AllContents with the same grouping rules as AddContent,
        /// but without the StreamId check and without changing AllContents itself. The clear and
        /// each per-content step are queued as separate ExecuteOnUIThread calls.
        /// </summary>
        private void UpdateUserName()
        {
            CrossUtility.Current.ExecuteOnUIThread(() => ContentsGrouped.Clear());
            for (int index = 0; index < AllContents.Count(); index++)
            {
                var content = AllContents.ElementAt(index);
                if (content != null)
                {
                    CrossUtility.Current.ExecuteOnUIThread(() =>
                    {
                        // update group name as well
                        if (!HasGroup(content.UserName))
                        {
                            var group = new ObservableGroup<string, IManageContentViewModel>(content.UserName);
                            ContentsGrouped.Add(group);
                            group.Add(content);
                        }
                        else
                        {
                            // Check the content exist in group or not
                            var groups = ContentsGrouped.Where(c => c.Key.ToLower().Contains(content.UserName.ToLower())).ToList();
                            int groupIndex = 0;
                            foreach (var groupItem in groups)
                            {
                                if (groupItem.FirstOrDefault().ConnectionId == content.ConnectionId)
                                {
                                    groupItem.Add(content);
                                    groupIndex = 0;
                                    break;
                                }
                                else
                                {
                                    groupIndex += 1;
                                }
                            }
                            // A value above zero means no candidate matched. That count becomes
                            // the first suffix tried, and the loop steps past keys already in use.
                            if (groupIndex > 0)
                            {
                                while (HasGroup(content.UserName + "_" + groupIndex.ToString()))
                                    groupIndex += 1;
                                // create new group
                                var group = new ObservableGroup<string, IManageContentViewModel>(content.UserName + "_" + groupIndex.ToString());
                                ContentsGrouped.Add(group);
                                group.Add(content);
                            }
                        }
                        RaisePropertyChanged(() => AllContentsCount);
                        RaisePropertyChanged(() => IsVisibleList);
                    });
                }
            }
        }
        /// <summary>
        /// While the device is in full screen, the stop action is disabled on every stream listed
        /// at that moment; streams added afterwards are not updated by this handler.
        /// </summary>
        private void SessionParent_FullScreenUpdated(object sender, bool isfullscreen)
        {
            IsFullScreenMode = isfullscreen;
            foreach (var item in AllContents)
            {
                item.IsStopEnabled = !isfullscreen;
            }
        }
        private void SessionParent_StreamChanged(object sender, IStreamChangedEventArgs e)
        {
            IManageContentViewModel content = null;
            switch (e.Status)
            {
                // Init and CoordinateChanged reload the list when no groups exist yet; otherwise
                // they only copy the session's positions onto the existing contents.
                case StreamChangedStatus.Init:
                case StreamChangedStatus.CoordinateChanged:
                    if (ContentsGrouped.Count == 0)
                    {
                        InitContentsList();
                    }
                    else
                    {
                        RefreshPositionsForAllContents();
                    }
                    break;
                case StreamChangedStatus.Add:
                    // This check runs before the UI-thread call. AddContent checks StreamId again
                    // when it runs, so a stream that is already listed by then is not added twice.
                    content = AllContents.Find(c => c.StreamId == e.Stream.Id);
                    if (content == null)
                    {
                        #region Add content
                        var keyValue = Locator.Current.SessionParent.GetStreamById(e.Stream.Id);
                        string userName = keyValue.Key;
                        // The name returned with the stream is used as is. Only when it is empty
                        // is the name looked up from the connection, and only in that case is "
                        // (AirPlay)" appended, when AsyncUriTemplate contains "airplay" in any
                        // letter case.
                        if (string.IsNullOrEmpty(keyValue.Key))
                        {
                            userName = Locator.Current.SessionParent.GetUsernameByConnectionId(keyValue.Value.ConnectionId);

                            if (keyValue.Value.AsyncUriTemplate.ToLower().Contains("airplay"))
                            {
                                userName = $"{userName} (AirPlay)";
                            }
                        }

                        // Position is left unset here; the position refresh at the end of
                        // AddContent copies it from the session.
                        var newContent = new ManageContentViewModel(this)
                        {
                            UserName = userName,
                            AsyncUriTemplate = keyValue.Value.AsyncUriTemplate,
                            StreamId = keyValue.Value.Id,
                            ConnectionId = keyValue.Value.ConnectionId
                        };
                        CrossUtility.Current.ExecuteOnUIThread(() => AddContent(newContent));
                        #endregion
                    }
                    break;
                case StreamChangedStatus.Remove:
                    content = AllContents.Find(c => c.StreamId == e.Stream.Id);
                    if (content != null)
                    {
                        RemoveContent(content);
                    }
                    break;

            }
        }

        /// <summary>
        /// Contents are sorted by position (Item2) before being queued, so groups are created in
        /// the order of their first stream's position.
        /// </summary>
        private void InitContentsList()
        {
            var contents = Locator.Current.SessionParent.GetContents();
            contents = contents.OrderBy(c => c.Item2).ToList();
            for (int index = 0; index < contents.Count(); index++)
            {
                var content = contents.ElementAt(index);
                if (content != null)
                {
                    var newContent = new ManageContentViewModel(this)
                    {
                        UserName = content.Item1,
                        Position = content.Item2,
                        AsyncUriTemplate = content.Item3.AsyncUriTemplate,
                        StreamId = content.Item3.Id,
                        ConnectionId = content.Item3.ConnectionId,
                    };
                    CrossUtility.Current.ExecuteOnUIThread(() => AddContent(newContent));
                }
            }
        }

        /// <summary>
        /// Does nothing when a content with the same StreamId is already listed. Otherwise it
        /// places the content in a group, appends it to AllContents, notifies the count and
        /// visibility bindings, and refreshes every position from the session.
        /// </summary>
        private void AddContent(IManageContentViewModel content)
        {
            var conn = AllContents.Where(c => c.StreamId == content.StreamId).FirstOrDefault();
            if (conn == null)
            {
                // The suffix search below runs only when a key exactly equal to the plain user
                // name already exists.
                if (!HasGroup(content.UserName))
                {
                    var group = new ObservableGroup<string, IManageContentViewModel>(content.UserName);
                    ContentsGrouped.Add(group);
                    group.Add(content);
                }
                else
                {
                    var groups = ContentsGrouped.Where(c => c.Key.ToLower().Contains(content.UserName.ToLower())).ToList();
                    int index = 0;
                    foreach (var groupItem in groups)
                    {
                        if (groupItem.FirstOrDefault().ConnectionId == content.ConnectionId)
                        {
                            groupItem.Add(content);
                            index = 0;
                            break;
                        }
                        else
                        {
                            index += 1;
                        }
                    }
                    // index counts the candidates that did not match before a match was found, and
                    // stays above zero only when none matched. Example: group "Ann" holds
                    // connection A, and a stream from B named "Ann" arrives. That gives one
                    // candidate, no match, index 1, and a new group "Ann_1". A second stream from
                    // B then matches "Ann_1" and joins it. If a group "Joanne" also existed, it
                    // would count as a candidate as well, and the first key tried would be
                    // "Ann_2".
                    if (index > 0)
                    {
                        while (HasGroup(content.UserName + "_" + index.ToString()))
                            index += 1;
                        // create new group
                        var group = new ObservableGroup<string, IManageContentViewModel>(content.UserName + "_" + index.ToString());
                        ContentsGrouped.Add(group);
                        group.Add(content);
                    }
                }

                AllContents.Add(content);
                RaisePropertyChanged(() => AllContentsCount);
                RaisePropertyChanged(() => IsVisibleList);
                RefreshPositionsForAllContents();
            }
        }

        /// <summary>
        /// string.Compare is case-sensitive and culture-aware, so "ann" and "Ann" count as
        /// different groups.
        /// </summary>
        private bool HasGroup(string key)
        {
            if (ContentsGrouped == null) return false;
            return ContentsGrouped.Any(g => string.Compare(g.Key, key) == 0);
        }

        private void RemoveContent(IManageContentViewModel content)
        {
            // The group is found by the content it holds, not by key, so a renamed
            // group is still found. If no group holds this content, the content is also left in
            // AllContents.
            var item = ContentsGrouped.Where(g => g.Count > 0 && g.Contains(content))?.FirstOrDefault();
            if (item == null) return;
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                item.Remove(content);
                AllContents.Remove(content);
                RaisePropertyChanged(() => AllContentsCount);
                RaisePropertyChanged(() => IsVisibleList);
                if (item.Count == 0)
                {
                    ContentsGrouped.Remove(item);
                }
                RefreshPositionsForAllContents();
            });
        }

        /// <summary>
        /// Copies the session's current position onto each listed content, matched by StreamId.
        /// Listed contents that the session no longer returns keep their last position, and session
        /// contents that are not yet listed are ignored.
        /// </summary>
        private void RefreshPositionsForAllContents()
        {
            foreach (var content in Locator.Current.SessionParent.GetContents())
            {
                if (content != null)
                {
                    var c = AllContents?.Where(c => c.StreamId == content.Item3.Id)?.FirstOrDefault();
                    if (c != null)
                    {
                        c.Position = content.Item2;
                    }
                }
            }
        }

        /// <summary>
        /// Empties only the groups. AllContents is left unchanged, so the count raised here
        /// reflects it.
        /// </summary>
        private void ClearContents()
        {
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                ContentsGrouped.Clear();
                RaisePropertyChanged(() => AllContentsCount);
                RaisePropertyChanged(() => IsVisibleList);
            });
        }

        #region Commands Execution Methods
        /// <summary>
        /// Asks the device to leave HDMI full screen. IsFullScreenMode is not touched here; in this
        /// class it follows the FullScreenUpdated event.
        /// </summary>
        public async Task StopHDMIFullScreen()
        {
            await Locator.Current.ConnectDeviceService.Device.Socket.SendMessage(Message.SetFullScreenHdmi(false), true);
        }
        #endregion

        /// <summary>
        /// Builds a single full-screen placeholder with no stream, user or connection set. Its
        /// group key is that content's UserName, which this code leaves unset.
        /// </summary>
        private void InitHdmiGroupList()
        {
            var hdmiContent = new ManageContentViewModel(this)
            {
                Position = QuadrantPosition.FullScreen
            };
            CrossUtility.Current.ExecuteOnUIThread(() => AddHdmiContent(hdmiContent));
        }

        private void AddHdmiContent(IManageContentViewModel hdmiContent)
        {
            var group = new ObservableGroup<string, IManageContentViewModel>(hdmiContent.UserName);
            HdmiGroup.Add(group);
            group.Add(hdmiContent);
        }
        #endregion

        #region IDisposable Support
        /// <summary>
        /// Detaches the three handlers attached in the constructor, so the session no longer holds
        /// this view model or calls into it. Nothing else is released.
        /// </summary>
        public void Dispose()
        {
            if (Locator.Current.SessionParent != null)
            {
                Locator.Current.SessionParent.StreamChanged -= SessionParent_StreamChanged;
                Locator.Current.SessionParent.ConnectionUpdated -= SessionParent_ConnectionUpdated;
                Locator.Current.SessionParent.FullScreenUpdated -= SessionParent_FullScreenUpdated;
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Flat list of every listed content. Deduplication, removal and position refresh all look
        /// streams up here by StreamId, and it backs AllContentsCount.
        /// </summary>
        private List<IManageContentViewModel> AllContents { get; set; }

        public int AllContentsCount { get { return AllContents.Count; } }

        /// <summary>
        /// The getter recomputes the value from AllContentsCount on every read, so raising
        /// IsVisibleList is enough to refresh bindings. A value passed to the private setter is
        /// overwritten on the next read.
        /// </summary>
        public bool IsVisibleList
        {
            get
            {
                _isVisibleList = AllContentsCount > 0;
                return _isVisibleList;
            }
            private set
            {
                _isVisibleList = value;
                RaisePropertyChanged(() => IsVisibleList);
            }
        }

        /// <summary>
        /// Created on first read, so this getter never returns null.
        /// </summary>
        public ObservableRangeCollection<ObservableGroup<string, IManageContentViewModel>> ContentsGrouped
        {
            get
            {
                if (_contentsGrouped == null)
                {
                    _contentsGrouped = new ObservableRangeCollection<ObservableGroup<string, IManageContentViewModel>>();
                }
                return _contentsGrouped;
            }
        }

        public ObservableRangeCollection<ObservableGroup<string, IManageContentViewModel>> HdmiGroup
        {
            get
            {
                if (_hdmiGroup == null)
                {
                    _hdmiGroup = new ObservableRangeCollection<ObservableGroup<string, IManageContentViewModel>>();
                }
                return _hdmiGroup;
            }
        }

        ///<summary>
        ///  State for full screen mode.
        ///</summary>
        private bool _isFullScreenMode;
        public bool IsFullScreenMode
        {
            get
            {
                return _isFullScreenMode;
            }
            set
            {
                _isFullScreenMode = value;
                RaisePropertyChanged(() => IsFullScreenMode);
            }
        }

        ///<summary>
        ///  Doule tap on the full screen view to stop the HDMI full screen.
        ///</summary>
        private ICommand _stopHDMIFullScreenCommand;
        /// <summary>
        /// Created on first read and reused afterwards; executing it awaits StopHDMIFullScreen.
        /// </summary>
        public ICommand StopHDMIFullScreenCommand
        {
            get 
            {
                return _stopHDMIFullScreenCommand ?? (_stopHDMIFullScreenCommand = new RelayCommand(async () => await StopHDMIFullScreen(), false));
            }
        }
        #endregion
    }
}
