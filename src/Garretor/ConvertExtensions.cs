/*
 * Packing helpers between driver words and either bools or text, all in low-first order. Bit 0 of
 * a word becomes the first bool, and the low byte becomes the first byte.
 */
using System.Linq;
using System.Text;

namespace Garretor
{
    internal static class ConvertExtensions
    {
        /// <summary>
        /// 每个字拆成16个布尔值,低位在前
        /// </summary>
        public static bool[] ToBools(this short[] values)
        {
            return values.SelectMany(value => Enumerable.Range(0, 16).Select(bit => (value & (1 << bit)) != 0)).ToArray();
        }

        /// <summary>
        /// 每16个布尔值合成一个字,低位在前,最后一个字不足的位补false
        /// </summary>
        public static short[] ToShorts(this bool[] values)
        {
            // Rounds up: 20 bools need (20+15)/16 = 2 words, and bool 17 sets bit 1 of word 1.
            var shorts = new short[(values.Length + 15) / 16];
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i])
                {
                    shorts[i / 16] |= (short)(1 << (i % 16));
                }
            }
            return shorts;
        }

        /// <summary>
        /// 字符串按编码转成字节,每两个字节一个字,低字节在前
        /// </summary>
        public static short[] GetShorts(this string str, Encoding encoding)
        {
            var bytes = encoding.GetBytes(str);
            var shorts = new short[(bytes.Length + 1) / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Even indexes fill the low byte and odd ones the high byte, so "AB" in ASCII
                // gives 0x4241. With an odd byte count the last high byte stays 0.
                shorts[i / 2] |= (short)(bytes[i] << (i % 2 * 8));
            }
            return shorts;
        }

        /// <summary>
        /// 每个字拆成两个字节,低字节在前,再按编码转成字符串
        /// </summary>
        public static string GetString(this short[] values, Encoding encoding, bool isTrimEnd, char trimChar)
        {
            var bytes = values.SelectMany(value => new[] { (byte)value, (byte)(value >> 8) }).ToArray();
            var str = encoding.GetString(bytes);
            // Only trailing trimChar is removed; leading and inner ones stay.
            return isTrimEnd ? str.TrimEnd(trimChar) : str;
        }
    }
}
