// Stand-in for the host platform: the default value calculator. Field defaults are set in the form
// designer; the stand-in's form descriptions declare none, so a new row keeps its type's initial
// values.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.App.Core.DefaultValueService
{
    public class DefaultValueCalculator : IDefaultValueCalculator
    {
        public void FillDefaultValues(Entity entity, DynamicObject row)
        {
        }
    }
}
