/*
 * Exposes the drive information of a storage location.
 */
namespace ZALRELIN.Device
{
    public interface IDriveStorage
    {
        IDriveInfo DriveInfo { get; }
    }
}
