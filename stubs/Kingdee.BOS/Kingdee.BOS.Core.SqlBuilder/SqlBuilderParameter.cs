// Stand-in for the host platform: what a query SQL builder is asked for: the form and the keys of
// the fields to select.
using System.Collections.Generic;

namespace Kingdee.BOS.Core.SqlBuilder
{
    public class SqlBuilderParameter
    {
        public SqlBuilderParameter()
        {
            SelectFieldKeys = new List<string>();
        }

        public string FormId { get; set; }
        public List<string> SelectFieldKeys { get; set; }
    }
}
