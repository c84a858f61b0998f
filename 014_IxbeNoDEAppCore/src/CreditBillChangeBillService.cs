/*
 * Fetches credit bill change rows linked to a given source bill, so callers can check whether a
 * change bill already exists.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using System;
using System.Data;

namespace IxbeNo.DE.App.Core
{
    public class CreditBillChangeBillService : ICreditBillChangeBill
    {
        /// <summary>
        /// 校验评分单变更单是否存在
        /// </summary>
        public DataTable IfHaveSRCBillNO(Context ctx, string FSRCBILLNO)
        {
            DataTable dt = new DataTable();
            string strSql = "SELECT * FROM T_CRM_CreditBillChangeBill where FSRCBILLID = @FSRCBILLID ";
            // A null number is sent as an empty string; an empty returned table means no match.
            dt = DBUtils.ExecuteDataSet(ctx, strSql, new SqlParam("@FSRCBILLID", KDDbType.String, FSRCBILLNO ?? string.Empty)).Tables[0];
            return dt;
        }
    }
}
