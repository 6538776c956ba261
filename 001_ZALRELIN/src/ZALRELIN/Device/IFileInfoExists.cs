/*
 * Existence check composed into file, directory, source and storage contracts.
 */
namespace ZALRELIN.Device
{
    public interface IFileInfoExists
    {
        bool Exists { get; }
    }
}
