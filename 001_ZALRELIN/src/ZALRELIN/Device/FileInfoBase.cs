/*
 * Adapts a System.IO.FileInfo to IFileInfo, forwarding names, times, attributes, length and
 * deletion to it, looking up a MIME type from the extension, and handing out FileSource and
 * FileStorage wrappers over the same FileInfo.
 */
using System;
using ZALRELIN.Common;
using Microsoft.Win32.SafeHandles;
using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Summary description for FileInfoBase.
    /// </summary>
    public class FileInfoBase : IFileInfo
    {
        /// <summary>
        /// Exists, Length, Attributes and the times are cached by FileInfo after first use; Refresh
        /// rereads them.
        /// </summary>
        protected System.IO.FileInfo fileInfo;

        #region Constructors

        public FileInfoBase(FileInfo fileInfo)
        {
            this.fileInfo = fileInfo;
        }

        public FileInfoBase(string path)
        {
            this.fileInfo = new FileInfo(path);
        }

        #endregion

        #region IFileSystemInfo Members

        public string Name
        {
            get { return fileInfo.Name; }
        }

        public string FullName
        {
            get { return fileInfo.FullName; }
        }

        public string Extension
        {
            // Includes the leading dot, e.g. .jpg for photo.jpg, and is empty when the name has no
            // extension; MimeType passes this value to MimeTypes.MimeTypeByExtension.
            get { return fileInfo.Extension; }
        }

        public DateTime CreationTime
        {
            get
            {
                return this.fileInfo.CreationTime;
            }
            set
            {
                this.fileInfo.CreationTime = value;
            }
        }

        public DateTime LastWriteTime
        {
            get
            {
                return this.fileInfo.LastWriteTime;
            }
            set
            {
                this.fileInfo.LastWriteTime = value;
            }
        }

        public DateTime LastAccessTime
        {
            get
            {
                return this.fileInfo.LastAccessTime;
            }
            set
            {
                this.fileInfo.LastAccessTime = value;
            }
        }

        public FileAttributes Attributes
        {
            get { return this.fileInfo.Attributes; }
            set { this.fileInfo.Attributes = value; }
        }

        public bool Exists
        {
            get
            {
                return this.fileInfo.Exists;
            }
        }

        public bool IsVirtual
        {
            get { return false; }
        }

        public void Refresh()
        {
            this.fileInfo.Refresh();
        }


        #endregion

        #region IFileInfoLength Members

        public long Length
        {
            get { return this.fileInfo.Length; }
        }

        public string MimeType
        {
            get
            {
                return MimeTypes.MimeTypeByExtension(this.fileInfo.Extension);
            }
        }

        #endregion

        #region IFileInfoDelete Members

        /// <summary>
        /// Deletes only when the cached Exists says the file is there, so a missing file is not an
        /// error; call Refresh first if the file may have been created or removed since the last
        /// check.
        /// </summary>
        public virtual void Delete()
        {
            if (this.fileInfo.Exists)
            {
                this.fileInfo.Delete();
            }
        }

        #endregion

        #region IFileStream Members

        /// <summary>
        /// Each read of Source or Storage builds a new wrapper over the same FileInfo.
        /// </summary>
        public IStreamSource Source
        {
            get
            {
                return new FileSource(this.fileInfo);
            }
        }

        public IStreamStorage Storage
        {
            get
            {
                return new FileStorage(this.fileInfo);
            }
        }

        /// <summary>
        /// FileName and Path repeat Name and FullName for the IFileStream members.
        /// </summary>
        public string FileName
        {
            get { return this.fileInfo.Name; }
        }

        public string Path
        {
            get { return this.fileInfo.FullName; }
        }

        /// <summary>
        /// Opens a read-only stream through FileInfo.OpenRead; the caller owns and must dispose the
        /// returned stream.
        /// </summary>
        public Stream OpenRead(System.IO.FileOptions options)
        {
            return this.fileInfo.OpenRead();
        }

        #endregion
    }

}
