/*
 * Gives one local file the operations a device-media caller uses: plain streams, background copies
 * to or from it, and PNG thumbnails. Each asynchronous method builds an AsyncTask around the
 * file's full path, starts it, and returns it, so the caller follows progress through the task and
 * the completion handler it passed in. Thumbnail work runs on such a task: GetThumbnail hands
 * GetThumbnailWorker to it, and GetThumbnailWorker calls GetThumbnailImage.
 */
using System;
using System.IO;
using ZALRELIN.Common;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ZALRELIN.Device
{
    public sealed class FileMediaHelper
    {
        private FileInfo fileInfo;
        public FileMediaHelper(string fileName)
        {
            fileInfo = new FileInfo(fileName);
        }

        public Stream OpenRead()
        {
            return fileInfo.OpenRead();
        }
        public Stream Create()
        {
            return fileInfo.Create();
        }
        /// <summary>
        /// Create truncates or makes the file and Read opens it read-only. Write opens only an
        /// existing file, so a missing file throws instead of being created. Any other mode returns
        /// null.
        /// </summary>
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            switch (mode)
            {
                case FileStreamAccess.Create:
                    return fileInfo.Create();
                case FileStreamAccess.Read:
                    return fileInfo.OpenRead();
                case FileStreamAccess.Write:
                    return fileInfo.Open(FileMode.Open, FileAccess.ReadWrite);
            }
            return null;
        }

        /// <summary>
        /// The task is returned whether or not Start reports success.
        /// </summary>
        public IAsyncTask Read(Stream destStream, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncCopyFileToStream(fileInfo.FullName, destStream, DefaultCopyBufferSize, completed, userState);
            bool ok = task.Start();
            return task;
        }
        public IAsyncTask Read(string destPath, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncCopyFileToFile(fileInfo.FullName, destPath, DefaultCopyBufferSize, completed, userState);
            bool ok = task.Start();
            return task;
        }

        public IAsyncTask Write(Stream stream, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = ZALRELIN.Common.StreamHelper.CopyToAsync(stream, fileInfo.FullName, DefaultCopyBufferSize, completed, userState);
            bool ok = task.Start();
            return task;
        }
        /// <summary>
        /// The delegate captures destStream and resolution and returns the worker's success flag as
        /// the task's outcome.
        /// </summary>
        public IAsyncTask GetThumbnail(Stream destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
            AsyncTaskWorkCallback work=delegate (AsyncTask t, object us)
            {
                return GetThumbnailWorker(t, destStream, resolution);
            };
            AsyncTask task = new AsyncTask(work, null,completed, userState);
            bool ok = task.Start();
            return task;
        }

        /// <summary>
        /// Writes PNG bytes at destStream's current position and disposes the thumbnail afterwards.
        /// Returns false when GetThumbnailImage gave null.
        /// </summary>
        bool GetThumbnailWorker(AsyncTask task,  Stream destStream, Size resolution)
        {
            using (Image thumb = GetThumbnailImage(resolution))
            {
                if (thumb != null)
                {

                    thumb.Save(destStream, ImageFormat.Png);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null if the file does not exist or if reading, decoding or resizing throws; the
        /// error is logged instead of passed on.
        /// </summary>
        public Image GetThumbnailImage(Size resolution)
        {
            try
            {

                if (fileInfo.Exists)
                {
                    using (Stream stream = fileInfo.OpenRead())
                    {
                        using (Image image = Image.FromStream(stream, false, false))
                        {
                            return ImageUtils.StretchImage(image, resolution, StretchSizeMode.Zoom);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Loger.Write("GetThumbnailImage Error:", err);
            }
            return null;
        }

        /// <summary>
        /// Buffer size passed to every copy task this class starts.
        /// </summary>
        private const int DefaultCopyBufferSize = 81920;
    }
}
