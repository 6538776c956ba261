/*
 * Video quality, resolution and concurrent-conversion settings.
 */
using ZALRELIN.Conversion;
using ZALRELIN.Device;

namespace ZALRELIN.Configuration
{
	public enum VideoQuality
	{
		High,
        Normal,
        Low
	}

    public enum VideoResolution
    {
        Auto,
        Keep,
        QVGA,
        HVGA,
        WVGA
    }

    public enum MaxSimultaneousConverts
    {
        /// <summary>
        /// Min and Max alias Optimized (1) and Fastest (2), bounding the valid range.
        /// </summary>
        Optimized = 1, Fastest, Min = Optimized, Max = Fastest
    }
}
