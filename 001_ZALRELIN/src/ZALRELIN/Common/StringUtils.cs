/*
 * String helpers: a whitespace test usable as an extension, two joins with a separator that treat
 * null elements as empty text, and conversion of a zero-terminated UTF-8 buffer at a native
 * pointer.
 */
using System.Text;
using System.Collections.Generic;

namespace ZALRELIN.Common
{
	public static class StringUtils
	{
		public static bool IsNullOrWhiteSpace(this string This)
		{
			if (null != This)
			{
				for (int i = 0; i < This.Length; ++i)
				{
					if (false == char.IsWhiteSpace(This[i]))
					{
						return false;
					}
				}
			}
			// Reached for null, for an empty string, or for text made only of whitespace.
			return true;
		}

		public static string Join(string separator, params object[] values)
		{
			if (values == null)
			{
				throw new System.ArgumentNullException("values");
			}
			// A null first element makes the whole result empty even if later ones are set:
			// Join(",", null, "a") gives "".
			if (values.Length == 0 || values[0] == null)
			{
				return string.Empty;
			}
			if (separator == null)
			{
				separator = string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder();
			string text = values[0].ToString();
			if (text != null)
			{
				stringBuilder.Append(text);
			}
			for (int i = 1; i < values.Length; i++)
			{
				// The separator is added for every later element, null or not: Join(",", "a",
				// null, "b") gives "a,,b".
				stringBuilder.Append(separator);
				if (values[i] != null)
				{
					text = values[i].ToString();
					if (text != null)
					{
						stringBuilder.Append(text);
					}
				}
			}
			return stringBuilder.ToString();
		}
		
		public static string Join<T>(string separator, IEnumerable<T> values)
		{
			if (values == null)
			{
				throw new System.ArgumentNullException("values");
			}
			if (separator == null)
			{
				separator = string.Empty;
			}
			using (IEnumerator<T> enumerator = values.GetEnumerator())
			{
				// An empty sequence gives an empty string. Unlike the array overload, a null first
				// element only adds no text here.
				if (enumerator.MoveNext() == false)
				{
					return string.Empty;
				}
				StringBuilder stringBuilder = new StringBuilder();
				if (enumerator.Current != null)
				{
					string text = enumerator.Current.ToString();
					if (text != null)
					{
						stringBuilder.Append(text);
					}
				}
				while (enumerator.MoveNext())
				{
					stringBuilder.Append(separator);
					if (enumerator.Current != null)
					{
						string text = enumerator.Current.ToString();
						if (text != null)
						{
							stringBuilder.Append(text);
						}
					}
				}
				return stringBuilder.ToString();
			}
		}
		
		public static unsafe string StringFromUTF8(System.IntPtr utf8Ptr)
		{
			if (utf8Ptr != System.IntPtr.Zero)
			{
				byte* pByte = (byte*)utf8Ptr;
				byte* p = pByte;
				// Counts bytes up to the terminating zero, so the length is in bytes, not
				// characters: for the bytes 'h', 'i', 0 it is 2.
				while (0 != *p)
				{
					++p;
				}
				int length = (int)(p - pByte);
				return new string((sbyte*)pByte, 0, length, Encoding.UTF8);
			}
			return null;
		}
	}
}
