// Stand-in for the host platform: what gives a new bill or entry row its fields' default values.
using System;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface IDefaultValueCalculator
    {
        void FillDefaultValues(Entity entity, DynamicObject row);
    }
}
