/*
 * Holds the shared connection string and three converters that rewrite product names for the scale
 * drivers. ConvertToGeorgianStrixM shifts characters in one code point range by a fixed offset,
 * then remaps some results through a table. ConvertToGeorgianCas swaps listed letters for Latin
 * ones, and ConvertToGeorgianRusCas swaps the same letters for Cyrillic ones. All three walk the
 * input one UTF-16 character at a time and copy every other character unchanged.
 */
namespace Escales
{
    using System.Text;
    using System.Collections.Generic;

    public static class Statics
    {
        /// <summary>
        /// Must be set before any database read; ScaleConnector passes it to DBContext each time it
        /// loads PLU rows.
        /// </summary>
        public static string SqlConnection { get; set; }

        /// <summary>
        /// A null input throws on Length; an empty input returns an empty string.
        /// </summary>
        public static string ConvertToGeorgianStrixM(string source_string)
        {
            StringBuilder stringBuilder = new StringBuilder();
            int charCode, delta;
            for (var i = 0; i < source_string.Length; i++)
            {
                charCode = (int)source_string[i];
                // Only codes 0x10D0 to 0x10F0 are converted. Subtracting 0xCC0 gives 1040 to 1072,
                // and the switch then moves some of those results. Example: 0x10D2 gives 1042,
                // which the switch turns into 1043; 0x10D0 gives 1040, which no case matches, so
                // 1040 is appended.
                if (charCode >= 0x10D0 && charCode <= 0x10F0)
                {
                    delta = charCode - 0xCC0;
                    // Each shifted value passes through the switch once, and a remapped value is
                    // not looked up again. So 1045 becomes 1042, even though 1042 has its own
                    // case.
                    switch (delta)
                    {
                        case 1042: { delta = 1043; break; };
                        case 1043: { delta = 1044; break; };
                        case 1044: { delta = 1045; break; };
                        case 1045: { delta = 1042; break; };
                        case 1046: { delta = 1047; break; };
                        case 1047: { delta = 1060; break; };
                        case 1049: { delta = 1050; break; };
                        case 1050: { delta = 1051; break; };
                        case 1051: { delta = 1052; break; };
                        case 1052: { delta = 1053; break; };
                        case 1053: { delta = 1054; break; };
                        case 1054: { delta = 1055; break; };
                        case 1055: { delta = 1046; break; };
                        case 1060: { delta = 1066; break; };
                        case 1061: { delta = 1068; break; };
                        case 1062: { delta = 1065; break; };
                        case 1063: { delta = 1067; break; };
                        case 1065: { delta = 1063; break; };
                        case 1066: { delta = 1062; break; };
                        case 1067: { delta = 1025; break; };
                        case 1068: { delta = 1069; break; };
                        case 1069: { delta = 1070; break; };
                        case 1070: { delta = 1061; break; };
                        case 1071: { delta = 1105; break; };
                        case 1072: { delta = 1071; break; };
                    }
                    stringBuilder.Append((char)delta);
                    continue;
                }
                // Characters outside the range are copied as they are.
                stringBuilder.Append((char)charCode);
            }
            return stringBuilder.ToString();
        }

        public static string ConvertToGeorgianCas(string source_string)
        {
            // The table is rebuilt on each call. Its keys are single characters, so each input
            // character is looked up on its own and anything not listed, such as digits, spaces or
            // Latin letters, is copied unchanged. Several letters map to capitals, for example თ
            // to T and შ to S, and ჟ and ჯ both give J.
            var dict = new Dictionary<string, string>
            {
                {"ა", "a"},
                {"ბ", "b"},
                {"გ", "g"},
                {"დ", "d"},
                {"ე", "e"},
                {"ვ", "v"},
                {"ზ", "z"},
                {"თ", "T"},
                {"ი", "i"},
                {"კ", "k"},
                {"ლ", "l"},
                {"მ", "m"},
                {"ნ", "n"},
                {"ო", "o"},
                {"პ", "p"},
                {"ჟ", "J"},
                {"რ", "r"},
                {"ს", "s"},
                {"ტ", "t"},
                {"უ", "u"},
                {"ფ", "f"},
                {"ქ", "q"},
                {"ღ", "R"},
                {"ყ", "y"},
                {"შ", "S"},
                {"ჩ", "C"},
                {"ც", "c"},
                {"ძ", "Z"},
                {"წ", "w"},
                {"ჭ", "W"},
                {"ხ", "x"},
                {"ჯ", "J"},
                {"ჰ", "h"},
            };

            string result = "";

            // Each input character adds exactly one character, so the result is as long as the
            // input; a null input throws on Length.
            for (int i = 0; i < source_string.Length; i++)
            {
                if (dict.ContainsKey(source_string[i].ToString()))
                    result += dict[source_string[i].ToString()];
                else
                    result += source_string[i].ToString();
            }

            return result;
        }

        public static string ConvertToGeorgianRusCas(string source_string)
        {
            // Same letters as ConvertToGeorgianCas, each mapped to a single Cyrillic letter
            // instead. ScaleConnector uses this converter when the CAS language is Russian.
            var dict = new Dictionary<string, string>
            {
                {"ა", "а"},
                {"ბ", "б"},
                {"გ", "г"},
                {"დ", "д"},
                {"ე", "е"},
                {"ვ", "в"},
                {"ზ", "з"},
                {"თ", "ь"},
                {"ი", "и"},
                {"კ", "к"},
                {"ლ", "л"},
                {"მ", "м"},
                {"ნ", "н"},
                {"ო", "о"},
                {"პ", "п"},
                {"ჟ", "ж"},
                {"რ", "р"},
                {"ს", "с"},
                {"ტ", "т"},
                {"უ", "у"},
                {"ფ", "ф"},
                {"ქ", "й"},
                {"ღ", "ы"},
                {"ყ", "щ"},
                {"შ", "ш"},
                {"ჩ", "ч"},
                {"ც", "ц"},
                {"ძ", "я"},
                {"წ", "ё"},
                {"ჭ", "ъ"},
                {"ხ", "х"},
                {"ჯ", "э"},
                {"ჰ", "ю"},
            };

            string result = "";

            // Unlisted characters, including Cyrillic or Latin letters already in the name, pass
            // through unchanged, so the output is as long as the input.
            for (int i = 0; i < source_string.Length; i++)
            {
                if (dict.ContainsKey(source_string[i].ToString()))
                    result += dict[source_string[i].ToString()];
                else
                    result += source_string[i].ToString();
            }

            return result;
        }

    }
}
