/*
 * Works like Enum.TryParse but also fails on numbers no member defines, so "7" fails for a
 * three-member enum.
 */
using System;

namespace Utility
{
    public static class EnumUtility
    {
        public static bool TryParse<TEnum>(string value, bool ignoreCase, out TEnum result) where TEnum : struct
        {
            return Enum.TryParse(value, ignoreCase, out result) && Enum.IsDefined(typeof(TEnum), result);
        }
    }
}
