// Stand-in for the host platform: raised at the end of a set-status operation's transaction (audit,
// forbid ... of bills or of single rows): the bills and, for row operations, each bill key with the
// key of one of its rows.
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class EndSetStatusTransactionArgs : EndOperationTransactionArgs
    {
        public EndSetStatusTransactionArgs(DynamicObject[] dataEntitys, List<KeyValuePair<object, object>> pkEntryIds) : base(dataEntitys)
        {
            PkEntryIds = pkEntryIds ?? new List<KeyValuePair<object, object>>();
        }

        public List<KeyValuePair<object, object>> PkEntryIds { get; private set; }
    }
}
