// Stand-in for the host platform: the base of a service term, the check the management centre runs
// before it installs a patch; the host hands it the management centre's context.
using System;

namespace Kingdee.BOS.MC.App.ServiceValidate
{
    public abstract class AbstractServiceTerm
    {
        public Context MgtCtx { get; set; }

        public abstract ServiceTermResult Validate();
    }
}
