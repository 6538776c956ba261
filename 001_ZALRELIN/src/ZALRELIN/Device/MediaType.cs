namespace ZALRELIN.Device
{
    /// <summary>
    /// Category of a media file. Unset is zero, so a failed lookup's default reads as unset.
    /// </summary>
    public enum MediaType
    {
        Unset = 0,
        Audio,
        Video,
        Photo,
        Apps,
        EBook,
        Archive,
        SMS,
        Contact,
        PCM
    }
}
