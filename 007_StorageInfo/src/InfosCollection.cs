/*
 * Holds infos in a list guarded by one lock. Subclasses add and remove them through the protected
 * methods. Each change is raised after the lock is released, with the index the info had. Readers
 * enumerate a copy, so later changes do not disturb them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace StorageInfo
{
    /// <summary>
    /// A thread-safe list of infos that raises its changes. Enumerating it reads a snapshot.
    /// </summary>
    internal abstract class InfosCollection<TInfo> : IReadOnlyCollection<TInfo>, INotifyCollectionChanged
    {
        private readonly object _lock = new object();
        private readonly List<TInfo> _infos = new List<TInfo>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get
            {
                lock (_lock)
                {
                    return _infos.Count;
                }
            }
        }

        public IEnumerator<TInfo> GetEnumerator()
        {
            lock (_lock)
            {
                // The copy is taken under the lock, so enumerating it afterwards cannot throw when
                // another thread changes the list.
                return _infos.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// An info equal to one already held is not added again.
        /// </summary>
        protected void Add(TInfo info)
        {
            int index;
            lock (_lock)
            {
                // Contains uses the info's Equals, so a second VolumeInfo for the same device
                // interface is skipped and no event is raised.
                if (_infos.Contains(info))
                {
                    return;
                }

                index = _infos.Count;
                _infos.Add(info);
            }

            // Raised outside the lock, so a handler can read the collection. The index is where
            // the info was appended: 2 when two were held.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, info, index));
        }

        protected void Remove(Func<TInfo, bool> predicate)
        {
            TInfo info;
            int index;
            lock (_lock)
            {
                // Only the first match is removed. Another info that passes the predicate stays.
                index = _infos.FindIndex(i => predicate(i));
                if (index < 0)
                {
                    return;
                }

                info = _infos[index];
                _infos.RemoveAt(index);
            }

            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, info, index));
        }

        protected static bool HasInstanceID(Devices.DeviceInterface deviceInterface, string instanceID) =>
            string.Equals(deviceInterface.InstanceID, instanceID, StringComparison.OrdinalIgnoreCase);
    }
}
