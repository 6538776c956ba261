/*
 * GetString returns the key itself and ignores any formatting arguments.
 */
namespace ZALRELIN.Common {
	using System.Resources;
	public static class SR {
	    internal static string GetString(string key, params object[] param) { return key;  }
	    internal static string GetString(string key) { return key; }
	}
}
