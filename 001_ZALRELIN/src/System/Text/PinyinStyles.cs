namespace System.Text
{
    /// <summary>
    /// All usefull Pinyin styles.
    /// </summary>
    [Flags]
    public enum PinyinStyles
        : int
    {
        /// <summary>
        /// Flag values, so further styles must use distinct bits.
        /// </summary>
        SpaceSeparated = 0x01,
    }
}
