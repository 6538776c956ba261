/*
 * Reads and writes integers and floating-point values in big-endian byte order on top of
 * BitConverter. On a little-endian machine each value is handled in native order and passed
 * through BitUtils.ReverseBytes; on a big-endian machine BitConverter is used as is. The
 * count-taking overloads handle field widths of 1, 2, 3, 4 or 8 bytes and throw
 * InvalidOperationException for any other width. They build the 3-byte case by hand because
 * BitConverter has no 24-bit type.
 */
using System;

namespace ZALRELIN.Common
{
	public static class BEBitConverter
	{
		#region methods

		public static short ToInt16 (byte[] value, int startIndex)
		{
			// On little-endian hosts the native read is byte-swapped, so bytes 01 02 give 0x0102 =
			// 258 on either kind of host.
			if (BitConverter.IsLittleEndian) {
				return (short)BitUtils.ReverseBytes (BitConverter.ToUInt16 (value, startIndex));
			} else {
				return BitConverter.ToInt16 (value, startIndex);
			}
		}

		public static ushort ToUInt16 (byte[] value, int startIndex)
		{
			if (BitConverter.IsLittleEndian) {
				return BitUtils.ReverseBytes (BitConverter.ToUInt16 (value, startIndex));
			} else {
				return BitConverter.ToUInt16 (value, startIndex);
			}
		}

		public static int ToInt32 (byte[] value, int startIndex)
		{
			if (BitConverter.IsLittleEndian) {
				return (int)BitUtils.ReverseBytes (BitConverter.ToUInt32 (value, startIndex));
			} else {
				return BitConverter.ToInt32 (value, startIndex);
			}
		}

		public static uint ToUInt32 (byte[] value, int startIndex)
		{
			if (BitConverter.IsLittleEndian) {
				return BitUtils.ReverseBytes (BitConverter.ToUInt32 (value, startIndex));
			} else {
				return BitConverter.ToUInt32 (value, startIndex);
			}
		}

		public static long ToInt64 (byte[] value, int startIndex)
		{
			if (BitConverter.IsLittleEndian) {
				return (long)BitUtils.ReverseBytes (BitConverter.ToUInt64 (value, startIndex));
			} else {
				return BitConverter.ToInt64 (value, startIndex);
			}
		}

		public static ulong ToUInt64 (byte[] value, int startIndex)
		{
			if (BitConverter.IsLittleEndian) {
				return (ulong)BitUtils.ReverseBytes (BitConverter.ToUInt64 (value, startIndex));
			} else {
				return BitConverter.ToUInt64 (value, startIndex);
			}
		}

		public static uint ToUInt32 (byte[] value, int startIndex, int count)
		{
			// count is the width of the field at startIndex, and narrower fields are
			// zero-extended.
			switch (count) {
			case 1:
				return value [startIndex];
			case 2:
				return ToUInt16 (value, startIndex);
			case 3:
				// In a three-byte field the first byte is the high byte and the next two form a
				// big-endian ushort, so 01 02 03 gives 0x010000 + 0x0203 = 66051.
				return (uint)(ToUInt16 (value, startIndex + 1) + (value [startIndex] << 16));
			case 4:
				return (uint)ToUInt32 (value, startIndex);
			case 8:
				// An 8-byte field is cast to uint, which in an unchecked context keeps only its
				// last four bytes.
				return (uint)ToUInt64 (value, startIndex);
			default:
				throw new InvalidOperationException ();
			}
			
		}

		public static long ToInt64 (byte[] value, int startIndex, int count)
		{
			switch (count) {
			case 1:
				// Counts 2 and 4 sign-extend through ToInt16 and ToInt32, but counts 1 and 3 are
				// unsigned. So FF gives 255 and FF FF FF gives 16777215, while FF FF gives -1.
				return (int)value [startIndex];
			case 2:
				return ToInt16 (value, startIndex);
			case 3:
				return (uint)(ToUInt16 (value, startIndex + 1) | (value [startIndex] << 16));
			case 4:
				return ToInt32 (value, startIndex);
			case 8:
				return ToInt64 (value, startIndex);
			default:
				throw new InvalidOperationException ();
			}
		}

