namespace StorageInfo
{
    /// <summary>
    /// The disks and volumes present, kept current as they come and go.
    /// </summary>
    public interface IStorageInfoService
    {
        IVolumeInfosCollection VolumeInfos { get; }

        IDiskInfosCollection DiskInfos { get; }
    }
}
