/*
 * File entry that adds a MIME type, a stream source and a stream storage to file-system info and
 * length.
 */
namespace ZALRELIN.Device
{
    public interface IFileInfo : IFileSystemInfo, IFileInfoLength
    {
        string MimeType { get; }

        IStreamSource Source { get; }
        IStreamStorage Storage { get; }
    }
}
