/*
 * Create capability shared by IDirectoryInfo and IDirectoryStorage.
 */
namespace  ZALRELIN.Device
{
    public interface IDirectoryInfoCreate
    {
        void Create();
    }
}
