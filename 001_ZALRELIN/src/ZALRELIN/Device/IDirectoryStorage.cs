/*
 * Write-side directory that can be created and yields child file and directory storages.
 */
namespace ZALRELIN.Device
{
    public interface IDirectoryStorage : IFileInfoExists, IDirectoryInfoCreate
    {
        IStreamStorage GetFileStorage(string fileName);
        IDirectoryStorage GetDirStorage(string dirName);
    }
}
