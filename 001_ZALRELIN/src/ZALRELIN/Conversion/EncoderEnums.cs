namespace ZALRELIN.Conversion
{
    /// <summary>
    /// How video is fitted into the output size; stored in XML as its number.
    /// </summary>
    public enum EPVideoResizeStyle
    {
        KeepVideoRatio = 1
    }

    /// <summary>
    /// How video is resampled when resized; stored in XML as its number.
    /// </summary>
    public enum EPVideoInterpolationStyle
    {
    }

    /// <summary>
    /// The TV norm of MPEG output; stored in XML as its number.
    /// </summary>
    public enum EPTVNorm
    {
    }

    /// <summary>
    /// The MPEG flavour of the output; stored in XML as its number.
    /// </summary>
    public enum EPMPEGFormat
    {
    }
}
