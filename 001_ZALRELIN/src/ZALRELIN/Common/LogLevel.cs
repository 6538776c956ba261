/*
 * Bit-flag log levels combined with OR; Default is Trace plus Error (0x11) and All is 0x1F.
 */
using System;
using System.Diagnostics;

namespace ZALRELIN.Common
{
    [Flags]
    public enum LogLevel
    {
        None  = 0x00,
        Trace = 0x01,
        Debug = 0x02,
        Info  = 0x04,
        Warn  = 0x08,
        Error = 0x10,
        Default = Trace | Error,
        All = Trace | Debug | Info | Warn | Error
    }
}
