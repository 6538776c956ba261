/*
 * Adapts System.IO.DriveInfo to IDriveInfo, exposing its sizes in bytes; the string constructor
 * builds the DriveInfo from a drive name and forwards to the other constructor.
 */
using System.IO;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Summary description for DriveInfoBase.
    /// </summary>
    public class DriveInfoBase : IDriveInfo
    {        
        #region IDriveInfo Members

        private DriveInfo info;

        public DriveInfoBase(string driveName) : this(new DriveInfo(driveName))
        {        
        }

        public DriveInfoBase(DriveInfo info)
        {
            this.info = info;
        }

        public long TotalSize
        {
            get { return info.TotalSize; }
        }

        public long AvailableFreeSpace
        {
            // Can be lower than TotalFreeSpace because it accounts for per-user disk quotas.
            get { return info.AvailableFreeSpace; }
        }

        public long TotalFreeSpace
        {
            get { return info.TotalFreeSpace; }
        }

        #endregion


    }
}
