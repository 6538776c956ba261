namespace ZALRELIN.Device
{
    /// <summary>
    /// What happened to a data item, and so which statement writes it back.
    /// </summary>
    public enum DataItemState
    {
        Add,
        Delete,
        Update
    }
}
