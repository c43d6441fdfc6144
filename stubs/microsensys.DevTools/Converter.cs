// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the converters,
// written from what the program's callers need (HEX strings, ASCII, 6-bit ASCII, BCD dates, UNIX time).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace microsensys.DevTools.Converter
{
    public static class HEXString
    {
        /// <summary>"0A1B2C"</summary>
        public static string FromByteArray(byte[] bytes)
        {
            return FromByteArray(bytes, "");
        }

        /// <summary>"0A 1B 2C" with separator " "</summary>
        public static string FromByteArray(byte[] bytes, string separator)
        {
            if (bytes == null)
                return "";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i > 0 && separator != null)
                    sb.Append(separator);
                sb.Append(bytes[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>Reads "0A1B2C" and "0A 1B 2C" (any non-hex separator); throws on an odd digit count.</summary>
        public static byte[] ToByteArray(string hex)
        {
            List<byte> result = new List<byte>();
            StringBuilder digits = new StringBuilder();
            foreach (char c in hex ?? "")
            {
                if (Uri.IsHexDigit(c))
                    digits.Append(c);
                else if (digits.Length % 2 != 0)
                    throw new FormatException("Odd number of HEX digits");
            }
            if (digits.Length % 2 != 0)
                throw new FormatException("Odd number of HEX digits");
            for (int i = 0; i < digits.Length; i += 2)
                result.Add(byte.Parse(digits.ToString(i, 2), NumberStyles.HexNumber));
            return result.ToArray();
        }
    }

    public static class ASCII
    {
        public static string FromByteArray(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes);
        }

        public static byte[] ToByteArray(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }
    }

    /// <summary>
    /// 6-bit ASCII (as in ISO/IEC 15962): 4 characters in 3 bytes, most significant bits first; a 6-bit value v
    /// stands for the character v + 0x40 when v &lt; 0x20 ('@'..'_'), else for v itself (' '..'?').
    /// </summary>
    public static class ASCII_6bit
    {
        /// <summary>The characters of the bytes from index _start on (trailing bits that make no whole character are left).</summary>
        public static string ToASCIIString(byte[] _bytes, int _start)
        {
            StringBuilder sb = new StringBuilder();
            int bits = 0;
            int buffer = 0;
            for (int i = _start; i < _bytes.Length; i++)
            {
                buffer = (buffer << 8) | _bytes[i];
                bits += 8;
                while (bits >= 6)
                {
                    int value = (buffer >> (bits - 6)) & 0x3F;
                    bits -= 6;
                    sb.Append((char)(value < 0x20 ? value + 0x40 : value));
                }
                buffer &= (1 << bits) - 1;
            }
            return sb.ToString();
        }
    }

    /// <summary>BCD dates: {YY, MM, DD} and {YY, MM, DD, [WW,] HH, MM, SS}, one BCD byte each.</summary>
    public static class BCD
    {
        private static byte ToBCD(int value) { return (byte)(((value / 10) << 4) | (value % 10)); }
        private static int FromBCD(byte value) { return (value >> 4) * 10 + (value & 0x0F); }

        public static byte[] DateToArray(DateTime date)
        {
            return new byte[] { ToBCD(date.Year % 100), ToBCD(date.Month), ToBCD(date.Day) };
        }

        public static byte[] DateTimeToArray(DateTime dateTime, bool withWeekday)
        {
            List<byte> result = new List<byte>(DateToArray(dateTime));
            if (withWeekday)
                result.Add(ToBCD((int)dateTime.DayOfWeek));
            result.Add(ToBCD(dateTime.Hour));
            result.Add(ToBCD(dateTime.Minute));
            result.Add(ToBCD(dateTime.Second));
            return result.ToArray();
        }

        public static DateTime ArrayToDate(byte[] array)
        {
            return new DateTime(2000 + FromBCD(array[0]), FromBCD(array[1]), FromBCD(array[2]));
        }

        public static DateTime ArrayToDateTime(byte[] array, bool withWeekday)
        {
            int t = withWeekday ? 4 : 3;
            return ArrayToDate(array).Add(new TimeSpan(FromBCD(array[t]), FromBCD(array[t + 1]), FromBCD(array[t + 2])));
        }
    }

    /// <summary>UNIX time as 4 bytes, most significant first.</summary>
    public static class UNIXTime
    {
        public static byte[] DateTimeToUnixTimeArray(DateTime dateTime)
        {
            uint seconds = (uint)(dateTime - new DateTime(1970, 1, 1)).TotalSeconds;
            return new byte[] { (byte)(seconds >> 24), (byte)(seconds >> 16), (byte)(seconds >> 8), (byte)seconds };
        }

        public static DateTime UnixTimeArrayToDateTime(byte[] array)
        {
            uint seconds = ((uint)array[0] << 24) | ((uint)array[1] << 16) | ((uint)array[2] << 8) | array[3];
            return new DateTime(1970, 1, 1).AddSeconds(seconds);
        }
    }
}
