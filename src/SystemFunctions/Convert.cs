/*
 * Parses setting text into a bool or an unsigned integer; the integer parsers accept decimal, or
 * hex with a "0x" or "#x" prefix, and report failure through their return value instead of
 * throwing.
 */
using System;

namespace ET9300Utilities.SystemFunctions
{
    /// <summary>
    /// Convert specific functions
    /// </summary>
    public class Convert
    {
        public static bool StringToBool(string str)
        {
            if(string.IsNullOrEmpty(str))
            {
                return false;
            }
            else
            {
                // Only "true" in any letter case or "1" counts as true; any other text, such as
                // "yes", gives false.
                return str.Equals("true", StringComparison.CurrentCultureIgnoreCase) || str.Equals("1", StringComparison.CurrentCultureIgnoreCase);
            }
        }

        public static bool TryGetUint32(string str, out UInt32 val)
        {
            if (string.IsNullOrEmpty(str))
            {
                val = 0;
                return false;
            }
            else
            {
                // Surrounding spaces are removed first, so " #x1F " becomes "1F" after the prefix
                // and parses as 31; the prefix check is case sensitive, so "0X1F" goes to the
                // decimal parse and fails.
                str = str.Trim();
                if(str.StartsWith("0x"))
                {
                    return UInt32.TryParse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out val);
                }
                else if(str.StartsWith("#x"))
                {
                    return UInt32.TryParse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out val);
                }
                return UInt32.TryParse(str, out val);
            }
        }

        public static bool TryGetUint16(string str, out UInt16 val)
        {
            if (string.IsNullOrEmpty(str))
            {
                val = 0;
                return false;
            }
            else
            {
                str = str.Trim();
                if (str.StartsWith("0x"))
                {
                    return UInt16.TryParse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out val);
                }
                else if (str.StartsWith("#x"))
                {
                    return UInt16.TryParse(str.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out val);
                }
                // Values above 65535, such as "#x10000", make the parse return false with val set
                // to 0.
                return UInt16.TryParse(str, out val);
            }
        }
    }
}
