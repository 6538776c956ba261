using System.IO;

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
    }
}
