/*
 * Maps key names to colours for door indicators and gives two-letter codes for key labels. Listed
 * names use fixed colours regardless of case. Any other name is hashed to one of five palette
 * colours, so the same name always gets the same colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Doors
{
    public static class KeyColors
    {
        private static readonly Color Amber   = new(1.00f, 0.76f, 0.10f);
        private static readonly Color Pink    = new(1.00f, 0.45f, 0.75f);
        private static readonly Color Magenta = new(0.90f, 0.20f, 0.90f);
        private static readonly Color Violet  = new(0.62f, 0.38f, 1.00f);
        private static readonly Color White   = new(0.92f, 0.94f, 1.00f);

        private static readonly Color[] Palette = { Amber, Pink, Magenta, Violet, White };

        private static readonly Dictionary<string, Color> Named = new(StringComparer.OrdinalIgnoreCase)
        {
            { "SECRET",      Violet },
            { "BOSS_SHORT",  Pink   },
            { "BOSS 1",      Amber  },
            { "BOSS 2",      Magenta},
            { "HUB_SHORTCUT", new Color(0.020f, 0.020f, 0.030f) },
        };

        public static Color Get(string keyName)
        {
            // Null or empty names fall back to the first palette colour.
            if (string.IsNullOrEmpty(keyName)) return Amber;
            if (Named.TryGetValue(keyName, out var c)) return c;

            // Character hash with seed 23 and multiplier 31. Its absolute value modulo the palette
            // length picks the colour.
            int hash = 23;
            foreach (char ch in keyName) hash = hash * 31 + ch;
            return Palette[Mathf.Abs(hash) % Palette.Length];
        }

        /// <summary>Two-letter uppercase code for the mod keycap: initial of each word,
        /// e.g. "SECRET" → "SE", "BOSS_SHORT" → "BS".</summary>
        public static string ShortCode(string keyName)
        {
            if (string.IsNullOrEmpty(keyName)) return "??";
            // Example: "BOSS 1" splits into BOSS and 1, giving "B1". A single word such as
            // "SECRET" falls through to its first two letters, uppercased.
            var parts = keyName.Split('_', ' ', '-');
            if (parts.Length >= 2 && parts[0].Length > 0 && parts[1].Length > 0)
                return $"{char.ToUpperInvariant(parts[0][0])}{char.ToUpperInvariant(parts[1][0])}";
            return keyName.Substring(0, Mathf.Min(keyName.Length, 2)).ToUpperInvariant();
        }
    }
}
