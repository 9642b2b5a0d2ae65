using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Sharelink.Data.Abstractions.Collections
{
    /// <summary>
    /// An ObservableCollection that adds or replaces many items with a single change notification.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Adds the items, then raises one Reset (or, for Add, one Add with all new items).
        /// </summary>
        public void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add)
        {
            CheckReentrancy();
            var startIndex = Count;
            var added = collection.ToList();
            foreach (var item in added)
                Items.Add(item);
            if (added.Count == 0)
                return;
            RaiseChanged(notificationMode == NotifyCollectionChangedAction.Add
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, added, startIndex)
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Clears the collection and adds the items, raising one Reset.
        /// </summary>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            CheckReentrancy();
            var items = collection.ToList();
            Items.Clear();
            foreach (var item in items)
                Items.Add(item);
            RaiseChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void RaiseChanged(NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(e);
        }
    }
}
