using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
/// <summary>
/// The System.IO namespace.
/// </summary>
namespace System.IO
{
    /// <summary>
    /// Contains static type FileStreamHelpers.
    /// </summary>
    public static partial class FileStreamHelper
    {
        /// <summary>
        /// Extends the <see cref="System.IO.FileStream"/> class.
        /// </summary>
        /// <param name="This">The FileStream to extend.</param>
        /// <param name="creationTime">The creation time.</param>
        public static void SetCreationTime(this FileStream This, DateTime creationTime)
        {
            // Local times are converted to UTC before reaching the Win32 call, which takes UTC
            // file times.
            SetCreationTimeUtc(This, creationTime.ToUniversalTime());
        }

        /// <summary>
        /// Extends the <see cref="System.IO.FileStream"/> class.
        /// </summary>
        /// <param name="This">The FileStream to extend.</param>
        /// <param name="lastAccessTime">The last access time.</param>
        public static void SetLastAccessTime(this FileStream This, DateTime lastAccessTime)
        {
            SetLastAccessTimeUtc(This, lastAccessTime.ToUniversalTime());
        }

        /// <summary>
        /// Extends the <see cref="System.IO.FileStream"/> class.
        /// </summary>
        /// <param name="This">The FileStream to extend.</param>
        /// <param name="lastWriteTime">The last write time.</param>
        public static void SetLastWriteTime(this FileStream This, DateTime lastWriteTime)
        {
            SetLastWriteTimeUtc(This, lastWriteTime.ToUniversalTime());
        }

        /// <summary>
        /// SetFileTime Function.  
        /// http://msdn.microsoft.com/en-us/library/aa365747(v=vs.85).aspx
        /// </summary>
        /// <param name="hFile">Handle to the safe file.</param>
        /// <param name="creationTime">The creation time.</param>
        /// <param name="lastAccessTime">The last access time.</param>
        /// <param name="lastWriteTime">The last write time.</param>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal extern static unsafe bool SetFileTime(SafeFileHandle hFile, FILE_TIME* creationTime,
            FILE_TIME* lastAccessTime, FILE_TIME* lastWriteTime);

        /// <summary>
        /// The FILE_TIME structure.
        /// http://msdn.microsoft.com/en-us/library/ms724284(v=vs.85).aspx
        /// </summary>
        internal struct FILE_TIME
        {
            /// <summary>
            /// The low part of the time.
            /// </summary>
            internal int ftTimeLow;
            /// <summary>
            /// The high part of the time.
            /// </summary>
            internal int ftTimeHigh;

            /// <summary>
            /// Initializes a new instance of the <see cref="FILE_TIME"/> struct.
            /// </summary>
            /// <param name="fileTime">The file time.</param>
            public FILE_TIME(long fileTime)
            {
                // Splits the 64-bit tick count into two 32-bit halves, e.g. 0x0000000200000005
                // gives low 5 and high 2.
                this.ftTimeLow = (int)fileTime;
                this.ftTimeHigh = (int)(fileTime >> 32);
            }

            /// <summary>
            /// Makes a new long value from high and low parts.
            /// </summary>
            /// <returns>The long value.</returns>
            public long ToTicks()
            {
                // The low half is widened through uint so a negative int low part does not
                // subtract from the high part; high 2, low -1 gives 0x2FFFFFFFF.
                return ((long)this.ftTimeHigh << 32) + (uint)this.ftTimeLow;
            }
        }
    }
}
