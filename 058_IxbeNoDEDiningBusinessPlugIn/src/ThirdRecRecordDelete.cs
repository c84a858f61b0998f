/*
 * After the operation's transaction ends, marks the third-party payment source data behind each
 * processed record as reconciled. OnPreparePropertys makes the org, shop date and settlement type
 * load with the entities. EndOperationTransaction then builds three updates per entity. WeChat and
 * Alipay original-list rows that match the org, date and payment method get fcheckstatus '1'. POS
 * bills of that shop and day that have a balance line of that settlement type get FTHIRDRECSTATUS
 * '1'.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 第三方支付对账记录单删除插件
    /// 操作，单据列表--DE_TALNOVEL_ThirdRecRecord 第三方支付对账记录单--BackDelete 反删除
    /// </summary>
    [Description("第三方支付对账记录单删除插件")]
    public class ThirdRecRecordDelete : AbstractOperationServicePlugIn
    {
        #region method
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            // These fields are read back below as OrgId_id, FShopDate and FSettleType_id, and
            // requesting them here makes the loaded entities carry those values.
            e.FieldKeys.Add("FORGID");
            e.FieldKeys.Add("FSHOPDATE");
            e.FieldKeys.Add("FSETTLETYPE");
        }

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);

            List<SqlObject> sqlList = new List<SqlObject>();
            string strSql = "";
            // Dates are written as yyyy-MM-dd, so only the day part is matched against FDATE and
            // SHOPDAY.
            foreach (var obj in e.DataEntitys)
            {
                //销售渠道维度改动，关联的是和平台
                strSql = $@"/*dialect*/ update T_TALNOVEL_WeChatOriginalList set fcheckstatus='1'  where FORGID={Convert.ToInt32(obj["OrgId_id"])} and FDATE='{Convert.ToDateTime(obj["FShopDate"]).ToString("yyyy-MM-dd")}' and FPAYMENTMETHOD={Convert.ToInt32(obj["FSettleType_id"])};
                     update T_TALNOVEL_AlipayOriginalList set fcheckstatus='1'  where FORGID={Convert.ToInt32(obj["OrgId_id"])} and FDATE='{Convert.ToDateTime(obj["FShopDate"]).ToString("yyyy-MM-dd")}' and FPAYMENTMETHOD={Convert.ToInt32(obj["FSettleType_id"])};
                     update POS_BILLInfo   set  FTHIRDRECSTATUS = '1'  from POS_BILLInfo a 
                     inner join POS_BILLBALANCE  b  ON a.BILLID=b.BILLID AND a.FSHOPID = b.FSHOPID    
                    where a.FSHOPID = {Convert.ToInt32(obj["OrgId_id"])} AND a.SHOPDAY = '{Convert.ToDateTime(obj["FShopDate"]).ToString("yyyy-MM-dd")}' and b.FBLNCTYPEID={Convert.ToInt32(obj["FSettleType_id"])};";

                // The values are embedded in the statement text, so the parameter list stays
                // empty.
                SqlObject sqlObj = new SqlObject(strSql, new List<SqlParam>());
                sqlList.Add(sqlObj);
            }
            // With no entities nothing is sent; otherwise the statements of all entities run in
            // one batch.
            if (sqlList.Count > 0)
            {
                DBUtils.ExecuteBatch(Context, sqlList);
            }
        }

        #endregion
    }
}
