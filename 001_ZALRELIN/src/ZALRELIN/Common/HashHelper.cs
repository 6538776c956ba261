/*
 * Computes MD5 and SHA-1 digests of byte arrays, streams, encoded strings and files, returning raw
 * bytes or hex text formatted by ByteArrayHelper.ToHexString. Each call creates and disposes its
 * own hash object, so no state is shared between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZALRELIN.Common
{
	public static class HashHelper
	{
		public static byte[] ComputeMD5 (byte[] buffer)
		{
			using (var hash = MD5.Create()) {
				return hash.ComputeHash (buffer);
			}
		} 
		
		public static byte[] ComputeMD5 (Stream stream)
		{
			using (var hash = MD5.Create()) {
				return hash.ComputeHash (stream);
			}
		} 
		
		public static string ComputeUTF8StrMD5 (string value)
		{
			// Uses UTF-8 and uppercase, giving 32 hex characters for the 16-byte MD5 digest.
			return ComputeMD5 (value, Encoding.UTF8, true);
		}
		
		public static string ComputeMD5 (string value, Encoding encoding, bool upperCase)
		{
			using (var hash = MD5.Create())
			{
				byte[] buff = encoding.GetBytes (value);
				return ByteArrayHelper.ToHexString (hash.ComputeHash (buff), upperCase);
			}
		}

		public static string ComputeFileMD5 (string fileName, bool upperCase)
		{
			// FileShare.ReadWrite lets the file be hashed while another handle has it open for
			// writing. The freshly opened stream is hashed from its start to its end.
			using (var fs = File.Open (fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (var hash = MD5.Create())
			{
				return ByteArrayHelper.ToHexString (hash.ComputeHash (fs), upperCase);
			}
		}

		public static string ComputeFileSHA1 (string fileName, bool upperCase)
		{
			using (var fs = File.Open (fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (var sha1 = new SHA1Managed())
			{
				var buff = sha1.ComputeHash (fs);
				return ByteArrayHelper.ToHexString (buff, upperCase);
			}
		}

		public static string ComputeSHA1 (string value, Encoding encoding, bool upperCase)
		{
			using (var sha1 = new SHA1Managed())
			{
				var buff = sha1.ComputeHash (encoding.GetBytes (value));
				return ByteArrayHelper.ToHexString (buff, upperCase);
			}
		}

	}

}
