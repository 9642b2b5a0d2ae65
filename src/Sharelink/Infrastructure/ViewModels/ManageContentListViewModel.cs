/*
 * Mirrors the session's streams as a flat list of content items and a set of groups keyed by user
 * name. The constructor subscribes to the session's StreamChanged event and seeds the list from
 * GetContents. Add events create an item only for an unknown stream id, and Remove events drop a
 * known one. AddContent finds or creates the user's group; a new group sits in _pendingGroups
 * until its deferred insertion into ContentGroups runs on the UI thread. After each change every
 * item's position is recomputed from its list index and the running count, and Dispose
 * unsubscribes from the event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Lanterex;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Infrastructure.Helpers;
using Sharelink.Infrastructure.Model;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.ViewModels
{
    [System.Obsolete("Not used anymore Requirment Changed We added a new class", true)]
    public class ManageContentListViewModel : ViewModelBase, IManageContentListViewModel, IDisposable
    {
        private ICommand _stopAllCommand;
        /// <summary>
        /// Groups created but not yet inserted into ContentGroups, because that insert is queued on
        /// the UI thread. This list is also the lock object for group lookup and insertion.
        /// </summary>
        private readonly List<IManageContentGroupViewModel> _pendingGroups = new List<IManageContentGroupViewModel>();

        public ManageContentListViewModel()
        {
            Title = TabText.MANAGE_SESSION;
            AllContents = new List<IManageContentViewModel>();
            // The session holds this handler, and therefore this instance, until Dispose removes
            // it.
            Locator.Current.SessionParent.StreamChanged += SessionParent_StreamChanged;
            InitContentsList();
        }

        void SessionParent_StreamChanged(object sender, IStreamChangedEventArgs e)
        {
            IManageContentViewModel content = null;
            // The lookup happens before branching, so a repeated Add for a known stream id is
            // ignored and a Remove for an unknown id does nothing.
            content = AllContents.Find(c => c.StreamId == e.Stream.Id);

            if (e.Status == StreamChangedStatus.Add)
            {
                if(content == null)
                {
                    // The returned pair's Key becomes the user name and its Value supplies the
                    // stream. No Position is set here because AddContent's refresh assigns one by
                    // index.
                    var newStream = Locator.Current.SessionParent.GetStreamById(e.Stream.Id);
                    IManageContentViewModel newContent = new ManageContentViewModel(null)
                    {
                        UserName = newStream.Key,
                        AsyncUriTemplate = newStream.Value.AsyncUriTemplate,
                        StreamId = newStream.Value.Id
                    };
                    AddContent(newContent);
                }
            }
            else if (e.Status == StreamChangedStatus.Remove)
            {
                if (content != null)
                {
                    RemoveContent(content);
                }
            }
        }
        private void InitContentsList()
        {
            // Each tuple carries a user name, an initial position and a stream, and null entries
            // are skipped. The initial position is later reassigned by the refresh that AddContent
            // queues.
            List<Tuple<string, QuadrantPosition, ISessionStream>> contentList = Locator.Current.SessionParent.GetContents();
            int count = contentList.Count();
            for (int i = 0; i < count; i++)
            {
                Tuple<string, QuadrantPosition, ISessionStream> item = contentList.ElementAt(i);
                if (item != null)
                {
                    IManageContentViewModel content = new ManageContentViewModel(null)
                    {
                        UserName = item.Item1,
                        Position = item.Item2,
                        AsyncUriTemplate = item.Item3.AsyncUriTemplate,
                        StreamId = item.Item3.Id
                    };
                    AddContent(content);
                }
            }
            // AddContent already increments the count once per item, so this assignment only
            // restates the number of items actually added.
            AllContentsCount = AllContents.Count;
        }

        private void AddContent(IManageContentViewModel content)
        {
            IManageContentGroupViewModel group;
            lock (_pendingGroups)
            {
                // Both the visible groups and the pending ones are searched. Without the pending
                // lookup, two items for the same new user arriving before the UI callback runs
                // would each create a group.
                group = ContentGroups.Where(c => c.UserName == content.UserName).FirstOrDefault()
                    ?? _pendingGroups.Find(g => g.UserName == content.UserName);
                if (group == null)
                {
                    group = new ManageContentGroupViewModel(content.UserName);
                    _pendingGroups.Add(group);
                    IManageContentGroupViewModel newGroup = group;
                    // The callback adds to ContentGroups and removes from _pendingGroups under the
                    // same lock. A locked lookup therefore always finds the group in one of the
                    // two lists.
                    CrossUtility.Current.ExecuteOnUIThread(() =>
                    {
                        lock (_pendingGroups)
                        {
                            ContentGroups.Add(newGroup);
                            _pendingGroups.Remove(newGroup);
                        }
                        RaisePropertyChanged(() => ContentGroups);
                    });
                }
            }
            // The group's own AddContent marshals to the UI thread itself, so this call runs
            // outside the lock.
            group.AddContent(content);
            AllContents.Add(content);
            // The count is incremented on the calling thread. Its notification and the position
            // refresh run later on the UI thread, reading the count at that time.
            AllContentsCount++;
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                RaisePropertyChanged(() => AllContentsCount);
                RefreshPositionsForAllContents();
                RaisePropertyChanged(() => IsStopAllVisible);
            });
        }

        private void RemoveContent(IManageContentViewModel content)
        {
            // Only visible groups are searched. If none has this user name, the call returns
            // without touching AllContents or the count.
            IManageContentGroupViewModel group = ContentGroups.Where(g => g.UserName == content.UserName).FirstOrDefault();
            if (group == null)
            {
                return;
            }

            // Every removal step, including the flat list and the count, runs inside the UI
            // callback, so they change together as the view sees them.
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                group.RemoveContent(content);
                AllContents.Remove(content);

                AllContentsCount--;

                // The group is dropped once its last item goes, so ContentGroups holds no empty
                // group after a removal.
                if (group.GroupContents.Count == 0)
                {
                    ContentGroups.Remove(group);
                    RaisePropertyChanged(() => ContentGroups);
                }
                RaisePropertyChanged(() => AllContentsCount);
                RaisePropertyChanged(() => IsStopAllVisible);
                RefreshPositionsForAllContents();
            });
        }
        private void RefreshPositionsForAllContents()
        {
            // Each item's position comes from its index and the stored total. With three items,
            // indices 0, 1 and 2 get GetPosition(0, 3), GetPosition(1, 3) and GetPosition(2, 3).
            for (int i = 0; i < AllContents.Count; i++)
            {
                AllContents[i].Position = PositionHelper.GetPosition(i, AllContentsCount);
            }
        }
        private void ClearContents()
        {
            // Only ContentGroups is emptied; AllContents and the stored count are not changed
            // here.
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                ContentGroups.Clear();
                RaisePropertyChanged(() => ContentGroups);
                RaisePropertyChanged(() => AllContentsCount);
                RaisePropertyChanged(() => IsStopAllVisible);
            });
        }
        public void Dispose()
        {
            // The null check lets Dispose run without a session parent present.
            if (Locator.Current.SessionParent != null)
            {
                Locator.Current.SessionParent.StreamChanged -= SessionParent_StreamChanged;
            }
        }

        public ICommand StopAllCommand
        {
            get
            {
                // Each group's StopAllCommand runs each of its items' StopCommand, so one
                // execution reaches every listed stream.
                return _stopAllCommand ?? (_stopAllCommand = new RelayCommand(() =>
                {
                    if (ContentGroups.Count > 0)
                    {
                        foreach (IManageContentGroupViewModel group in ContentGroups)
                        {
                            group.StopAllCommand.Execute(null);
                        }
                    }
                }, false));
            }
        }

        private bool _isStopAllVisible;
        public bool IsStopAllVisible
        {
            get
            {
                // Recomputed from the flat list on every read: true only with two or more items in
                // total, across all groups.
                _isStopAllVisible = AllContents.Count > 1;
                return _isStopAllVisible;
            }
            set
            {
                _isStopAllVisible = value;
                RaisePropertyChanged(() => IsStopAllVisible);
            }
        }

        private ObservableCollection<IManageContentGroupViewModel> _contentGroups;
        public ObservableCollection<IManageContentGroupViewModel> ContentGroups
        {
            get
            {
                if (_contentGroups == null)
                {
                    _contentGroups = new ObservableCollection<IManageContentGroupViewModel>();
                }

                return _contentGroups;
            }
            private set
            {
                _contentGroups = value;
                RaisePropertyChanged(() => ContentGroups);
                RaisePropertyChanged(() => AllContentsCount);
                RaisePropertyChanged(() => IsStopAllVisible);
            }
        }

        /// <summary>
        /// Kept in insertion order; an item's index here is what RefreshPositionsForAllContents
        /// turns into its position.
        /// </summary>
        private List<IManageContentViewModel> AllContents { get; set; }
        private int _allContentsCount;
        public int AllContentsCount
        {
            get
            {
                return _allContentsCount;
            }
            // The private setter raises its own notification, so both the increment in AddContent
            // and the decrement in RemoveContent announce the new value immediately.
            private set
            {
                _allContentsCount = value;
                RaisePropertyChanged(() => AllContentsCount);
            }
        }

    }
}
