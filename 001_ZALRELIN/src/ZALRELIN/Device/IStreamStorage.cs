/*
 * Writable stream target that can be created with file options, checked for existence and deleted.
 */
using System.IO;

namespace ZALRELIN.Device
{
    public interface IStreamStorage : IFileInfoDelete, IFileInfoExists
    {
        Stream Create(FileOptions options);
        bool Exists { get; }
    }
}
