using System;
using System.Collections.Generic;

namespace Symenex.IQ.Build.Numbering
{
    /// <summary>
    /// Number words: cardinals ("one"), dashed cardinals ("twenty-one") and ordinals ("first").
    /// </summary>
    public partial class NumberingFactory
    {
        public static Dictionary<string, int> DictionaryCardinalNumeric { get { throw new NotImplementedException(); } }

        public static Dictionary<string, int> DictionaryCardinalDashed { get { throw new NotImplementedException(); } }

        public static Dictionary<string, int> DictionaryOrdinal { get { throw new NotImplementedException(); } }
    }
}
