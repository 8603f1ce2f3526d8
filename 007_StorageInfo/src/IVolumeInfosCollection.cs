/*
 * The volumes as a read-only collection that reports its changes.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace StorageInfo
{
    public interface IVolumeInfosCollection : IReadOnlyCollection<IVolumeInfo>, INotifyCollectionChanged
    {
    }
}
