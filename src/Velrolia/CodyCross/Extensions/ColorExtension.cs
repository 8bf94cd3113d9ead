using System;
using UnityEngine;

namespace Velrolia.CodyCross.Extensions
{
    /// <summary>
    /// Colours written in hex. The colour the methods are called on is not read.
    /// </summary>
    public static class ColorExtension
    {
        /// <summary>
        /// "#RRGGBB", opaque, or "#RRGGBBAA".
        /// </summary>
        public static Color FromHexString(this Color color, string hex)
        {
            string digits = hex.TrimStart('#');
            uint value = Convert.ToUInt32(digits, 16);
            return FromHexWithAlpha(color, digits.Length == 6 ? (value << 8) | 0xFF : value);
        }

        /// <summary>
        /// 0xRRGGBBAA, e.g. 0xFFFFFFFF for opaque white.
        /// </summary>
        public static Color FromHexWithAlpha(this Color color, uint rgba)
        {
            return new Color((rgba >> 24) / 255f, ((rgba >> 16) & 0xFF) / 255f, ((rgba >> 8) & 0xFF) / 255f, (rgba & 0xFF) / 255f);
        }
    }
}
