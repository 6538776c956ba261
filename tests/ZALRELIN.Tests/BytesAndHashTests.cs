/*
 * Checks the byte helpers: big-endian conversion at fixed and chosen widths, byte reversal and bit
 * counts, and hex text. It also checks content comparison and MD5 and SHA-1 hashes of bytes,
 * strings, files and streams. The expected hashes are the well-known digests of the text abc.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using ZALRELIN.Common;

namespace ZALRELIN.Tests
{
    public class BytesAndHashTests
    {
        [Fact]
        public void BigEndianWidthsRoundTrip()
        {
            Assert.Equal(new byte[] { 0x01, 0x02 }, BEBitConverter.GetBytes((short)0x0102));
            // With width 3 only the lowest three bytes are written, most significant first, so
            // 0x01020304 gives 02 03 04.
            Assert.Equal(new byte[] { 0x02, 0x03, 0x04 }, BEBitConverter.GetBytes(0x01020304u, 3));
            Assert.Equal(0x010203u, BEBitConverter.ToUInt32(new byte[] { 1, 2, 3 }, 0, 3));
            Assert.Equal(0x01020304, BEBitConverter.ToInt32(new byte[] { 1, 2, 3, 4 }, 0));
            Assert.Equal(0x0102030405060708L, BEBitConverter.ToInt64(BEBitConverter.GetBytes(0x0102030405060708L), 0));
            // An int of -1 written at 8 bytes is expected with zero upper bytes, not
            // sign-extended.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0xFF, 0xFF, 0xFF, 0xFF }, BEBitConverter.GetBytes(-1, 8));
            Assert.Equal(2.5, BEBitConverter.ToDouble(BEBitConverter.GetBytes(2.5), 0));
        }

        [Fact]
        public void SignExtensionDependsOnWidth()
        {
            var ff = new byte[] { 0xFF, 0xFF, 0xFF };
            // Three 0xFF bytes read at widths 1, 2 and 3 give 255, -1 and 0xFFFFFF, so only width
            // 2 is expected to be sign-extended.
            Assert.Equal(255L, BEBitConverter.ToInt64(ff, 0, 1));
            Assert.Equal(-1L, BEBitConverter.ToInt64(ff, 0, 2));
            Assert.Equal(0xFFFFFFL, BEBitConverter.ToInt64(ff, 0, 3));
            // A width larger than the type throws InvalidOperationException, both when reading and
            // when writing.
            Assert.Throws<InvalidOperationException>(() => BEBitConverter.ToUInt32(ff, 0, 5));
            Assert.Throws<InvalidOperationException>(() => BEBitConverter.GetBytes(1u, 6));
        }

        [Fact]
        public void BitUtilsSwapsAndCounts()
        {
            Assert.Equal(0x04030201, BitUtils.ReverseBytes(0x01020304));
            Assert.Equal((ushort)0x0201, BitUtils.ReverseBytes((ushort)0x0102));
            Assert.Equal(0x0102030405060708L, BitUtils.ReverseBytes(BitUtils.ReverseBytes(0x0102030405060708L)));
            Assert.Equal(0x01020304, 0x01020304.HostToNetworkOrder().NetworkToHostOrder());
            Assert.Equal(1.5f, 1.5f.ReverseBytes().ReverseBytes());
            var bytes = new byte[] { 1, 2, 3 };
            BitUtils.ReverseBytes(ref bytes);
            Assert.Equal(new byte[] { 3, 2, 1 }, bytes);
            // 0xF0 has four bits set, -1 has all 32, and 0xFF00 has 8.
            Assert.Equal(4, 0xF0.BitCount3());
            Assert.Equal(32, (-1).BitCount4());
            Assert.Equal(8u, 0xFF00u.BitCount4());
        }

        [Fact]
        public void HexText()
        {
            Assert.Equal("0aff", new byte[] { 0x0A, 0xFF }.ToHexString());
            Assert.Equal("0AFF", new byte[] { 0x0A, 0xFF }.ToHexString(true));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, ByteArrayHelper.FromHex("0aFF"));
            Assert.True(new byte[] { 1, 2 }.ContentEquals(new byte[] { 1, 2 }));
            Assert.False(new byte[] { 1, 2 }.ContentEquals(new byte[] { 1, 3 }));
            // A null array is not content-equal even to null.
            Assert.False(((byte[])null).ContentEquals(null));
        }

        [Fact]
        public void HashesOfBytesStringsAndFiles()
        {
            const string md5Abc = "900150983cd24fb0d6963f7d28e17f72";
            const string sha1Abc = "a9993e364706816aba3e25717850c26c9cd0d89d";
            Assert.Equal(md5Abc, HashHelper.ComputeMD5(Encoding.ASCII.GetBytes("abc")).ToHexString());
            // The UTF-8 string helper returns upper-case hex, while ToHexString with no argument
            // gives lower case.
            Assert.Equal(md5Abc.ToUpperInvariant(), HashHelper.ComputeUTF8StrMD5("abc"));
            Assert.Equal(sha1Abc, HashHelper.ComputeSHA1("abc", Encoding.UTF8, false));
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "abc");
                Assert.Equal(md5Abc, HashHelper.ComputeFileMD5(file, false));
                // The last argument picks the case: false gives lower, true gives upper.
                Assert.Equal(sha1Abc.ToUpperInvariant(), HashHelper.ComputeFileSHA1(file, true));
                using (var stream = File.OpenRead(file))
                    Assert.Equal(md5Abc, HashHelper.ComputeMD5(stream).ToHexString());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
