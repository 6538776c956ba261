/*
 * Delete capability composed into file, directory and stream-storage contracts.
 */
namespace ZALRELIN.Device
{
    public interface IFileInfoDelete
    {
        void Delete();
    }
}
