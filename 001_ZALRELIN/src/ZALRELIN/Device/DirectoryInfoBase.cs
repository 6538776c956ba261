/*
 * Adapts a System.IO.DirectoryInfo to IDirectoryInfo, passing names, times, attributes, existence
 * and deletion straight through and wrapping child directories and files in DirectoryInfoBase and
 * FileInfoBase. GetDir and GetFile only combine paths, so the objects they return may name entries
 * that do not exist yet.
 */
using System;
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Summary description for DirectoryInfoBase.
    /// </summary>
    public class DirectoryInfoBase : IDirectoryInfo
    {

        /// <summary>
        /// Exists, Attributes and the times come from state DirectoryInfo caches; call Refresh to
        /// reread them after the directory changes on disk.
        /// </summary>
        protected DirectoryInfo info;

        #region Constructors

        public DirectoryInfoBase(DirectoryInfo dirInfo)
        {
            this.info = dirInfo;
        }

        public DirectoryInfoBase(string path)
        {
            this.info = new DirectoryInfo(path);
        }

        #endregion

        #region IFileSystemInfo Members

        public string Name
        {
            get { return this.info.Name; }
        }

        public string FullName
        {
            get { return this.info.FullName; }
        }

        public string Extension
        {
            get { return this.info.Extension; }
        }

        public DateTime CreationTime
        {
            get { return info.CreationTime; }
            set { info.CreationTime = value; }
        }

        public DateTime LastWriteTime
        {
            get { return info.LastWriteTime; }
            set { info.LastWriteTime = value; }
        }

        public DateTime LastAccessTime
        {
            get { return info.LastAccessTime; }
            set { info.LastAccessTime = value; }
        }

        public FileAttributes Attributes
        {
            get { return info.Attributes; }
            set { info.Attributes = value; }
        }



        public bool Exists
        {
            get { return info.Exists; }
        }

        public bool IsVirtual
        {
            get { return false; }
        }

        public void Refresh()
        {
            this.info.Refresh();
        }


        #endregion

        #region IFileInfoDelete Members

        /// <summary>
        /// Non-recursive, so a directory that still holds files or subdirectories makes
        /// DirectoryInfo.Delete throw an IOException.
        /// </summary>
        public void Delete()
        {
            this.info.Delete(false);
        }

        #endregion

        #region IDirectoryInfoDelete Members

        public void Delete(bool recursive)
        {
            this.info.Delete(recursive);
        }

        #endregion

        #region IDirectoryInfoCreate Members

        public void Create()
        {
            this.info.Create();
        }

        #endregion



        #region IDirectoryInfoParent Members

        public IDirectoryInfo GetDir(string childDir)
        {
            // Path.Combine appends childDir to FullName, so a FullName of X with logs gives
            // X\logs, while a rooted childDir replaces the base entirely; nothing is created on
            // disk.
            return new DirectoryInfoBase(Path.Combine(this.FullName, childDir));
        }

        #endregion

        #region IFileInfoParent Members

        public IFileInfo GetFile(string fileName)
        {
            // Same path rule as GetDir; the file need not exist.
            return new FileInfoBase(Path.Combine(this.FullName, fileName));
        }

        #endregion

        #region IDirectoryInfoChildren Members

        /// <summary>
        /// Lists only immediate subdirectories, each wrapped in a new DirectoryInfoBase in the
        /// order GetDirectories returns; an empty directory gives an empty array, and a missing one
        /// makes GetDirectories throw.
        /// </summary>
        public IDirectoryInfo[] GetDirs()
        {
           
            DirectoryInfo[] subDirInfos = this.info.GetDirectories();
            IDirectoryInfo[] subDirInfo = new IDirectoryInfo[subDirInfos.Length];
            for (int i = 0; i < subDirInfos.Length; i++)
            {
                subDirInfo[i] = new DirectoryInfoBase(subDirInfos[i]);
            }
            
            return subDirInfo;
        }

        #endregion

        #region IFileInfoChildren Members

        /// <summary>
        /// As GetDirs, but for the files directly inside this directory, each wrapped in
        /// FileInfoBase.
        /// </summary>
        public IFileInfo[] GetFiles()
        {
            FileInfo[] subFileInfos = this.info.GetFiles();
            IFileInfo[] subFileInfo = new IFileInfo[subFileInfos.Length];
            for (int i = 0; i < subFileInfos.Length; i++)
            {
                subFileInfo[i] = new FileInfoBase(subFileInfos[i]);
            }
            return subFileInfo;
        }

        #endregion
    }
}
