using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    public static class StreamHelper
    {
        /// <summary>
        /// Copies the rest of the source into a new file at destPath, replacing any file there.
        /// The folder of destPath must exist.
        /// </summary>
        public static void CopyTo(Stream source, string destPath, int bufferSize)
        {
            using (FileStream destination = File.Create(destPath))
            {
                source.CopyTo(destination, bufferSize);
            }
        }

        /// <summary>
        /// A task that copies the rest of the source into a new file at destPath, creating its
        /// folder; it runs once started.
        /// </summary>
        public static AsyncTask CopyToAsync(Stream source, string destPath, int bufferSize, SyncCompletedHandler completed, object userState)
        {
            return new AsyncCopyStreamToFile(source, destPath, bufferSize, completed, userState);
        }
    }
}
