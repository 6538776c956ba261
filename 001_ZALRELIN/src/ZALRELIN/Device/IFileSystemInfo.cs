/*
 * Base contract for files and directories: full name, extension, settable timestamps and
 * attributes, an IsVirtual flag, and Refresh, on top of exists, name and delete.
 */
using System;
using System.IO;

namespace ZALRELIN.Device
{
    public interface IFileSystemInfo : IFileInfoExists, IFileInfoName, IFileInfoDelete
    {
        string FullName    { get; }
        string Extension   { get; }

        DateTime CreationTime   { get;  set; }
        DateTime LastWriteTime  { get;  set; }
        DateTime LastAccessTime { get;  set; }

        FileAttributes Attributes { get; set; }

        bool IsVirtual { get; }

        void Refresh();
    }
}
