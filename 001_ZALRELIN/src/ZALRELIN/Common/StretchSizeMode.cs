/*
 * Five sizing modes, implicitly numbered 0 (Normal) to 4 (PanScan).
 */
namespace ZALRELIN.Common
{
    public enum StretchSizeMode
    {
        Normal,
        Stretch,
        Center,
        Zoom,
        PanScan
    }
}
