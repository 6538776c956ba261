namespace DORLAVIO.Localization
{
	/// <summary>
	/// 多语种本地化支持
	/// </summary>
	public static class ML
	{
		/// <summary>
		/// 多语种本地化支持
		/// </summary>
		/// <param name="groupName">取组名</param>
		/// <param name="key">取key</param>
		/// <returns></returns>
		public static string GetText(string groupName, string key)
		{
			// Returns the key unchanged, so callers must pass readable fallback text as the key;
			// groupName is ignored.
			return key;
		}

		/// <summary>
		/// 多语种本地化支持无组名
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static string GetText(string key)
		{
			// Same as the grouped overload: the key is the displayed text.
			return key;
		}
	}
}
