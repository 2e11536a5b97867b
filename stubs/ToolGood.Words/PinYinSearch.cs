// Replacement for ToolGood.Words' PinYinSearch (package not served here): finds keywords by their text or by the first letters of their pinyin.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ToolGood.Words
{
    public class PinYinSearch
    {
        // GB2312's first level orders its characters by pinyin: each entry is the first code of a letter.
        private static readonly int[] LetterStarts =
        {
            0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8,
            0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1,
        };

        private const string Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        private const int LevelOneEnd = 0xD7F9;

        private static readonly Encoding Gb2312 = GetGb2312();

        private List<string> keywords = new List<string>();

        private List<string> firstLetters = new List<string>();

        public void SetKeywords(List<string> keywords)
        {
            this.keywords = keywords?.ToList() ?? new List<string>();
            firstLetters = this.keywords.Select(GetFirstLetters).ToList();
        }

        /// <summary>
        /// The keywords that contain <paramref name="key"/>, or whose pinyin first letters do (case-insensitive).
        /// <paramref name="allowPart"/> is taken for the caller's form; matching on first letters has no partial syllables.
        /// </summary>
        public List<string> SearchTexts(string key, bool allowPart = false)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(key))
            {
                return result;
            }
            var upperKey = key.ToUpperInvariant();
            for (var i = 0; i < keywords.Count; i++)
            {
                var text = keywords[i];
                if (text == null || result.Contains(text))
                {
                    continue;
                }
                if (text.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0 || firstLetters[i].Contains(upperKey))
                {
                    result.Add(text);
                }
            }
            return result;
        }

        private static string GetFirstLetters(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            var builder = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                builder.Append(GetFirstLetter(c));
            }
            return builder.ToString();
        }

        private static char GetFirstLetter(char c)
        {
            if (c < 0x80 || Gb2312 == null)
            {
                return char.ToUpperInvariant(c);
            }
            var bytes = Gb2312.GetBytes(new[] { c });
            if (bytes.Length != 2)
            {
                return c;
            }
            var code = bytes[0] << 8 | bytes[1];
            if (code < LetterStarts[0] || code > LevelOneEnd)
            {
                return c;
            }
            var index = LetterStarts.Length - 1;
            while (code < LetterStarts[index])
            {
                index--;
            }
            return Letters[index];
        }

        private static Encoding GetGb2312()
        {
            try
            {
                return Encoding.GetEncoding(936);
            }
            catch (Exception)
            {
                // Without the code page only the text itself and its Latin letters can match.
                return null;
            }
        }
    }
}
