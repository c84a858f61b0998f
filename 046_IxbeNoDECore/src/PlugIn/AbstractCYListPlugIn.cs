/*
 * Serializable list plug-in base with only an empty public constructor; unlike the bill, form and
 * report bases, it adds no PreOpenForm check.
 */
using System;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;

namespace IxbeNo.DE.Core.PlugIn
{
    [Serializable]
    public class AbstractCYListPlugIn : AbstractListPlugIn
    {
        public AbstractCYListPlugIn()
        {
        }
    }
}