		public static ulong ToUInt64 (byte[] value, int startIndex, int count)
		{
			switch (count) {
			case 1:
				return value [startIndex];
			case 2:
				return ToUInt16 (value, startIndex);
			case 3:
				// This uses the same three-byte rule as ToUInt32, so the result never exceeds
				// 0xFFFFFF.
				return (uint)(ToUInt16 (value, startIndex + 1) + (value [startIndex] << 16));
			case 4:
				return ToUInt32 (value, startIndex);
			case 8:
				return ToUInt64 (value, startIndex);
			default:
				throw new InvalidOperationException ();
			}
		}

		public static float ToSingle (byte[] value, int startIndex)
		{
			if (BitConverter.IsLittleEndian) {
				return BitUtils.ReverseBytes (BitConverter.ToSingle (value, startIndex));
			} else {
				return BitConverter.ToSingle (value, startIndex);
			}
		}

		public static double ToDouble (byte[] value, int startIndex)
		{
			if (BitConverter.IsLittleEndian) {
				return BitUtils.ReverseBytes (BitConverter.ToDouble (value, startIndex));
			} else {
				return BitConverter.ToDouble (value, startIndex);
			}
		}

		public static byte[] GetBytes (bool value)
		{
			// A bool is a single byte, so byte order does not apply.
			return BitConverter.GetBytes (value);
		}

		public static byte[] GetBytes (short value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (BitUtils.ReverseBytes (value));
			} else {
				return BitConverter.GetBytes (value);
			}
		}

		public static byte[] GetBytes (int value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (BitUtils.ReverseBytes (value));
			} else {
				return BitConverter.GetBytes (value);
			}
		}

		public static byte[] GetBytes (long value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (BitUtils.ReverseBytes (value));
			} else {
				return BitConverter.GetBytes (value);
			}
		}

		public static byte[] GetBytes (ushort value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (BitUtils.ReverseBytes (value));
			} else {
				return BitConverter.GetBytes (value);
			}
		}

		public static byte[] GetBytes (uint value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (BitUtils.ReverseBytes (value));
			} else {
				return BitConverter.GetBytes (value);
			}
		}

		public static byte[] GetBytes (ulong value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (BitUtils.ReverseBytes (value));
			} else {
				return BitConverter.GetBytes (value);
			}
		}

		public static byte[] GetBytes (float value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (BitUtils.ReverseBytes (value));
			} else {
				return BitConverter.GetBytes (value);
			}
		}

		public static byte[] GetBytes (double value)
		{
			if (BitConverter.IsLittleEndian) {
				return BitConverter.GetBytes (BitUtils.ReverseBytes (value));
			} else {
				return BitConverter.GetBytes (value);
			}
		}

		public static byte[] GetBytes (uint value, int bytesCount)
		{
			// Writes the low bytesCount bytes of value, most significant first. Widths 1 and 2
			// drop the higher bytes, and width 8 pads with four leading zero bytes.
			switch (bytesCount) {
			case 1:
				return new byte[] { (byte)value };
			case 2:
				return GetBytes ((ushort)value);
			case 3:
				var r = new byte[3];
				
				// Built by hand because no 24-bit overload exists: 0x010203 becomes 01 02 03, and
				// any bits above 24 are dropped.
				r [0] = (byte)(value >> 16);
				r [1] = (byte)(value >> 8);
				r [2] = (byte)value;
				
				return r;
			case 4:
				return GetBytes (value);
			case 8:
				return GetBytes ((ulong)value);
			default:
				throw new InvalidOperationException ();
			}
		}

		public static byte[] GetBytes (ulong value, int bytesCount)
		{
			switch (bytesCount) {
			case 1:
				return new byte[] { (byte)value };
			case 2:
				return GetBytes ((ushort)value);
			case 3:
				var r = new byte[3];
				
				r [0] = (byte)(value >> 16);
				r [1] = (byte)(value >> 8);
				r [2] = (byte)value;
				
				return r;
			case 4:
				// Keeps the low 32 bits, so only the last four of the eight big-endian bytes are
				// written.
				return GetBytes ((uint)value);
			case 8:
				return GetBytes (value);
			default:
				throw new InvalidOperationException ();
			}
		}

		public static byte[] GetBytes (int value, int bytesCount)
		{
			// Reinterprets the value as uint first. So -1 with 3 bytes gives FF FF FF, and with 8
			// bytes gives 00 00 00 00 FF FF FF FF, because the uint is zero-extended.
			return GetBytes ((uint)value, bytesCount);
		}

		#endregion
	}
}
