using System;
using System.Runtime.InteropServices;
using System.Text;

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
            SHGetFolderPath(IntPtr.Zero, (int)folder, IntPtr.Zero, 0, path);
            return path.ToString();
        }

        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder pszPath);
    }
}
