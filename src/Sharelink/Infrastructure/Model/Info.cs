/*
 * Generic base that keeps child items in a dictionary keyed by their session Id. Session model
 * classes inherit it to hold their connections, streams or ports. Add reads the Id by casting the
 * item to ISessionIdentity, so stored items must implement it. RemoveAll clears the dictionary and
 * then calls Dispose, which nulls the dictionary and stopwatch. After that, only GetItems still
 * works and returns an empty sequence; Add, Remove and Find dereference the null dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.Model
{
    public abstract class Info<T>
    {
        protected IDictionary<int, T> Items { get; private set; }
        /// <summary>
        /// The stopwatch is created here but never started in this class; GetElapsedTime reads
        /// whatever time it has recorded.
        /// </summary>
        protected Stopwatch Watch;

        protected Info()
        {
            Items = new Dictionary<int, T>();
            Watch = new Stopwatch();
        }

        public void Add(T obj)
        {
            // The 'as' cast gives null for an item that is not an ISessionIdentity, and the next
            // line then reads its Id.
            ISessionIdentity identity = obj as ISessionIdentity;

            // Ids of zero or below are rejected, and an existing Id keeps its first item instead
            // of being replaced; both cases only write the same debug log line.
            if (!Items.ContainsKey(identity.Id) && identity.Id > 0)
            {
                Items.Add(identity.Id, obj);
            }
            else
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, "ID already exist in the list.");
            }
        }
        public void Remove(int del)
        {
            if (Items.ContainsKey(del) && del > 0)
            {
                Items.Remove(del);
            }
            else
            {
                CrossUtility.Current.DebugLogger.Trace(LogLevel.Debug, "ID does not exist in the list.");
            }
        }
        public T Find(int id)
        {
            if (Items.ContainsKey(id))
            {
                return Items[id];
            }
            else
            {
                // A missing id returns default(T), which is null for the interface types used by
                // the subclasses.
                return default(T);
            }
        }
        public IEnumerable<T> GetItems()
        {
            if (Items != null)
            {
                // Returns a new list, so later Add or Remove calls do not change a sequence
                // already handed out.
                return Items.Values.ToList();
            }
            return Enumerable.Empty<T>();
        }

        public void RemoveAll()
        {
            if (Items != null) Items.Clear();
            Dispose();
        }

        public void Dispose()
        {
            Items = null;
            Watch = null;
        }
        protected string GetElapsedTime()
        {
            TimeSpan ts = Watch.Elapsed;
            // Formats hours, minutes, seconds and hundredths. For example, 1 h 2 min 3.456 s gives
            // "01:02:03.45", because 456 ms / 10 = 45. Whole days are not included in the hours.
            return String.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
        }
    }
}
