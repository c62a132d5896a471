/*
 * Builds three case-insensitive lookups from English number words to their int values, all derived
 * from the shared Units, Tens and OrdinalUnits tables. Each property fills its static field on the
 * first read and returns that same dictionary on every later read, so all callers share one
 * instance. Tens keeps empty strings at indices 0 and 1 so that an index times ten is the value of
 * its word, which is why every loop over Tens starts at 2.
 */
using System;
using System.Collections.Generic;

namespace Symenex.IQ.Build.Numbering
{
    /// <summary>
    /// Number words with their values: cardinals ("one" to "ninety-nine", "hundred", "thousand",
    /// ...), dashed cardinals ("twenty-one") and ordinals ("first" to "ninety-ninth"). Keys match
    /// in any case.
    /// </summary>
    public partial class NumberingFactory
    {
        /// <summary>
        /// The index is the value, e.g. Units[7] is "seven" for 7; the loops below rely on this
        /// when they store the index as the value.
        /// </summary>
        private static readonly string[] Units =
        {
            "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten",
            "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen"
        };

        private static readonly string[] Tens = { "", "", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

        /// <summary>
        /// Parallel to Units, so OrdinalUnits[i] is the ordinal of Units[i] and can be paired with
        /// the same tens word.
        /// </summary>
        private static readonly string[] OrdinalUnits =
        {
            "zeroth", "first", "second", "third", "fourth", "fifth", "sixth", "seventh", "eighth", "ninth", "tenth",
            "eleventh", "twelfth", "thirteenth", "fourteenth", "fifteenth", "sixteenth", "seventeenth", "eighteenth", "nineteenth"
        };

        private static Dictionary<string, int> _dictionaryCardinalNumeric;
        private static Dictionary<string, int> _dictionaryCardinalDashed;
        private static Dictionary<string, int> _dictionaryOrdinal;

        /// <summary>Single-word cardinals: "one" to "nineteen", the tens, "hundred" and up.</summary>
        public static Dictionary<string, int> DictionaryCardinalNumeric
        {
            get
            {
                if (_dictionaryCardinalNumeric == null)
                {
                    var dictionary = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < Units.Length; i++)
                    {
                        // Starts at 0, so "zero" maps to 0 as well as "one" to "nineteen" mapping
                        // to 1 to 19.
                        dictionary[Units[i]] = i;
                    }
                    for (int i = 2; i < Tens.Length; i++)
                    {
                        dictionary[Tens[i]] = i * 10;
                    }
                    // Scale words are single entries; billion, 1,000,000,000, still fits in an
                    // int.
                    dictionary["hundred"] = 100;
                    dictionary["thousand"] = 1000;
                    dictionary["million"] = 1000000;
                    dictionary["billion"] = 1000000000;
                    // The field is assigned only once the dictionary is full, so later reads skip
                    // the build.
                    _dictionaryCardinalNumeric = dictionary;
                }
                return _dictionaryCardinalNumeric;
            }
        }

        /// <summary>Hyphenated cardinals from "twenty-one" to "ninety-nine".</summary>
        public static Dictionary<string, int> DictionaryCardinalDashed
        {
            get
            {
                if (_dictionaryCardinalDashed == null)
                {
                    var dictionary = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                    for (int ten = 2; ten < Tens.Length; ten++)
                    {
                        for (int unit = 1; unit < 10; unit++)
                        {
                            // Units starts at 1 here, so no "twenty-zero" key is made; for ten = 4
                            // and unit = 2 the key is "forty-two" with value 42.
                            dictionary[Tens[ten] + "-" + Units[unit]] = ten * 10 + unit;
                        }
                    }
                    _dictionaryCardinalDashed = dictionary;
                }
                return _dictionaryCardinalDashed;
            }
        }

        /// <summary>Ordinals from "first" to "ninety-ninth", plus "hundredth" and "thousandth".</summary>
        public static Dictionary<string, int> DictionaryOrdinal
        {
            get
            {
                if (_dictionaryOrdinal == null)
                {
                    var dictionary = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                    // Starts at 1, so "zeroth" gets no entry.
                    for (int i = 1; i < OrdinalUnits.Length; i++)
                    {
                        dictionary[OrdinalUnits[i]] = i;
                    }
                    for (int ten = 2; ten < Tens.Length; ten++)
                    {
                        // "twenty" gives "twentieth".
                        dictionary[Tens[ten].Substring(0, Tens[ten].Length - 1) + "ieth"] = ten * 10;
                        // Dashed ordinals keep the cardinal tens word and take the ordinal unit,
                        // e.g. ten = 9 and unit = 9 give "ninety-ninth" for 99.
                        for (int unit = 1; unit < 10; unit++)
                        {
                            dictionary[Tens[ten] + "-" + OrdinalUnits[unit]] = ten * 10 + unit;
                        }
                    }
                    // Only these two scale ordinals are added, so "millionth" and "billionth" have
                    // no entry.
                    dictionary["hundredth"] = 100;
                    dictionary["thousandth"] = 1000;
                    _dictionaryOrdinal = dictionary;
                }
                return _dictionaryOrdinal;
            }
        }
    }
}
