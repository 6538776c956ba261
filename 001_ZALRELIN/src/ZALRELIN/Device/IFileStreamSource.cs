/*
 * Readable file source adding file name, path and extension to stream and file info.
 */
using System.IO;

namespace ZALRELIN.Device
{
    public interface IFileStreamSource : IStreamSource, IFileInfo
    {
        string FileName { get; }
        string Path { get; }
        string Extension { get; }
    }
}
