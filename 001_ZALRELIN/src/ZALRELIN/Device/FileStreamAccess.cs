namespace ZALRELIN.Device
{
    /// <summary>
    /// How a file stream is opened: created anew, read, or written.
    /// </summary>
    public enum FileStreamAccess
    {
        Create,
        Read,
        Write
    }
}
