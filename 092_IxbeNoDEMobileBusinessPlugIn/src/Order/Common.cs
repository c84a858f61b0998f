/*
 * Common is a class in the Order namespace that derives from DECommon. It adds no members beyond
 * an empty parameterless constructor.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.App;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Mobile.ServiceHelper;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    public class Common : DECommon
    {
        /// <summary>
        /// Constructs the object with only the base class initialization.
        /// </summary>
        public Common()
        {
        }
    }
}
