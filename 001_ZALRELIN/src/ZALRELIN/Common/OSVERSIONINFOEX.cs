/*
 * Holds operating-system version data in the Win32 OSVERSIONINFOEX field order; default sequential
 * struct layout and the inline 128-character string let it be marshalled to native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.Common
{
    public struct OSVERSIONINFOEX
    {
        public UInt32 dwOSVersionInfoSize;
        public UInt32 dwMajorVersion;
        public UInt32 dwMinorVersion;
        public UInt32 dwBuildNumber;
        public UInt32 dwPlatformId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szCSDVersion;
        public UInt16 wServicePackMajor;
        public UInt16 wServicePackMinor;
        public UInt16 wSuiteMask;
        public byte wProductType;
        public byte wReserved;
    }
}
