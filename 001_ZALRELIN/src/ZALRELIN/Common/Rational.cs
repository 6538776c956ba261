/*
 * Reads a fraction from eight bytes at index, in machine byte order: a 32-bit numerator followed
 * by a 32-bit denominator.
 */
using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// 分数
    /// </summary>
    public class Rational
    {
        public int numerator = 0;
        public int denominator = 0;

        public Rational(byte[] buffer) : this(buffer, 0)
        {
        }

        public Rational(byte[] buffer, int index)
        {
            numerator = BitConverter.ToInt32(buffer, index);
            denominator = BitConverter.ToInt32(buffer, index + 4);
        }

        public double ToDouble
        {
            get
            {
                // Because the division is done in double, a zero denominator yields infinity or
                // NaN, not an exception.
                return ((double)numerator / (double)denominator);
            }
        }
    }
}
