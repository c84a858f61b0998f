// Stand-in for the host platform: the system parameter service: an organisation's parameters of a
// parameter form, as one entity.
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Contracts
{
    public interface ISystemParameterService
    {
        DynamicObject Load(Context ctx, long orgId, long acctBookId, string parameterFormId, long acctSystemId, bool isLoadAll);
    }
}
