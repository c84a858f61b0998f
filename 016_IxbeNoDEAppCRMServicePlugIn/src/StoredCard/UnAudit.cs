/*
 * Undoes a stored-card top-up on the member card when the top-up document is unaudited.
 * OnPreparePropertys requests the four fields that EndOperationTransaction reads. After the base
 * transaction end has run, EndOperationTransaction builds one UPDATE on T_CRM_GUESTCARD per
 * document that subtracts the document's paid principal, gift amount and points, and sends all of
 * these statements in a single batch.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.StoredCard
{
    /// <summary>
    /// 储值卡反审核时
    /// 
    /// </summary>
    [Description("储值卡反审核时操作插件")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            List<string> sqlList = new List<string>();
            #region 反审核储值卡，回退金额
            StringBuilder sbsql = null;
            // Each document yields its own statement, so two documents for the same card subtract
            // from that card twice.
            e.DataEntitys.ToList().ForEach(h =>
            {
                decimal RealFillingAmount = Convert.ToDecimal(h["RealFillingAmount"]);     //本金
                decimal PresentAmount = Convert.ToDecimal(h["PresentAmount"]);     //赠送余额
                decimal PointDecimal = Convert.ToDecimal(h["PointDecimal"]);     //积分
                int CardId = Convert.ToInt32(h["GuestCardId_Id"]);  //会员档案_ID

                sbsql = new StringBuilder();
                // The current balance drops by principal plus gift. With RealFillingAmount 100 and
                // PresentAmount 20, FCURRENTBALANCE falls by 120, FPRINCIPALBALANCE by 100 and
                // FPRESENTBALANCE by 20.
                sbsql.AppendLine(string.Format(" UPDATE T_CRM_GUESTCARD SET FCURRENTBALANCE=FCURRENTBALANCE-{0},", RealFillingAmount + PresentAmount));//余额
                sbsql.AppendLine(string.Format(" FPRINCIPALBALANCE=FPRINCIPALBALANCE-{0},", RealFillingAmount));//本金
                sbsql.AppendLine(string.Format(" FPRESENTBALANCE=FPRESENTBALANCE-{0},", PresentAmount));//赠送余额
                // The same point value is taken from the total, accumulated and usable score
                // columns alike.
                sbsql.AppendLine(string.Format(" FTOTALSCORE=FTOTALSCORE-{0},", PointDecimal));//总积分
                sbsql.AppendLine(string.Format(" FACCUMULATIVETOTALSCORE=FACCUMULATIVETOTALSCORE-{0},", PointDecimal));//累计总积分
                sbsql.AppendLine(string.Format(" FUSABLETOTALSCORE=FUSABLETOTALSCORE-{0},", PointDecimal));//可用总积分
                // Accumulated top-up and the invoice-related amount are reduced by the principal
                // only, not by the gift amount.
                sbsql.AppendLine(string.Format(" FACCUMULATIVEPREPAY=FACCUMULATIVEPREPAY-{0},", RealFillingAmount));//累积充值金额
                sbsql.AppendLine(string.Format(" FUNINVOICEDAMOUNT=FUNINVOICEDAMOUNT-{0}", RealFillingAmount));//开发票金额
                sbsql.AppendLine(string.Format(" WHERE FID={0}", CardId));
                sqlList.Add(sbsql.ToString());
            });
            // The batch size equals the number of statements, so every document's update goes out
            // in one call.
            DBUtils.ExecuteBatch(this.Context, sqlList, sqlList.Count);

            #endregion
        }
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            // These keys make the operation load the fields read in EndOperationTransaction.
            // FGuestCardId supplies the card reference whose id is read as GuestCardId_Id.
            e.FieldKeys.Add("FRealFillingAmount");//本金
            e.FieldKeys.Add("FPresentAmount");//赠送金额
            e.FieldKeys.Add("FPointDecimal");//积分
            e.FieldKeys.Add("FGuestCardId");//会员卡档案
        }
    }
}
