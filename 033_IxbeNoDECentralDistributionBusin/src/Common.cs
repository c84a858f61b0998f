/*
 * Declares Common as a subclass of DECommon in this plug-in namespace.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.FIN.App.Core;
using IxbeNo.SCM.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// Its region adds no members, so everything reached through Common is inherited from DECommon.
    /// </summary>
    public class Common : DECommon
    {
        #region 方法       
        #endregion 方法
    }
   
}
