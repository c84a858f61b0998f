/*
 * After conversion, each generated target header's AdvAmount is filled with the agreement's
 * remaining advance amount. For every FBillHead entity, the code reads the agreement id, asks the
 * advance bill service for that agreement's advance info, and copies FADVAMOUNTLEFT from it.
 */
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.ReceivableNote
{
    /// <summary>
    /// 挂账账单  -- 回款单
    /// </summary>
    public class CreditBillToRecBillConvert : AbstractDECommonConvert
    {
        [Description(" 挂账账单Or回款单—回款单，单据转换插件")]
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            var extends = e.Result.FindByEntityKey("FBillHead");
            for (int i = 0; i < extends.Length; i++)
            {
                long agreeId = Convert.ToInt32((extends[i]["FAgreeId"] as DynamicObject)["Id"]);
                var agreeInfo = ServiceFactory.GetService<IAdvanceBillService>(this.Context)
                    .GetAdvanceInfo(Context,agreeId);
                // Only the first row of the returned advance info is read.
                extends[i]["AdvAmount"] = Convert.ToDecimal(agreeInfo[0]["FADVAMOUNTLEFT"]);
            }
        }
    }
}
