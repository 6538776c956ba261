/*
 * Delegates local-to-UTC time conversion to a converter installed at startup; without one, it
 * returns false and leaves utcTime set to the current UTC time.
 */
using System;

namespace ZALRELIN.Common
{
	public static class TimeZoneConvert
	{
		private static ITimeZoneConvert converter = null;

		public static void InitializeConverter(ITimeZoneConvert zonecon)
		{
			TimeZoneConvert.converter = zonecon;
		}

		public static bool ConvertTimeToUTC(DateTime time, string timezone, out DateTime utcTime)
		{
			utcTime = DateTime.UtcNow;
			if (TimeZoneConvert.converter != null)
			{
				return TimeZoneConvert.converter.ConvertTimeToUTC(time, timezone, out utcTime);
			}
			return false;
		}
	}
}
