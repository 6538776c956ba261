/*
 * Converts between DateTime and numeric or text forms: Unix seconds and milliseconds, seconds
 * counted from 1904 or 2001, and UTC strings. The double-based From methods add the input to a
 * fixed UTC reference date and return local time. The To methods convert to UTC and subtract the
 * same reference. Zero maps to DateTime.MinValue and back, so an unset value survives a round
 * trip. Most of these methods log conversion errors through Loger and return MinValue or 0 instead
 * of throwing.
 */
using System;
using System.Globalization;
using ZALRELIN.Common;

namespace System
{
	public static class DateTimeUtils
	{
		/// <summary>
		/// These are tried before the general parse: a literal trailing Z, or a two-digit hour
		/// offset such as +03.
		/// </summary>
		static readonly string[] dtformats = new string[] { "yyyy-MM-ddTHH:mm:ssZ", "yyyy-MM-ddTHH:mm:sszz" };
		const string StandartFormatString = "yyyy-MM-ddTHH:mm:ssZ";

		#region constants
		public const long OneMinuteEpoch = 60;
		
		public const long OneHourEpoch = 3600;

		public const long OneDayEpoch = 24 * 3600;
		#endregion
		
		static readonly DateTime date1904 = new DateTime (1904, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);

		static readonly DateTime date1970 = new DateTime (1970, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
		
		static readonly DateTime date2001 = new DateTime (2001, 1, 1, 0, 0, 0, 0, CultureInfo.InvariantCulture.Calendar, DateTimeKind.Utc);
		
		public static DateTime DateTimeFromString (string str, DateTime defaultValue)
		{
			if (!string.IsNullOrEmpty (str)) {
				DateTime value;
				long epoch;
				
				// An all-digit string is read as Unix seconds before any date format is tried, so
				// "1500" means 25 minutes past the Unix epoch, not a year.
				if (long.TryParse (str, NumberStyles.Integer, CultureInfo.InvariantCulture, out epoch)) {
					value = DateTimeUtils.DateTimeFromEpoch (epoch);
					return value.ToLocalTime ();
					
				} else if (DateTime.TryParseExact (str, dtformats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out value)) {
					return value.ToLocalTime ();
				} else if (DateTime.TryParse(str, System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out value)) {
					return value.ToLocalTime ();
				}
			}
			return defaultValue;
		}

		public static bool TryDateTimeFromString (string str, DateTimeStyles styles, out DateTime outValue)
		{
			var r = false;
			outValue = DateTime.MinValue;
			
			if (!string.IsNullOrEmpty (str)) {
				long epoch;
				
				if (long.TryParse (str, NumberStyles.Integer, CultureInfo.InvariantCulture, out epoch)) {
					outValue = DateTimeUtils.DateTimeFromEpoch (epoch);
					r = true;
					
				} else if (DateTime.TryParseExact (str, dtformats, CultureInfo.InvariantCulture, styles, out outValue)) {
					r = true;
				} else if (DateTime.TryParse(str, System.Globalization.CultureInfo.InvariantCulture, styles, out outValue)) {
					r = true;
				}

				// Whichever parser matched, a successful result is returned as local time. The
				// caller's styles decide how strings without an offset are read.
				outValue = outValue.ToLocalTime ();
				
			}
			return r;
		}
		
		public static string ToWasString (this DateTime This)
		{
			// Converting to UTC first keeps the literal Z truthful. A value of Unspecified kind is
			// treated as local by ToUniversalTime.
			var utc = This.ToUniversalTime ();
			return utc.ToString (StandartFormatString, CultureInfo.InvariantCulture);
		}
		
		public static DateTime DateTimeFromEpoch (long epoch)
		{
			// 621355968000000000 is the tick count of the Unix epoch, and a second is 10,000,000
			// ticks, so epoch 60 gives 621355968600000000, one minute past it.
			return new DateTime (epoch * 10000000 + 621355968000000000, DateTimeKind.Utc);
		}
		
		public static long ToEpoch (this DateTime This)
		{
			// Integer division truncates toward zero and drops sub-second parts, so before the
			// epoch -1.5 seconds becomes -1.
			return (This.ToUniversalTime ().Ticks - 621355968000000000) / 10000000;
		}
		
		public static DateTime SmartToDateTime (double seconds)
		{
			// Values above 1e9 are read as Unix seconds and the rest as seconds since 2001. For
			// example, 1.5e9 lands about 47.5 years after 1970, and 5e8 about 15.8 years after
			// 2001.
			if (seconds > 1e9)
				return DateTimeFrom1970 (seconds);
			else
				return DateTimeFrom2001 (seconds);
		}
		
		public static DateTime DateTimeFrom1904 (double seconds)
		{
			// Zero and long.MinValue both mean no value. An out-of-range sum makes AddSeconds
			// throw, which is logged and turned into MinValue.
			if (seconds == 0.0d || seconds == long.MinValue) {
				return DateTime.MinValue;
			}

			try { 
				var d = date1904.AddSeconds (seconds);
				return d.ToLocalTime ();
			} catch (Exception e) {
				Loger.WriteLine (string.Format ("DateTime From 1904  Convert Exception :{0} input:{1}", e.ToString (), seconds), LogLevel.Error);
				return DateTime.MinValue;
			}
		}
		
		public static DateTime DateTimeFrom1970 (double seconds)
		{
			if (seconds == 0.0d || seconds == long.MinValue) {
				return DateTime.MinValue;
			}
			try { 
				var d = date1970.AddSeconds (seconds);
				return d.ToLocalTime ();
			} catch (Exception e) {
				Loger.WriteLine (string.Format ("DateTime From 1970 Convert Exception :{0} input:{1}", e.ToString (), seconds), LogLevel.Error);
				return DateTime.MinValue;
			}
		}
		
		public static DateTime DateTimeFrom1970M (double milliseconds)
		{
			if (milliseconds == 0.0d || milliseconds == long.MinValue) {
				return DateTime.MinValue;
			}

			try {
				// The input counts milliseconds, so 1500 gives 1.5 seconds past the Unix epoch.
				var d = date1970.AddMilliseconds (milliseconds);
				return d.ToLocalTime ();
			} catch (Exception e) {
				Loger.WriteLine (string.Format ("DateTime From 1970 M Convert Exception :{0} input:{1}", e.ToString (), milliseconds), LogLevel.Error);
				return DateTime.MinValue;
			}
		}
		
		public static DateTime DateTimeFrom2001 (double seconds)
		{
			if (seconds == 0.0d || seconds == long.MinValue) {
				return DateTime.MinValue;
			}
			try { 
				// Inputs above 1e9 are shifted down by 1e9, so 1.2e9 and 2e8 give the same date.
				if (seconds > 1e9) {
					seconds -= 1e9;
				}
			
				// The left side is the number of seconds from year 1 to 2001, about 6.3e10.
				// Non-negative inputs and negatives within that span are read as seconds, while a
				// value like -1e11 is read as milliseconds, about 3.2 years before 2001.
				if ((new TimeSpan (date2001.Ticks)).TotalSeconds > Math.Abs (seconds) || seconds >= 0) {
					return date2001.AddSeconds (seconds).ToLocalTime ();
				} else {
					return date2001.AddMilliseconds (seconds).ToLocalTime ();
				}
			} catch (Exception e) {
				Loger.WriteLine (string.Format ("DateTime From 2011 Convert Exception :{0} input:{1}", e.Message, seconds), LogLevel.Error);
				return date2001.AddMilliseconds (seconds).ToLocalTime ();

			}
		}
		
		public static DateTime DateTimeFrom2001S (double seconds)
		{
			if (seconds == 0.0d || seconds == long.MinValue) {
				return DateTime.MinValue;
			}
			try {
				
				// Unlike DateTimeFrom2001, there is no shift above 1e9, and milliseconds are tried
				// only after AddSeconds throws.
				var r = date2001.AddSeconds (seconds);
				return r.ToLocalTime ();
			} catch (Exception e) {
				Loger.WriteLine (string.Format ("DateTime From 2011 Convert Exception :{0} input:{1}", e.Message, seconds), LogLevel.Error);
				
				return date2001.AddMilliseconds (seconds).ToLocalTime ();
			}
			
		}
		
		public static double ToEpoch1904 (this DateTime This)
		{
			// new DateTime() equals DateTime.MinValue, which the From methods return for 0, so
			// unset dates map back to 0.
			if (This == new DateTime ()) {
				return 0.0;
			}
			try {
				var utc = This.ToUniversalTime ();
				return utc.Subtract (date1904).TotalSeconds;
			} catch (Exception e) {
				Loger.WriteLine (string.Format ("DateTime To 1904  Convert Exception :{0} input:{1}", e.ToString (), This), LogLevel.Error);
				return 0.0;
			}
		}

		public static double ToEpoch1970 (this DateTime time)
		{
			if (time == new DateTime ()) {
				return 0.0;
			}
			try {
				var utc = time.ToUniversalTime ();
				return utc.Subtract (date1970).TotalSeconds;
			} catch (Exception e) {
				Loger.WriteLine (string.Format ("DateTime To 1970 Convert Exception :{0} input:{1}", e.ToString (), time), LogLevel.Error);
				return 0.0;
			}
		}
		
		public static double ToEpoch1970M (this DateTime time)
		{

			if (time == new DateTime ()) {
				return 0.0;
			}
			try {
				var utc = time.ToUniversalTime ();
				return utc.Subtract (date1970).TotalMilliseconds;
			} catch (Exception e) {
				Loger.WriteLine (string.Format ("DateTime To 1970 M Convert Exception :{0} input:{1}", e.ToString (), time), LogLevel.Error);
				return 0.0;
			}
		}
		
		public static double ToEpoch2001 (this DateTime This)
		{
			try {
			
				if (This == new DateTime ()) {
					return 0.0;
				}
			
				DateTime utc = This.ToUniversalTime ();
				return utc.Subtract (date2001).TotalSeconds;
			} catch (Exception e) {
				Loger.WriteLine (string.Format ("DateTime To 2001 Convert Exception :{0} input:{1}", e.Message, This), LogLevel.Error);
				return 0.0;
			}
		}
	}
}
