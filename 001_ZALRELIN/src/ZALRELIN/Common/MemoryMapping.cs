/*
 * Flag values for mapping access, page protection and section attributes; ReadWrite combines Read
 * and Write as 0x0006.
 */
namespace ZALRELIN.Common
{
    public enum AccessTypes
    {
        Copy = 0x0001,
        Write = 0x0002,
        Read = 0x0004,
        ReadWrite = Read | Write,
        Full = 0x000F001F
    }

    public enum ProtectionTypes
    {
        PageReadOnly = 0x02,
        PageReadWrite = 0x04,
        PageWriteCopy = 0x08
    }

    /// <summary>
    /// Each section value is a single distinct bit.
    /// </summary>
    public enum SectionTypes
    {
        SecImage = 0x01000000,
        SecReserve = 0x04000000,
        SecCommit = 0x08000000,
        SecNoCache = 0x10000000
    }
}
