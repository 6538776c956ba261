namespace ZALRELIN.Common
{
	public static class CocoaBag
	{
		/// <summary>
		/// Stays null until the host registers a coder.
		/// </summary>
		private static IURLCoder urlCoder = null;

		public static void InitializeURLCoder(IURLCoder coder)
		{
			CocoaBag.urlCoder = coder;
		}

		public static string RemovingPercentEncoding(string txt)
		{
			bool flag = CocoaBag.urlCoder != null;
			string result;
			if (flag)
			{
				result = CocoaBag.urlCoder.RemovingPercentEncoding(txt);
			}
			else
			{
				// Null rather than the input when no coder is registered, so callers must check
				// for it.
				result = null;
			}
			return result;
		}

		public static string AddingPercentEncoding(string txt)
		{
			bool flag = CocoaBag.urlCoder != null;
			string result;
			if (flag)
			{
				result = CocoaBag.urlCoder.AddingPercentEncoding(txt);
			}
			else
			{
				// As with decoding, there is no fallback, and null comes back when no coder is
				// set.
				result = null;
			}
			return result;
		}
	}
}
