/*
 * Collects, for one stock organization and one day, count queries for seven kinds of store
 * documents, and runs such a query. GetCheckBill passes each document's two settings keys, display
 * name and SQL to GetStockParameter. GetStockParameter reads the organization's
 * JALMEREN_StockParameter profile and adds the name and SQL to a shared dictionary only when that
 * document is switched on and its configured check mode equals checkType. ExistBill turns a
 * query's count into a boolean.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.STK;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.SCM.ServicePlugIn.StockCountInput
{
    /// <summary>
    /// 其他单据校验
    /// </summary>
    public class OtherBillsValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
        }

        /// <summary>
        /// Returns a map from bill display name to a count query. Each query counts documents with
        /// FDocumentStatus 'C' for orgId on date, and the date is written with ToShortDateString in
        /// the current culture's short pattern. The map is empty when no document is enabled with a
        /// matching mode.
        /// </summary>
        protected Dictionary<string, string> GetCheckBill(long orgId, DateTime date, string checkType)
        {
            // Passed by ref to every GetStockParameter call so each call can add to it; the seven
            // bill names differ, so Add never meets a duplicate key.
            Dictionary<string, string> dicCheck = new Dictionary<string, string>();
            //门店收货单
            this.GetStockParameter(ref dicCheck, checkType, orgId, "FchkAllotReceipt", "FcbAllotReceipt", "门店收货单"
                , string.Format(" select count(*) from T_SCMS_ALLOTRECEIPT where FDocumentStatus='C' and FStockOrgId={0} and FDate='{1}' ", orgId, date.ToShortDateString()));
            //直接调拨单的单据
            this.GetStockParameter(ref dicCheck, checkType, orgId, "FChkTransferDirect", "FcbTransferDirect", "直接调拨单"
                , string.Format(" select count(*) from T_STK_STKTRANSFERIN where FDocumentStatus='C' and FObjectTypeID='STK_TransferDirect' and FStockOrgId={0} and FDate='{1}' ", orgId, date.ToShortDateString()));
            //分步式调入单
            this.GetStockParameter(ref dicCheck, checkType, orgId, "FchkTransFerin", "FcbTransFerin", "分步式调入单"
                , string.Format(" select count(*) from T_STK_STKTRANSFERIN where FDocumentStatus='C' and FObjectTypeID='STK_TRANSFERIN' and FStockOrgId={0} and FDate='{1}' ", orgId, date.ToShortDateString()));
            //分步式调出单
            this.GetStockParameter(ref dicCheck, checkType, orgId, "FchkTransFerout", "FcbTransFerout", "分步式调出单"
                , string.Format(" select count(*) from T_STK_STKTRANSFEROUT where FDocumentStatus='C' and FObjectTypeID='STK_TRANSFEROUT' and FStockOrgId={0} and FDate='{1}' ", orgId, date.ToShortDateString()));
            //报损出库单
            this.GetStockParameter(ref dicCheck, checkType, orgId, "FchkDamageOutStock", "FcbDamageOutStock", "报损出库单"
                , string.Format(" select count(*) from T_SCMH_DamageOutStock where FDocumentStatus='C' and FStockOrgId={0} and FDate='{1}' ", orgId, date.ToShortDateString()));
            //食品报损单
            this.GetStockParameter(ref dicCheck, checkType, orgId, "FchkFoodDamage", "FcbFoodDamage", "食品报损单"
                , string.Format(" select count(*) from T_TALNOVEL_FOODDAMAGE where FDocumentStatus='C' and FOrgId={0} and FDate='{1}' ", orgId, date.ToShortDateString()));
            //食品销售清单
            this.GetStockParameter(ref dicCheck, checkType, orgId, "FchkPOSSalesBill", "FcbPOSSalesBill", "食品销售清单"
                , string.Format(" select count(*) from T_TALNOVEL_POSSalesBill where FDocumentStatus='C' and FOrgId={0} and FBusinessDate='{1}' ", orgId, date.ToShortDateString()));

            return dicCheck;
        }
        /// <summary>
        /// 根据配置添加检查语句
        /// </summary>
        /// <param name="dicCheck"></param>
        /// <param name="checkType"></param>
        /// <param name="orgId"></param>
        /// <param name="chkKey"></param>
        /// <param name="cbKey"></param>
        /// <param name="billName"></param>
        /// <param name="sql"></param>
        private void GetStockParameter(ref Dictionary<string, string> dicCheck, string checkType, long orgId, string chkKey, string cbKey, string billName, string sql)
        {
            ICommonService service = ServiceFactory.GetLocalService<ICommonService>();
            //是否校验该单据
            string chkPickMtr = service.GetSystemProfile(this.Context, orgId, "JALMEREN_StockParameter", chkKey, false).ToString();
            // The enable flag is read with a default of false and compared case-insensitively with
            // "true", so a stored True or true both enable the check and a missing setting leaves
            // it off.
            if (StringUtils.EqualsIgnoreCase(chkPickMtr, "true"))
            {
                //校验方式
                string pickType = service.GetSystemProfile(this.Context, orgId, "JALMEREN_StockParameter", cbKey, "1").ToString();
                // The mode setting defaults to "1" when absent, so when checkType is "1" an
                // enabled document with no mode set is still included; the match is an exact
                // string compare.
                if (pickType == checkType)
                {
                    dicCheck.Add(billName, sql);
                }
            }
        }
        /// <summary>
        /// 单据是否存在
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        protected bool ExistBill(Context ctx, string sql)
        {
            // Runs the query as a scalar with 0 as the fallback, so a positive count such as 3
            // gives true and zero gives false.
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0) > 0;
        }
    }
}
