using System.Data;

namespace Symenex.IQ.Build
{
    public partial class TermDefinitionStorage : DataSet
    {
        public partial class TermDefinitionRow : DataRow
        {
            internal TermDefinitionRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}
