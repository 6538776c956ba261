/*
 * Length as a 64-bit value, shared by file info and stream sources.
 */
namespace ZALRELIN.Device
{
    public interface IFileInfoLength
    {
        long Length { get; }
    }
}
