// Stand-in for the platform maker's standard modules: what the manufacturing convert base hands its
// plug-ins when the source bills' query is built: the rows selected and the fields to read.
using System.Collections.Generic;
using Kingdee.BOS.Core.List;

namespace IxbeNo.Core.MFG.EntityHelper.ConvertStrategies
{
    public class ConvertContext
    {
        public IEnumerable<ListSelectedRow> SelectedRows { get; set; }
        public List<string> FieldKeys { get; set; } = new List<string>();
    }
}
