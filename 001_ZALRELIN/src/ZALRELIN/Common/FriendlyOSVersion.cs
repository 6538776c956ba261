/*
 * Windows releases numbered Win95 = 1 through Win8 = 11, with Unknown = 0 as the enum's default
 * value.
 */
using System.Windows.Forms;
using System.Management;
using Microsoft.Win32;

namespace ZALRELIN.Common
{
    public enum FriendlyOSVersion : int
    {
        Unknown = 0,
        Win95   = 1,
        Win98   = 2,
        WinME   = 3,
        NT351   = 4,
        NT40    = 5,
        Win2K   = 6,
        XP      = 7,
        Win2003 = 8,
        Vista   = 9,
        Win7    = 10,
        Win8    = 11
    }
}
