namespace ZALRELIN.Device
{
    /// <summary>
    /// A browsable directory that is also a read source of its children.
    /// </summary>
    public interface IDirectoryInfoSource : IDirectoryInfo, IDirectorySource
    {
    }
}
