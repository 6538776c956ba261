namespace Syromex.Multimedia
{
    public static class MediaUtils
    {
        /// <summary>
        /// The four-character code of a string, first character in the low byte: "AVC " gives
        /// 0x20435641. Characters past the fourth are ignored and missing ones count as zero.
        /// </summary>
        public static uint MakeFourCC(string fourCC)
        {
            uint code = 0;
            for (int i = 0; i < 4 && i < fourCC.Length; i++)
            {
                code |= (uint)(byte)fourCC[i] << (8 * i);
            }
            return code;
        }

        /// <summary>
        /// The characters of a four-character code, low byte first; trailing zero bytes are
        /// dropped, so 0 gives an empty string.
        /// </summary>
        public static string StringFromFourCC(uint fourCC)
        {
            char[] chars = new char[4];
            for (int i = 0; i < 4; i++)
            {
                chars[i] = (char)((fourCC >> (8 * i)) & 0xFF);
            }
            return new string(chars).TrimEnd('\0');
        }
    }
}
