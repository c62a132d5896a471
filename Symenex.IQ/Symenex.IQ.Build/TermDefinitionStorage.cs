using System;
using System.Data;
using System.IO;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// The user data file: the user's side filters (custom lists), the defined-term formats the
    /// user saved, and the user's properties (such as SettingsAssistantEnabled).
    /// </summary>
    public partial class TermDefinitionStorage : DataSet
    {
        /// <summary>
        /// The environment variable that points the user data file elsewhere.
        /// </summary>
        public const string USER_DATA_ENVIRONMENT_VARIABLE = "SYMENEX_USER_DATA";

        public TermDefinitionStorage()
        {
            DataSetName = "TermDefinitionStorage";
            SideFilter = new SideFilterDataTable();
            TermDefinition = new TermDefinitionDataTable();
            Property = new DataTable("Property");
            Property.Columns.Add("Name", typeof(string));
            Property.Columns.Add("Value", typeof(string));
            Tables.Add(SideFilter);
            Tables.Add(TermDefinition);
            Tables.Add(Property);
        }

        /// <summary>
        /// The user data file: the file named by SYMENEX_USER_DATA, else UserData.xml in the
        /// user's application data folder. It is created, empty, on first use, so that callers
        /// that write only to an existing file can add to it.
        /// </summary>
        public static FileInfo USER_DATA_STORAGE_FILE
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(USER_DATA_ENVIRONMENT_VARIABLE);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Symenex", "UserData.xml");
                }
                var fileInfo = new FileInfo(path);
                if (!fileInfo.Exists)
                {
                    Directory.CreateDirectory(fileInfo.DirectoryName);
                    using (var empty = new TermDefinitionStorage())
                    {
                        empty.WriteXml(fileInfo.FullName);
                    }
                    fileInfo.Refresh();
                }
                return fileInfo;
            }
        }

        public SideFilterDataTable SideFilter { get; private set; }

        public TermDefinitionDataTable TermDefinition { get; private set; }

        /// <summary>
        /// Name/Value rows.
        /// </summary>
        public DataTable Property { get; private set; }

        /// <summary>
        /// The user data file, read.
        /// </summary>
        public static TermDefinitionStorage LoadFromDisk()
        {
            var storage = new TermDefinitionStorage();
            storage.ReadXml(USER_DATA_STORAGE_FILE.FullName);
            return storage;
        }

        /// <summary>
        /// Writes this storage to the user data file.
        /// </summary>
        public void Save()
        {
            WriteXml(USER_DATA_STORAGE_FILE.FullName);
        }

        /// <summary>
        /// Sets (or adds) the property name.
        /// </summary>
        public void SetProperty(string name, string value)
        {
            DataRow[] rows = Property.Select(string.Format("Name = '{0}'", name.Replace("'", "''")));
            if (rows.Length > 0)
            {
                rows[0]["Value"] = value;
            }
            else
            {
                Property.Rows.Add(name, value);
            }
        }

        /// <summary>
        /// The value of the property name, or null when it is not set.
        /// </summary>
        public string GetProperty(string name)
        {
            DataRow[] rows = Property.Select(string.Format("Name = '{0}'", name.Replace("'", "''")));
            return rows.Length > 0 ? rows[0]["Value"] as string : null;
        }

        /// <summary>
        /// One row a trigger: its kind (FilterType, an eSideFilterType name), its list (Tag), how
        /// the list is kept (TriggerCollectionType) and the trigger columns T0..T6.
        /// </summary>
        public partial class SideFilterDataTable : DataTable
        {
            public SideFilterDataTable() : base("SideFilter")
            {
                Columns.Add("Id", typeof(Guid));
                foreach (string name in new[] { "FilterType", "Tag", "TriggerCollectionType", "T0", "T1", "T2", "T3", "T4", "T5", "T6" })
                {
                    Columns.Add(name, typeof(string));
                }
            }

            public SideFilterRow AddSideFilterRow(Guid id, string filterType, string tag, string triggerCollectionType,
                string t0, string t1, string t2, string t3, string t4, string t5, string t6)
            {
                var row = (SideFilterRow)NewRow();
                row.ItemArray = new object[] { id, filterType, tag, triggerCollectionType, t0, t1, t2, t3, t4, t5, t6 };
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType()
            {
                return typeof(SideFilterRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SideFilterRow(builder);
            }
        }

        /// <summary>
        /// One row a defined-term format the user saved: full capitals or capitalised, bold,
        /// italic, underlined, and the brackets and quotes (each a pair, e.g. "()" and "“”",
        /// empty when none) around the term.
        /// </summary>
        public partial class TermDefinitionDataTable : DataTable
        {
            public TermDefinitionDataTable() : base("TermDefinition")
            {
                Columns.Add("Id", typeof(Guid));
                Columns.Add("FullCapitalization", typeof(bool));
                Columns.Add("Bold", typeof(bool));
                Columns.Add("Italic", typeof(bool));
                Columns.Add("Underlined", typeof(bool));
                Columns.Add("EnclosingBrackets", typeof(string));
                Columns.Add("EnclosingQuotes", typeof(string));
            }

            public TermDefinitionRow AddTermDefinitionRow(Guid id, bool fullCapitalization, bool bold, bool italic, bool underlined,
                string enclosingBrackets, string enclosingQuotes)
            {
                var row = NewTermDefinitionRow();
                row.ItemArray = new object[] { id, fullCapitalization, bold, italic, underlined, enclosingBrackets, enclosingQuotes };
                Rows.Add(row);
                return row;
            }

            /// <summary>
            /// A new row of this table, not yet added (e.g. for the settings assistant's Save).
            /// </summary>
            public TermDefinitionRow NewTermDefinitionRow()
            {
                return (TermDefinitionRow)NewRow();
            }

            /// <summary>
            /// A new row, not yet added, for a defined-term description: its casing, formatting,
            /// and its prefix and suffix split into the bracket pair and the quote pair.
            /// </summary>
            public TermDefinitionRow NewTermDefinitionRow(DescriptionIQ description)
            {
                string prefix = description.PatternPrefix;
                string suffix = description.PatternSuffix;
                string brackets = string.Empty;
                if (prefix.Length > 0 && suffix.Length > 0 && "([{".IndexOf(prefix[0]) >= 0)
                {
                    brackets = prefix.Substring(0, 1) + suffix.Substring(suffix.Length - 1);
                    prefix = prefix.Substring(1);
                    suffix = suffix.Substring(0, suffix.Length - 1);
                }
                TermDefinitionRow row = NewTermDefinitionRow();
                row.FullCapitalization = description.Uppercase;
                row.Bold = description.Bold;
                row.Italic = description.Italic;
                row.Underlined = description.Underline;
                row.EnclosingBrackets = brackets;
                row.EnclosingQuotes = prefix + suffix;
                return row;
            }

            protected override Type GetRowType()
            {
                return typeof(TermDefinitionRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TermDefinitionRow(builder);
            }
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

            public bool FullCapitalization
            {
                get { return Field<bool>("FullCapitalization"); }
                set { this["FullCapitalization"] = value; }
            }

            public bool Bold
            {
                get { return Field<bool>("Bold"); }
                set { this["Bold"] = value; }
            }

            public bool Italic
            {
                get { return Field<bool>("Italic"); }
                set { this["Italic"] = value; }
            }

            public bool Underlined
            {
                get { return Field<bool>("Underlined"); }
                set { this["Underlined"] = value; }
            }

            public string EnclosingBrackets
            {
                get { return Field<string>("EnclosingBrackets") ?? string.Empty; }
                set { this["EnclosingBrackets"] = value; }
            }

            public string EnclosingQuotes
            {
                get { return Field<string>("EnclosingQuotes") ?? string.Empty; }
                set { this["EnclosingQuotes"] = value; }
            }

            private T Field<T>(string column)
            {
                object value = this[column];
                return value == DBNull.Value ? default(T) : (T)value;
            }
        }
    }
}
