/*
 * Converts numeric values between host byte order and big-endian (network) or little-endian order,
 * and counts set bits in 32-bit integers. Each conversion method tests BitConverter.IsLittleEndian
 * once and either returns the value unchanged or hands it to a ReverseBytes overload. Because
 * swapping bytes twice gives back the original, the "to" and "from" methods for the same order
 * have identical bodies. Integer overloads swap with masks and shifts, while float and double go
 * through a byte array reversed in place. No state is shared between calls.
 */
using System;
using System.Text;
namespace ZALRELIN.Common
{
	/// <summary>
	/// 位操作
	/// </summary>
	public static class BitUtils
	{
		/// <summary>
		/// Network order is big-endian, so only a little-endian host swaps; on a big-endian host
		/// the value already has the right layout.
		/// </summary>
		public static Int16 HostToNetworkOrder(this Int16 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static Int32 HostToNetworkOrder(this Int32 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static Int64 HostToNetworkOrder(this Int64 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static UInt16 HostToNetworkOrder(this UInt16 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static UInt32 HostToNetworkOrder(this UInt32 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static UInt64 HostToNetworkOrder(this UInt64 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static float HostToNetworkOrder(this float value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static double HostToNetworkOrder(this double value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}




		/// <summary>
		/// Same test as HostToNetworkOrder: a byte swap is its own inverse, so one rule serves both
		/// directions.
		/// </summary>
		public static Int64 NetworkToHostOrder(this Int64 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static Int32 NetworkToHostOrder(this Int32 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static Int16 NetworkToHostOrder(this Int16 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static UInt64 NetworkToHostOrder(this UInt64 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static UInt32 NetworkToHostOrder(this UInt32 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static UInt16 NetworkToHostOrder(this UInt16 value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static float NetworkToHostOrder(this float value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}

		public static double NetworkToHostOrder(this double value)
		{
			if (BitConverter.IsLittleEndian)
				return ReverseBytes(value);
			return value;
		}




		/// <summary>
		/// The test is the opposite of the network methods: a little-endian host already holds
		/// little-endian data, so only a big-endian host swaps.
		/// </summary>
		public static Int16 LEToHost(this Int16 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static Int32 LEToHost(this Int32 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static Int64 LEToHost(this Int64 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static UInt16 LEToHost(this UInt16 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static UInt32 LEToHost(this UInt32 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static UInt64 LEToHost(this UInt64 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static float LEToHost(this float value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static double LEToHost(this double value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}




		/// <summary>
		/// Mirrors LEToHost, since converting to and from little-endian is the same swap or no-op.
		/// </summary>
		public static Int64 HostToLE(this Int64 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static Int32 HostToLE(this Int32 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static Int16 HostToLE(this Int16 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static UInt64 HostToLE(this UInt64 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static UInt32 HostToLE(this UInt32 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static UInt16 HostToLE(this UInt16 value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static float HostToLE(this float value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}

		public static double HostToLE(this double value)
		{
			if (BitConverter.IsLittleEndian)
				return value;
			return ReverseBytes(value);
		}




		/// <summary>
		/// 字节序转换
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Int16 ReverseBytes(Int16 value)
		{
			// The int-promoted value has its low byte moved up and its high byte moved down, then
			// the cast truncates back to 16 bits, e.g. 0x1234 becomes 0x3412.
			return (Int16)((value & 0xff) << 8 | (value & 0xff00) >> 8);
		}

		/// <summary>
		/// 字节序转换
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Int32 ReverseBytes(Int32 value)
		{
			// The top byte is shifted before it is masked because >> on a negative Int32 fills
			// with sign bits; the trailing & 0xff removes them. Example: 0x12345678 becomes
			// 0x78563412.
			return (value & 0xff) << 24 | (value & 0xff00) << 8 |
					(value & 0xff0000) >> 8 | ((value >> 24) & 0xff);
		}

		/// <summary>
		/// 字节序转换
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Int64 ReverseBytes(Int64 value)
		{
			// Each byte is masked and moved to its mirrored position (byte 0 to byte 7, byte 1 to
			// byte 6, and so on). The last term masks after the shift for the same sign-fill
			// reason as the Int32 version.
			return (value & 0xffL) << 56 | (value & 0xff00L) << 40 |
					(value & 0xff0000L) << 24 | (value & 0xff000000L) << 8 |
					(value & 0xff00000000L) >> 8 | (value & 0xff0000000000L) >> 24 |
					(value & 0xff000000000000L) >> 40 | ((value >> 56) & 0xffL);
		}

		/// <summary>
		/// 字节序转换
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static UInt16 ReverseBytes(UInt16 value)
		{
			return (UInt16)((value & 0xff) << 8 | (value & 0xff00) >> 8);
		}

		/// <summary>
		/// 字节序转换
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static UInt32 ReverseBytes(UInt32 value)
		{
			// Unsigned >> fills with zeros, so here the top byte can be masked first and then
			// shifted down.
			return (value & 0xffU) << 24 | (value & 0xff00U) << 8 |
					(value & 0xff0000U) >> 8 | (value & 0xff000000U) >> 24;
		}

		/// <summary>
		/// 字节序转换
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static UInt64 ReverseBytes(UInt64 value)
		{
			// Like the Int64 swap, but every shift is logical, so all eight terms can use a mask
			// followed by a shift.
			return (value & 0xfful) << 56 | (value & 0xff00ul) << 40 |
					(value & 0xff0000ul) << 24 | (value & 0xff000000ul) << 8 |
					(value & 0xff00000000ul) >> 8 | (value & 0xff0000000000ul) >> 24 |
					(value & 0xff000000000000ul) >> 40 | (value & 0xff00000000000000ul) >> 56;
		}

		
		/// <summary>
		/// 字节序转换
		/// 使用BitConvert有性能损失
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static float ReverseBytes(this float value)
		{
			// GetBytes gives the float's four bytes in host order, and the reversed array is read
			// back as a float. The result is the value with its bit pattern swapped, which only
			// makes sense as a number after it is swapped back.
			byte[] data = BitConverter.GetBytes(value);
			ReverseBytes(ref data);
			return BitConverter.ToSingle(data, 0);
		}

		
		/// <summary>
		/// 字节序转换
		/// 使用BitConvert有性能损失
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static double ReverseBytes(this double value)
		{
			// Same array round trip as the float overload, over the double's eight bytes.
			byte[] data = BitConverter.GetBytes(value);
			ReverseBytes(ref data);
			return BitConverter.ToDouble(data, 0);
		}

		/// <summary>
		/// 字节序列转换
		/// </summary>
		/// <param name="bytes"></param>
		public static void ReverseBytes(ref byte[] bytes)
		{
			// Swaps mirrored pairs working from both ends toward the middle, e.g. for 4 bytes
			// index 0 swaps with 3 and index 1 with 2. An odd-length array leaves its middle byte
			// in place, and an empty array is left unchanged.
			int count = bytes.Length;
			for (int i = 0; i < count / 2; i++)
			{
				byte b = bytes[i];
				int j = count - 1 - i;
				bytes[i] = bytes[j];
				bytes[j] = b;
			}
		}
		
		/// <summary>
		/// 获取1的个数,在效率非常高的bitCount算法(每次执行都计算1的个数，而非硬编码1的个数)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public static int BitCount3(this int i)
		{
			// Parallel bit count: each step adds neighbouring fields of width 1, 2, 4, 8 and 16
			// into fields twice as wide. For 11 (0b1011), step one gives 0b0110 (fields 2 and 1)
			// and step two gives 3. The masks clear the sign bits that >> brings in, so -1 counts
			// 32.
			i = (i & 0x55555555) + ((i >> 1) & 0x55555555);
			i = (i & 0x33333333) + ((i >> 2) & 0x33333333);
			i = (i & 0x0f0f0f0f) + ((i >> 4) & 0x0f0f0f0f);
			i = (i & 0x00ff00ff) + ((i >> 8) & 0x00ff00ff);
			i = (i & 0x0000ffff) + ((i >> 16) & 0x0000ffff);
			return i;
		}

		public static int BitCount4(this int i)
		{
			// The first step turns each 2-bit field b1b0 into b1+b0 by subtracting b1, e.g. 0b11
			// becomes 2. The byte sums are then folded by unmasked adds, which leave extra bits
			// above the low byte. The final & 0x3f keeps 6 bits, enough for the largest count of
			// 32.
			i = i - ((i >> 1) & 0x55555555);
			i = (i & 0x33333333) + ((i >> 2) & 0x33333333);
			i = (i + (i >> 4)) & 0x0f0f0f0f;
			i = i + (i >> 8);
			i = i + (i >> 16);
			return i & 0x3f;
		}

		/// <summary>
		/// 获取1的个数,在效率非常高的bitCount算法(每次执行都计算1的个数，而非硬编码1的个数)
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public static uint BitCount3(this uint i)
		{
			// Unsigned copy of the int version; >> fills with zeros here, and the additions run in
			// uint.
			i = (i & 0x55555555) + ((i >> 1) & 0x55555555);
			i = (i & 0x33333333) + ((i >> 2) & 0x33333333);
			i = (i & 0x0f0f0f0f) + ((i >> 4) & 0x0f0f0f0f);
			i = (i & 0x00ff00ff) + ((i >> 8) & 0x00ff00ff);
			i = (i & 0x0000ffff) + ((i >> 16) & 0x0000ffff);
			return i;
		}

		public static uint BitCount4(this uint i)
		{
			// Same steps as the int BitCount4, and the result, at most 32, is returned as a uint.
			i = i - ((i >> 1) & 0x55555555);
			i = (i & 0x33333333) + ((i >> 2) & 0x33333333);
			i = (i + (i >> 4)) & 0x0f0f0f0f;
			i = i + (i >> 8);
			i = i + (i >> 16);
			return i & 0x3f;
		}
	}
}
