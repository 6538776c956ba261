/*
 * Writes log messages to System.Diagnostics.Trace, filtered by a static level mask. The mask
 * starts as Error and the static constructor adds Info. Contain passes a message when its level
 * shares any flag with the mask. Only WriteLine(string, LogLevel) adds a timestamp.
 * WriteLine(string, Exception) writes regardless of the mask.
 */
using System.Diagnostics;
using System;

namespace ZALRELIN.Common
{
	public static class Loger
	{
		private static LogLevel level = LogLevel.Error;
		static Loger()
		{
			// Combined with |, so both Error and Info messages pass Contain.
			level |= LogLevel.Info;
		}

		public static void WriteLine(string message, LogLevel level)
		{
			if (Contain(level))
			{
				Trace.WriteLine(DateTime.Now.ToString() + ":" + message);
			}
		}

		public static void WriteLine(string methodName, Exception exception)
		{
			// Not filtered by level, and only the exception's Message is written, without the
			// stack trace.
			Trace.Write(methodName + ":" + exception.Message);
		}

		public static void WriteFormat(LogLevel level, string format, params object[] args)
		{
			if (Contain(level))
			{
				Trace.WriteLine(string.Format(format, args));
			}
		}


		public static void Write(string message, Exception ex)
		{
			// Writes only while the mask includes Error, and ex.ToString() includes the stack
			// trace.
			if ((LogerLevel & LogLevel.Error) == LogLevel.Error)
			{
				Trace.Write(string.Format("{0} : {1}", message, ex.ToString()));
			}
		}

		public static void Write(string message, LogLevel level)
		{
			if (Contain(level))
			{
				Trace.Write(message);
			}
		}

		public static bool Contain(LogLevel level)
		{
			return (Loger.level & level) != 0;
		}


		public static LogLevel LogerLevel
		{
			get { return level; }
		}

	}
}
