/*
 * Holds one user's content items in an observable collection for binding, and funnels every add
 * and remove through the UI thread before re-announcing the collection, its count and whether a
 * stop-all control should show. The count and that visibility flag are both computed from the
 * collection on each read, so they stay consistent with it as long as the change notifications are
 * raised. StopAllCommand fans out to the StopCommand of every item in the group. Obsolete with
 * error set to true makes any reference to this class a compile error.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Lanterex;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.ViewModels
{
    [System.Obsolete("Not used anymore Requirment Changed We added a new class", true)]
    public class ManageContentGroupViewModel : ViewModelBase, IManageContentGroupViewModel
    {
        private ICommand _stopAllCommand;

        /// <summary>
        /// Assigning through the private setter replaces whatever the lazy getter may have created
        /// and raises the three change notifications.
        /// </summary>
        public ManageContentGroupViewModel(string userName)
        {
            UserName = userName;
            GroupContents = new ObservableCollection<IManageContentViewModel>();
        }

        public void AddContent(IManageContentViewModel content)
        {
            // Mutation and notifications are both marshalled to the UI thread, so callers may add
            // from any thread while bound views see the change there.
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                GroupContents.Add(content);
                // AllContentsCount and IsStopAllVisible have no backing state updated here, so
                // they must be raised explicitly or bound views keep the old values.
                RaisePropertyChanged(()=>GroupContents);
                RaisePropertyChanged(()=>AllContentsCount);
                RaisePropertyChanged(()=>IsStopAllVisible);
            });
        }
        public void RemoveContent(IManageContentViewModel content)
        {
            CrossUtility.Current.ExecuteOnUIThread(() =>
            {
                GroupContents.Remove(content);
                RaisePropertyChanged(() => GroupContents);
                RaisePropertyChanged(() => AllContentsCount);
                RaisePropertyChanged(() => IsStopAllVisible);
            });
        }

        public ICommand StopAllCommand
        {
            get
            {
                // Created on first access and cached, so every read returns the same command
                // instance.
                return _stopAllCommand ?? (_stopAllCommand = new RelayCommand(() =>
                {
                    if (GroupContents.Count > 0)
                    {
                        foreach (IManageContentViewModel content in GroupContents)
                        {
                            content.StopCommand.Execute(null);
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
                // Recomputed from the count on every read, so a value set through the setter is
                // overwritten on the next get: one item gives false, two or more give true.
                _isStopAllVisible = GroupContents.Count > 1;
                return _isStopAllVisible;
            }
            set
            {
                _isStopAllVisible = value;
                RaisePropertyChanged(() => IsStopAllVisible);
            }
        }

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        private ObservableCollection<IManageContentViewModel> _groupContents;
        public ObservableCollection<IManageContentViewModel> GroupContents
        {
            get
            {
                // Lazy creation means GroupContents never returns null, even if read before the
                // constructor's assignment.
                if (_groupContents == null)
                {
                    _groupContents = new ObservableCollection<IManageContentViewModel>();
                }
                return _groupContents;
            }
            private set
            {
                _groupContents = value;
                RaisePropertyChanged(() => GroupContents);
                RaisePropertyChanged(() => AllContentsCount);
                RaisePropertyChanged(() => IsStopAllVisible);
            }
        }

        
        /// <summary>
        /// Derived directly from the collection with no backing field, so it always matches
        /// GroupContents.Count.
        /// </summary>
        public int AllContentsCount
        {
            get
            {
                return GroupContents.Count;
            }
        }
    }
}
