/*
 * Compares byte arrays by content and converts between bytes and two-digit hexadecimal text. All
 * ToHexString overloads end in the offset/count form, and FromHex reverses it.
 */
using System;
using System.Text;

namespace System
{
	public static class ByteArrayHelper
	{
		public static bool ContentEquals (this byte[] b1, byte[] b2)
		{
			// Returns false when either array is null, even when both are. Length is checked
			// before identity, so only same-length arrays reach the byte loop.
			if (b1 == null || b2 == null)
				return false;
			if (b1.Length != b2.Length)
				return false;
			if (ReferenceEquals (b1, b2))
				return true;
			for (int i = 0; i < b1.Length; i++) {
				if (b1 [i] != b2 [i])
					return false;
			}
			return true;
		}
		
		public static string ToHexString (this byte[] This)
		{
			return ToHexString (This, false);
		}

		public static string ToHexString (this byte[] This, bool upperCase)
		{
			return This.ToHexString (0, This.Length, upperCase);
		}

		public static string ToHexString (this byte[] This, int offset, int count, bool upperCase)
		{
			StringBuilder sb = new StringBuilder ();
			string format;
			if (upperCase) {
				format = "X2";
			} else
				format = "x2";
			// Each byte yields exactly two characters, so 0x0A becomes 0a or 0A.
			for (int i = offset; i < offset + count; i++)
				sb.Append (This [i].ToString (format));
			return sb.ToString ();
		}

		public static byte[] FromHex (string value)
		{
			var sz = value.Length / 2;
			var r = new byte[sz];
			var i = 0;
			
			while ((i * 2) < (value.Length)) {
				r [i] = Convert.ToByte (value.Substring (i * 2, 2), 16);
				i++;
			}
			return r;
		}
	}
}
