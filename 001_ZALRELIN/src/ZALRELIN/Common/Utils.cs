/*
 * Gathers static helpers for a Windows client. They shut down or restart the machine through Win32
 * calls, read the chassis type from WMI, open URLs, check file names and extensions, fold
 * full-width characters, track device IDs in memory, read a client ID from the registry and format
 * number ranges. The only state lives in two static fields, the device ID list and the cached
 * client ID; both last for the life of the process and are shared by every caller. ExitWindows
 * enables the shutdown privilege on the process token before it calls ExitWindowsEx, which is why
 * the advapi32 functions run in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using Microsoft.Win32;
using System.Management;

namespace ZALRELIN.Common
{
    public static class Utils
    {
        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern IntPtr GetCurrentProcess();

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);

        /// <summary>
        /// Mirrors a TOKEN_PRIVILEGES block that holds exactly one privilege: the count, the
        /// privilege LUID and its attributes. Pack = 1 keeps the 8-byte Luid directly after the
        /// 4-byte Count, giving the 16-byte layout the native call reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }

        private const int SE_PRIVILEGE_ENABLED = 0x00000002;

        private const int TOKEN_QUERY = 0x00000008;
        private const int TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        private const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);

        [DllImport("user32.dll")]
        private static extern bool ExitWindowsEx(ExitWindowsFlags uFlags, ShutdownReason dwReason);

        /// <summary>
        /// IDs recorded by SaveDeviceHistory. The list is static, so it lasts for the process and
        /// starts empty after every restart.
        /// </summary>
        private static List<string> newDeviceList = new List<string>();

        [Flags]
        public enum ExitWindowsFlags : uint
        {
            LogOff = 0x00000000,
            ShutDown = 0x00000001,
            Reboot = 0x00000002,
            Force = 0x00000004,
            PowerOff = 0x00000008,
            ForceIfHung = 0x00000010,
        }

        /// <summary>
        /// Values are combined with |: one Major value, one Minor value and optionally FlagPlanned
        /// or FlagUserDefined, for example MajorApplication | MinorMaintenance | FlagPlanned.
        /// </summary>
        [Flags]
        public enum ShutdownReason : uint
        {
            MajorApplication = 0x00040000,
            MajorHardware = 0x00010000,
            MajorLegacyApi = 0x00070000,
            MajorOperatingSystem = 0x00020000,
            MajorOther = 0x00000000,
            MajorPower = 0x00060000,
            MajorSoftware = 0x00030000,
            MajorSystem = 0x00050000,

            MinorBlueScreen = 0x0000000F,
            MinorCordUnplugged = 0x0000000b,
            MinorDisk = 0x00000007,
            MinorEnvironment = 0x0000000c,
            MinorHardwareDriver = 0x0000000d,
            MinorHotfix = 0x00000011,
            MinorHung = 0x00000005,
            MinorInstallation = 0x00000002,
            MinorMaintenance = 0x00000001,
            MinorMMC = 0x00000019,
            MinorNetworkConnectivity = 0x00000014,
            MinorNetworkCard = 0x00000009,
            MinorOther = 0x00000000,
            MinorOtherDriver = 0x0000000e,
            MinorPowerSupply = 0x0000000a,
            MinorProcessor = 0x00000008,
            MinorReconfig = 0x00000004,
            MinorSecurity = 0x00000013,
            MinorSecurityFix = 0x00000012,
            MinorSecurityFixUninstall = 0x00000018,
            MinorServicePack = 0x00000010,
            MinorServicePackUninstall = 0x00000016,
            MinorTermSrv = 0x00000020,
            MinorUnstable = 0x00000006,
            MinorUpgrade = 0x00000003,
            MinorWMI = 0x00000015,

            FlagUserDefined = 0x40000000,
            FlagPlanned = 0x80000000
        }

        /// <summary>
        /// Opens the current process token with adjust and query rights, looks up the LUID of
        /// SeShutdownPrivilege and enables it, then calls ExitWindowsEx. The privilege step has to
        /// come first because Windows refuses shutdown and restart requests from a process that
        /// lacks that privilege. The value returned is the result of ExitWindowsEx.
        /// </summary>
        public static bool ExitWindows(ExitWindowsFlags flags, ShutdownReason reason)
        {
            TokPriv1Luid tp;
            IntPtr hproc = GetCurrentProcess();
            IntPtr htok = IntPtr.Zero;
            OpenProcessToken(hproc, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, ref htok);
            tp.Count = 1;
            tp.Luid = 0;
            tp.Attr = Utils.SE_PRIVILEGE_ENABLED;
            LookupPrivilegeValue(null, Utils.SE_SHUTDOWN_NAME, ref tp.Luid);
            // Passing 0 and two null pointers asks for no copy of the previous privilege state.
            AdjustTokenPrivileges(htok, false, ref tp, 0, IntPtr.Zero, IntPtr.Zero);

            return ExitWindowsEx(flags, reason);
        }


        public enum ChassisTypes
        {
            Other = 1,
            Unknown = 2,
            Desktop = 3,
            LowProfileDesktop = 4,
            PizzaBox = 5,
            MiniTower = 6,
            Tower = 7,
            Portable = 8,
            Laptop = 9,
            Notebook = 10,
            Handheld = 11,
            DockingStation = 12,
            AllInOne = 13,
            SubNotebook = 14,
            SpaceSaving = 15,
            LunchBox = 16,
            MainSystemChassis = 17,
            ExpansionChassis = 18,
            SubChassis = 19,
            BusExpansionChassis = 20,
            PeripheralChassis = 21,
            StorageChassis = 22,
            RackMountChassis = 23,
            SealedCasePC = 24
        }

        /// <summary>
        /// Queries every Win32_SystemEnclosure instance through WMI and returns the first
        /// ChassisTypes entry between 1 and 24, the range this enum covers; values outside that
        /// range are skipped. Returns Unknown when no entry fits or when anything in the query
        /// throws.
        /// </summary>
        public static ChassisTypes GetCurrentChassisType()
        {
            try
            {
                using (ManagementClass sys = new ManagementClass("Win32_SystemEnclosure"))
                using (ManagementObjectCollection instances = sys.GetInstances())
                foreach (ManagementObject mo in instances)
                using (mo)
                {
                    // When the property is missing, the cast gives null and the foreach throws, so
                    // the method returns Unknown.
                    ushort[] temp = (ushort[])mo["ChassisTypes"];
                    foreach (int t in temp)
                    {
                        if (t > 0 && t < 25)
                        {
                            return (Utils.ChassisTypes)t;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return ChassisTypes.Unknown;
        }


        /// <summary>
        /// Shorthand that uses MajorOther as the reason; its value is zero, so only the flags carry
        /// meaning.
        /// </summary>
        public static bool ExitWindows(ExitWindowsFlags flags)
        {
            return ExitWindows(flags, ShutdownReason.MajorOther);
        }

        /// <summary>
        /// open a web page with the default handler, otherwise, IE
        /// </summary>
        /// <param name="url"></param>
        public static bool OpenUrl(string url, bool openInNewWindow)
        {
            // Hands the URL to the shell, which opens it with the handler registered for its
            // scheme. openInNewWindow matters only when that call throws and the code falls back
            // to Internet Explorer.
            bool result = false;
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(url);
                info.UseShellExecute = true;
                Process.Start(info);
                result = true;
            }
            catch (Exception)
            {
                result = OpenUrlWithIE(url, openInNewWindow);
            }
            return result;
        }

        /// <summary>
        /// Starts iexplore.exe with the URL, prefixed by -new when a new window is asked for.
        /// Returns true as soon as the process starts, not when the page loads, and false on any
        /// exception.
        /// </summary>
        public static bool OpenUrlWithIE(string url, bool openInNewWindow)
        {
            try
            {
                string arguments;
                if (openInNewWindow)
                    arguments = "-new " + url;
                else
                    arguments = url;
                ProcessStartInfo info = new ProcessStartInfo("iexplore.exe", arguments);
                Process ie = Process.Start(info);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region file manager
        /// <summary>
        /// Compares the extension, without its dot, against the list ignoring case, so the list
        /// entries must also lack the dot: "Photo.JPG" matches {"jpg"} but not {".jpg"}. A name
        /// without an extension matches only an empty entry.
        /// </summary>
        public static bool IsSupportFile(string[] supportExtensions, string fileName)
        {
            string extension = Path.GetExtension(fileName);
            extension = extension.TrimStart('.').ToLower();
            return Array.Exists(supportExtensions, item => string.Equals(item, extension, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// 检查名字是否包含非系统字符
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns></returns>
        public static bool CheckFileNameHasRisk(string fileName)
        {
            // Round-trips the name through the system default encoding. Characters it cannot
            // represent come back replaced, typically by '?', so a '?' in the result signals such
            // a character. A name that already contains '?' also returns true.
            string str = Encoding.Default.GetString(Encoding.Convert(Encoding.Unicode, Encoding.Default, Encoding.Unicode.GetBytes(fileName)));
            return str.IndexOf('?') >= 0;
        }
        #endregion

        /// <summary>
        /// Maps full-width forms to their narrow equivalents. 12288 (U+3000) becomes a space, 215
        /// (×) becomes '*', and each code from 65281 to 65374 drops by 65248, so full-width 'Ａ'
        /// (65313) becomes 'A' (65). All other characters are kept as they are.
        /// </summary>
        public static string SBCToDBC(string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 12288)
                    c[i] = (char)32;
                else if (c[i] == 215)
                    c[i] = (char)42;
                else if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }

        /// <summary>
        /// Adds the ID once; a repeated ID leaves the list unchanged.
        /// </summary>
        public static void SaveDeviceHistory(string deviceId)
        {
            if (!newDeviceList.Contains(deviceId))
            {
                newDeviceList.Add(deviceId);
            }
        }

        /// <summary>
        /// True while the ID is recorded, that is, after SaveDeviceHistory and before
        /// RemoveFirstConnectRecord. The comparison is ordinal and case-sensitive.
        /// </summary>
        public static bool IsDeviceFirstConnect(string deviceID)
        {
            return newDeviceList.Contains(deviceID);
        }

        /// <summary>
        /// Removes the ID if it is recorded; a null ID is ignored.
        /// </summary>
        public static void RemoveFirstConnectRecord(String deviceID)
        {
            if (deviceID != null)
            {
                bool result = newDeviceList.Remove(deviceID);
            }
        }

        /// <summary>
        /// Cache for GetClientID; it stays empty until a non-empty registry value has been read.
        /// </summary>
        private static String clientID = string.Empty;
        /// <summary>
        /// Reads ClientSign from the HKLM key, lowercases it through ProcessCBSData and caches it,
        /// so later calls skip the registry. When the key or the value is missing or empty, the
        /// placeholder text is returned without being cached, and the next call reads the registry
        /// again.
        /// </summary>
        public static String GetClientID()
        {
            if (clientID != String.Empty) return clientID;
            String result = String.Empty;
            using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(@"Software\Syromex\Syromex Helper Compact"))
            {
                if (subKey != null)
                {
                    Object o = subKey.GetValue("ClientSign");
                    if (o != null)
                    {
                        clientID = result = ProcessCBSData(o.ToString());
                    }
                }
                if (String.IsNullOrEmpty(clientID))
                {
                    result = "Client_ID_not_found";
                }
            }
            return result;
        }


        /// <summary>
        /// Returns the bucket of width region that contains count. For count 25 and region 10,
        /// part1 is 2, so the result is "20-29". Counts below region start at 1: count 5 with
        /// region 10 gives "1-9", while count 3 with region 5 gives "1-5", because a region below
        /// 10 keeps its full width. Count 0 gives "0", and region 0 throws DivideByZeroException.
        /// </summary>
        public static string FormatNumbersRegion(long count, long region)
        {
            string str = string.Empty;
            long part1 = count / region;
            if (part1 == 0)
            {
                if (count == 0)
                {
                    str = "0";
                }
                else
                {
                    if (region < 10)
                        str = "1-" + region.ToString();
                    else
                        str = "1-" + (region - 1).ToString();
                }
            }
            else
            {
                long begin = part1 * region;
                str = begin.ToString() + "-" + ((part1 + 1) * region - 1).ToString();
            }
            return str;
        }

        /// <summary>
        /// Lowercases with the current culture; GetClientID uses it to normalise the registry
        /// value.
        /// </summary>
        public static String ProcessCBSData(String data)
        {
            return data.ToLower();
        }

        /// <summary>
        /// True only when both arrays are non-null, have the same length and match element by
        /// element with ordinal comparison. Two null arrays give false, and two empty arrays give
        /// true.
        /// </summary>
        public static bool StringArrayEquals(string[] a, string[] b)
        {
            bool result = a != null && b != null && a.Length == b.Length;    
            if (result)
            {
                for (int i = 0; i < a.Length; i++)
                {
                    string strA = a[i];
                    string strB = b[i];
                    result &= string.Equals(strA, strB);
                }
            }
            return result;
        }
    }
}
