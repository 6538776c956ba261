/*
 * Read-side directory navigation that returns child directory sources and file stream sources by
 * name.
 */
namespace ZALRELIN.Device
{
    public interface IDirectorySource
    {
        IDirectorySource GetDirSource(string childDir);
        IFileStreamSource GetFileSource(string fileName);
    }
}
