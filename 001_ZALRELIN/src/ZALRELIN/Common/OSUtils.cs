/*
 * Detects the Windows version, OS bitness and whether the process runs as 32-bit on 64-bit
 * Windows, once in the static constructor, and exposes the results as readonly fields.
 * InitOSVersion runs first because the XP, Vista and Win7 flags and the decision to call
 * IsPlatformX64 all depend on OSVersion. OSVersion comes from Environment.OSVersion, with a
 * GetVersionEx call for version 5.2. IsAdminUser is separate and is evaluated on each access.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Principal;

namespace ZALRELIN.Common
{
    public static class OSUtils
    {
        /// <summary>
        /// Managed mirror of the native structure filled by GetVersionEx; field order and sizes
        /// must match the native layout, and szCSDVersion is marshaled as a fixed 128-character
        /// inline buffer.
        /// </summary>
        public struct OSVERSIONINFOEX
        {
            public uint dwOSVersionInfoSize;
            public uint dwMajorVersion;
            public uint dwMinorVersion;
            public uint dwBuildNumber;
            public uint dwPlatformId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;

            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// Left at its default value when InitOSVersion matches no platform or version case.
        /// </summary>
        public static readonly FriendlyOSVersion OSVersion;
        public static readonly bool IsWindowsXPOrUp;
        public static readonly bool IsVistaOrUp;
        public static readonly bool IsWin7OrUp;
        public static readonly OSBits OSBits;
        public static readonly bool IsWoW64;

        public static readonly bool PlatformIsUnicode;

        /// <summary>
        /// Compared with wProcessorArchitecture in IsPlatformX64.
        /// </summary>
        private const short PROCESSOR_ARCHITECTURE_INTEL = 0;
        private const short PROCESSOR_ARCHITECTURE_IA64 = 6;
        private const short PROCESSOR_ARCHITECTURE_AMD64 = 9;
        private const int PROCESSOR_ARCHITECTURE_UNKNOWN = 0xFFFF;
        /// <summary>
        /// Product type GetVersionEx reports for workstation editions, as opposed to servers.
        /// </summary>
        private const byte VER_NT_WORKSTATION = 1;

        [DllImport("kernel32.dll")]
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        [DllImport("kernel32", SetLastError = true)]
        private static extern bool GetVersionEx(ref OSVERSIONINFOEX osvi);

        static OSUtils()
        {
            InitOSVersion(ref OSVersion);
            IsWindowsXPOrUp = OSVersion >= FriendlyOSVersion.XP;
            IsVistaOrUp = OSVersion >= FriendlyOSVersion.Vista;
            IsWin7OrUp = OSVersion >= FriendlyOSVersion.Win7;

            // SystemDefaultCharSize is 2 on Unicode platforms and 1 on ANSI ones.
            PlatformIsUnicode = System.Runtime.InteropServices.Marshal.SystemDefaultCharSize > 1;

            // IsPlatformX64 is called only for XP or later; older systems are taken as 32-bit.
            if (IsWindowsXPOrUp)
            {
                if (IsPlatformX64())
                {
                    OSBits = OSBits.OS64Bits;
                }
                else
                {
                    OSBits = OSBits.OS32Bits;
                }
            }
            else
            {
                OSBits = OSBits.OS32Bits;
            }

            // A 64-bit OS with a 4-byte IntPtr means a 32-bit process under WOW64: a 32-bit build
            // on x64 Windows gives true, while a 64-bit process has an 8-byte IntPtr and gives
            // false.
            IsWoW64 = (OSBits == OSBits.OS64Bits) &&
                      (System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr)) <= 4);
        }

        /// <summary>
        /// GetNativeSystemInfo reports the real machine architecture even to a 32-bit process under
        /// WOW64; IA64 and AMD64 count as 64-bit, anything else as 32-bit.
        /// </summary>
        public static bool IsPlatformX64()
        {
            bool x64 = false;
            SYSTEM_INFO sysInfo = new SYSTEM_INFO();

            GetNativeSystemInfo(ref sysInfo);

            short processorArchitecture = sysInfo.wProcessorArchitecture;
            if (processorArchitecture == PROCESSOR_ARCHITECTURE_IA64
                || processorArchitecture == PROCESSOR_ARCHITECTURE_AMD64)
            {
                x64 = true;
            }
            else
            {
                x64 = false;
            }

            return x64;
        }

        public static bool IsAdminUser
        {
            get
            {
                // Builds a principal for the current Windows identity on each access and checks
                // the built-in Administrators role; nothing is cached.
                WindowsIdentity win_id = WindowsIdentity.GetCurrent();
                WindowsPrincipal win_principal = new WindowsPrincipal(win_id);

                return win_principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// 9x minors 0, 10 and 90 give Win95, Win98 and WinME; NT majors 3 and 4 give NT351 and
        /// NT40; 5.0 and 5.1 give Win2K and XP; 6.0 and 6.1 give Vista and Win7; any other 6.x and
        /// any other NT major give Win8. Unmatched 9x minors and other platforms return without
        /// assigning.
        /// </summary>
        private static void InitOSVersion(ref FriendlyOSVersion osVersion)
        {
            System.OperatingSystem os = System.Environment.OSVersion;
            switch (os.Platform)
            {
                case System.PlatformID.Win32Windows:
                {
                    int minor = os.Version.Minor;
                    switch (minor)
                    {
                        case 0:
                            osVersion = FriendlyOSVersion.Win95;
                            return;

                        case 10:
                            osVersion = FriendlyOSVersion.Win98;
                            return;

                        case 90:
                            osVersion = FriendlyOSVersion.WinME;
                            return;
                    }
                    break;
                }

                case System.PlatformID.Win32NT:
                {
                    int major = os.Version.Major;
                    switch (major)
                    {
                        case 3:
                            osVersion = FriendlyOSVersion.NT351;
                            return;

                        case 4:
                            osVersion = FriendlyOSVersion.NT40;
                            return;

                        case 5:
                            int minor = os.Version.Minor;
                            switch (minor)
                            {
                                case 0:
                                    osVersion = FriendlyOSVersion.Win2K;
                                    return;
                                case 1:
                                    osVersion = FriendlyOSVersion.XP;
                                    return;
                                default:                                    
                                    // Version 5.2 is shared by workstation and server products, so
                                    // the product type decides; the size field must be set first.
                                    // If GetVersionEx fails, wProductType keeps its zero value and
                                    // Win2003 is chosen.
                                    OSVERSIONINFOEX osvi = new OSVERSIONINFOEX();
                                    osvi.dwOSVersionInfoSize = (uint)Marshal.SizeOf(osvi);
                                    GetVersionEx(ref osvi);
                                    if (osvi.wProductType == VER_NT_WORKSTATION)
                                    {
                                        osVersion = FriendlyOSVersion.XP;
                                    } 
                                    else
                                    {
                                        osVersion = FriendlyOSVersion.Win2003;
                                    }
                                    return;
                            }
                            
                        case 6:
                            // minor was declared in the case 5 section; switch sections share one
                            // scope, so it is reassigned here rather than redeclared.
                            minor = os.Version.Minor;
                            switch (minor)
                            {
                                case 0:
                                    osVersion = FriendlyOSVersion.Vista;
                                    return;
                                case 1:
                                    osVersion = FriendlyOSVersion.Win7;
                                    return;
                                default:
                                    // 6.2
                                    osVersion = FriendlyOSVersion.Win8;
                                    return;
                            }

                        default:
                            osVersion = FriendlyOSVersion.Win8;
                            return;
                    }
                }
            }
        }
    }


}
