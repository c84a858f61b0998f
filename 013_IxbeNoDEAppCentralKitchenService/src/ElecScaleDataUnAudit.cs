/*
 * After the unaudit transaction, sets execute status '0' on the electronic-scale data rows whose
 * FID matches a processed bill's Id.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    /// <summary>
    /// 电子秤数据反审核服务插件
    /// </summary>
	[Description("电子秤数据反审核服务插件")]
    public class ElecScaleDataUnAudit : AbstractOperationServicePlugIn
    {
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // An empty batch returns early, since it would otherwise produce an empty IN list.
            if (e.DataEntitys.Count() == 0)
                return;
            var idList = e.DataEntitys.Select(p => p["Id"].ToString()).ToList();
            // Ids are joined as written, so 101 and 102 give FID in (101,102).
            string strsql = string.Format(@"update T_TALNOVEL_ElecScaleData set FExecuteStatus='0' WHERE FID in ({0}) ", string.Join(",", idList.ToArray()));
            DBUtils.Execute(this.Context, strsql);
        }
    }
}
