/*
 * Serializable pipe direction, option flags and transmission mode; InOut is In | Out, which is 3.
 */
using System;

namespace ZALRELIN.Common
{
    [Serializable]
    public enum PipeDirection
    {
        In = 1,
        Out = 2,
        InOut = In | Out
    }

    [Serializable]
    [Flags]
    public enum PipeOptions
    {
        None = 0,
        /// <summary>
        /// unchecked is needed because 0x80000000 exceeds int.MaxValue; the value wraps to
        /// int.MinValue.
        /// </summary>
        WriteThrough = unchecked((int)0x80000000),
        Asynchronous = 0x40000000
    }

    [Serializable]
    public enum PipeTransmissionMode
    {
        Byte = 0,
        Message = 1
    }
}
