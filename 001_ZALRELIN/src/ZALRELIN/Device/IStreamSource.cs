/*
 * Readable stream with existence and length, opened with the given file options.
 */
using System.IO;

namespace ZALRELIN.Device
{
    public interface IStreamSource : IFileInfoExists, IFileInfoLength
    {
        Stream OpenRead(FileOptions options);
    }
}
