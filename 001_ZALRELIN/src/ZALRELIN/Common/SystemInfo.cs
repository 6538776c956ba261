/*
 * Holds an OS bitness enum and a struct that mirrors the Win32 SYSTEM_INFO layout.
 */
using System;
using System.Security.Permissions;

using System.Diagnostics.CodeAnalysis;
using System.Management;

using Microsoft.Win32.SafeHandles;
using Microsoft.Win32;

namespace  ZALRELIN.Common

{
    public enum OSBits: int 
    {
        Unknown = 0,
        OS16Bits = 1,
        OS32Bits = 2,
        OS64Bits = 3
    }

    /// <summary>
    /// C# structs default to sequential layout, so field order and types must match the native
    /// structure; the IntPtr fields are 4 or 8 bytes depending on process bitness.
    /// </summary>
    public struct SYSTEM_INFO
    {
        public short wProcessorArchitecture;
        public short wReserved;
        public int dwPageSize;
        public IntPtr lpMinimumApplicationAddress;
        public IntPtr lpMaximumApplicationAddress;
        public IntPtr dwActiveProcessorMask;
        public int dwNumberOfProcessors;
        public int dwProcessorType;
        public int dwAllocationGranularity;
        public short wProcessorLevel;
        public short wProcessorRevision;
    }

}
