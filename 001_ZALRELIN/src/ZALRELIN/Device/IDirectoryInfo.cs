/*
 * Directory contract adding child lookup, listing and recursive or non-recursive deletion to the
 * shared file-system, create and delete interfaces.
 */
namespace ZALRELIN.Device
{
    public interface IDirectoryInfo : IFileSystemInfo, IDirectoryInfoCreate, IFileInfoExists, IFileInfoName, IFileInfoDelete
    {
        IDirectoryInfo GetDir(string childDir);
        IFileInfo      GetFile(string fileName);
        void Delete(bool recursive);

        IDirectoryInfo[] GetDirs();
        IFileInfo[] GetFiles();
    }
}
