/*
 * Total and available drive space as 64-bit values.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IDriveInfo
    {
        Int64 TotalSize { get; }
        Int64 AvailableFreeSpace { get; }
    }
}
