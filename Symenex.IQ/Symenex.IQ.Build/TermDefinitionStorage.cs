using System;
using System.Data;
using System.IO;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// The user data file: the user's side filters (custom lists), the defined-term formats the
    /// user saved, and the user's properties.
    /// </summary>
    public partial class TermDefinitionStorage : DataSet
    {
        public static FileInfo USER_DATA_STORAGE_FILE { get { throw new NotImplementedException(); } }

        public SideFilterDataTable SideFilter { get; private set; }
        public TermDefinitionDataTable TermDefinition { get; private set; }

        public static TermDefinitionStorage LoadFromDisk() { throw new NotImplementedException(); }
        public void Save() { throw new NotImplementedException(); }
        public void SetProperty(string name, string value) { throw new NotImplementedException(); }

        public partial class SideFilterDataTable : DataTable
        {
            public SideFilterRow AddSideFilterRow(Guid id, string filterType, string tag, string triggerCollectionType,
                string t0, string t1, string t2, string t3, string t4, string t5, string t6)
            { throw new NotImplementedException(); }
        }

        public partial class TermDefinitionDataTable : DataTable
        {
            public TermDefinitionRow AddTermDefinitionRow(Guid id, bool fullCapitalization, bool bold, bool italic, bool underlined,
                string enclosingBrackets, string enclosingQuotes)
            { throw new NotImplementedException(); }
        }

        public partial class SideFilterRow : DataRow
        {
            internal SideFilterRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public partial class TermDefinitionRow : DataRow
        {
            internal TermDefinitionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public bool FullCapitalization { get; set; }
            public bool Bold { get; set; }
            public bool Italic { get; set; }
            public bool Underlined { get; set; }
            public string EnclosingBrackets { get; set; }
            public string EnclosingQuotes { get; set; }
        }
    }
}
