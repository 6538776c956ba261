/*
 * Forwards percent-encoding and decoding of text to a URL coder installed through
 * InitializeURLCoder; until one is set, both conversions return null instead of throwing.
 */
namespace ZALRELIN.Common
{
	public static class CocoaBag
	{
		private static IURLCoder urlCoder = null;

		public static void InitializeURLCoder(IURLCoder coder)
		{
			CocoaBag.urlCoder = coder;
		}

		public static string RemovingPercentEncoding(string txt)
		{
			if (CocoaBag.urlCoder != null)
			{
				return CocoaBag.urlCoder.RemovingPercentEncoding(txt);
			}
			return null;
		}

		public static string AddingPercentEncoding(string txt)
		{
			if (CocoaBag.urlCoder != null)
			{
				return CocoaBag.urlCoder.AddingPercentEncoding(txt);
			}
			return null;
		}
	}
}
