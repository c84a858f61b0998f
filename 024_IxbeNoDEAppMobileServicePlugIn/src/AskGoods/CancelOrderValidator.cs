/*
 * Blocks cancelling a store goods-request bill once it has been pushed to a downstream bill. For
 * each bill it checks four link tables in order: request summary, delivery out-stock, purchase
 * order and refund application. A link is a row whose FSBILLID is the bill's Id and whose source
 * table is the request entry table. The first hit adds an error naming that downstream bill and
 * stops the checks for that bill, so each bill gets at most one error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Kingdee.BOS.App;
using Kingdee.BOS.Core.Validation;

using Kingdee.BOS.Log;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS;
using IxbeNo.DE.SCM.Common.Core;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.App.Data;


namespace IxbeNo.DE.App.Mobile.ServicePlugIn.AskGoods
{
    /// <summary>
    /// 门店要货申请单取消订单服务端校验器
    /// </summary>
    [Description("门店要货申请单-取消订单操作校验")]
    public class CancelOrderValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            if (null == dataEntities || dataEntities.Length <= 0)
            {
                return;
            }

            foreach (var e in dataEntities)
            {
                // The list is rebuilt for every bill. Item1 is the link table, Item2 the bill name
                // shown in the message, and Item3 is passed into the error info ahead of the
                // message.
                List<Tuple<string, string, string>> dlc = new List<Tuple<string, string, string>>();
                dlc.Add(new Tuple<string, string, string>("T_SCMH_ApplyGoolsSumEntry_LK", "门店要货申请汇总", "1"));
                dlc.Add(new Tuple<string, string, string>("T_SAL_OUTSTOCKENTRY_LK", "配送出库单", "2"));
                dlc.Add(new Tuple<string, string, string>("t_PUR_POOrderEntry_lk", "采购订单", "3"));
                dlc.Add(new Tuple<string, string, string>("T_SCMS_RefundApplyEntry_LK", "退款申请单", "4"));
                foreach (var dltA in dlc)
                {
                    // The table name is formatted into the SQL from the fixed list, while the bill
                    // Id goes in as an Int64 parameter. ExecuteScalar falls back to the default 0
                    // when no row is found, so er > 0 means a link exists.
                    string sql = String.Format(@"SELECT 1 FROM {0} Where FSBILLID=@FID and FSTABLENAME='T_SCMS_ApplyGoolsEntry'", dltA.Item1);
                    Kingdee.BOS.SqlParam param = new Kingdee.BOS.SqlParam("@FID", KDDbType.Int64, Convert.ToInt64(e["Id"]));
                    int er = Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<int>(ctx, sql, 0, param);
                    if (er > 0)
                    {
                        var msg = String.Format(@"单据编号为“{0}”的门店要货申请单，要货申请单已下推{1}，不允许取消订单", e.BillNo, dltA.Item2);
                        ValidationErrorInfo info = new ValidationErrorInfo("", Convert.ToString(e["Id"]), e.DataEntityIndex, e.RowIndex, dltA.Item3, msg, "", ErrorLevel.Error);
                        validateContext.AddError(e, info);
                        // Stops at the first downstream bill found, so later link tables are not
                        // queried for this bill.
                        break;
                    }
                }
            }
        }
    }
}
