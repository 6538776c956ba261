using System;
using System.Text;
using ZALRELIN.Configuration;

namespace ZALRELIN.Common
{
    /// <summary>
    /// The user's shell folders, asked of the system by their CSIDL.
    /// </summary>
    public static class ShellFolder
    {
        public enum SpecialFolder
        {
            MyDocuments = 0x0005
        }

        public static string GetFolderPath(SpecialFolder folder)
        {
            StringBuilder path = new StringBuilder(NativeMethods.MAX_PATH);
            ZalrelinConfig.WorkingDirectorySection.SHGetFolderPath(IntPtr.Zero, (int)folder, IntPtr.Zero, 0, path);
            return path.ToString();
        }
    }
}
