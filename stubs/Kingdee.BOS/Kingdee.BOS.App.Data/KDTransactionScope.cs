// Stand-in for the host platform: the host's transaction scope. An ambient System.Transactions
// scope: the host database connections DBUtils opens inside it enlist in it, so the statements
// run in it are committed together on Complete and rolled back otherwise.
using System;
using System.Transactions;

namespace Kingdee.BOS.App.Data
{
    public class KDTransactionScope : CommonTransactionScope
    {
        private readonly TransactionScope scope;

        public KDTransactionScope() : this(TransactionScopeOption.Required)
        {
        }

        public KDTransactionScope(TransactionScopeOption scopeOption)
        {
            scope = new TransactionScope(scopeOption);
        }

        public override void Complete()
        {
            scope.Complete();
        }

        public override void Dispose()
        {
            scope.Dispose();
        }
    }
}
