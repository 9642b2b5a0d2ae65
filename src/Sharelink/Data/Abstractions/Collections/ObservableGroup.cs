namespace Sharelink.Data.Abstractions.Collections
{
    /// <summary>
    /// A collection with a key, for grouped lists.
    /// </summary>
    public class ObservableGroup<TKey, T> : ObservableRangeCollection<T>
    {
        public ObservableGroup(TKey key)
        {
            Key = key;
        }

        public TKey Key { get; }
    }
}
