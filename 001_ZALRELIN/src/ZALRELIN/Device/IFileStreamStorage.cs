/*
 * Writable file storage with name, path, extension, MIME type, and read-only creation and write
 * times.
 */
using System;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IFileStreamStorage : IStreamStorage
    {
        string FileName { get; }
        string Path { get; }
        string Extension { get; }

        string MimeType { get; }
        DateTime CreationTime { get; }
        DateTime LastWriteTime { get; }

        void Delete();
    }
}
