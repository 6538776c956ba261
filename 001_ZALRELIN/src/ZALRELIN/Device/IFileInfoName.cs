/*
 * Name property shared by file-system and directory contracts.
 */
namespace ZALRELIN.Device
{
    public interface IFileInfoName
    {
        string Name { get; }
    }
}
