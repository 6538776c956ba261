/*
 * Sets one timestamp of an already open file through its FileStream, leaving the other two as they
 * are. Each public method turns the UTC DateTime into a Windows file time and passes a pointer to
 * it in its own slot, with null in the other two. SetTimes then calls SetFileTime on the stream's
 * handle and throws a Win32Exception on failure.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace System.IO
{
    public static partial class FileStreamHelper
    {
        public static unsafe void SetCreationTimeUtc(this FileStream This, DateTime creationTimeUtc)
        {
            // ToFileTimeUtc counts 100-nanosecond intervals since 1601 UTC. The struct is a local,
            // so its address stays valid for the whole SetTimes call.
            FILE_TIME time = new FILE_TIME(creationTimeUtc.ToFileTimeUtc());
            SetTimes(This, &time, null, null);
        }

        public static unsafe void SetLastAccessTimeUtc(this FileStream This, DateTime lastAccessTimeUtc)
        {
            FILE_TIME time = new FILE_TIME(lastAccessTimeUtc.ToFileTimeUtc());
            SetTimes(This, null, &time, null);
        }

        public static unsafe void SetLastWriteTimeUtc(this FileStream This, DateTime lastWriteTimeUtc)
        {
            FILE_TIME time = new FILE_TIME(lastWriteTimeUtc.ToFileTimeUtc());
            SetTimes(This, null, null, &time);
        }

        /// <summary>
        /// A null time leaves that time of the file as it is.
        /// </summary>
        private static unsafe void SetTimes(FileStream stream, FILE_TIME* creationTime, FILE_TIME* lastAccessTime, FILE_TIME* lastWriteTime)
        {
            if (!SetFileTime(stream.SafeFileHandle, creationTime, lastAccessTime, lastWriteTime))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }
    }
}
