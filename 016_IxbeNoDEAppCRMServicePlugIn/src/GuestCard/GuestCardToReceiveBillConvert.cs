/*
 * Conversion plug-in that runs after a guest card is pushed down to a receive bill. For each
 * target bill header it throws and stops the push unless the card's stored FRECEIVEAMT and the sum
 * of the source rows' REALRECAMOUNT are both above zero. It then rebuilds the receive entry so
 * that each settle type gets one row, holding that type's total real amount. The grand total is
 * written to the header.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.GuestCard
{
    [Description(" 会员卡—收款单，单据转换插件")]
    public class GuestCardToReceiveBillConvert : AbstractDECommonConvert
    {
        /// <summary>
        /// Entity keys used to read the target's receive entry and its source entry collections.
        /// </summary>
        protected const string RECEIVEBILLENTRY = "RECEIVEBILLENTRY";
        protected const string RECEIVEBILLSRCENTRY = "RECEIVEBILLSRCENTRY";

        /// <summary>
        /// 完成转换后
        /// </summary>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            var TargetDataEntities = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");

            // The proxy writes new entry rows into whatever DataObject it holds, so it is pointed
            // at each target bill before that bill's rows are built.
            DynamicFormModelProxy modeProxy = GetModelProxy(e);
            foreach (var item in TargetDataEntities)
            {
                modeProxy.DataObject = item.DataEntity;
                var entryRows = item.DataEntity[RECEIVEBILLENTRY] as DynamicObjectCollection;
                // The entry is cleared so that rows created at index i line up with entryRows[i]
                // below, starting from 0.
                if (entryRows != null && entryRows.Count > 0) { entryRows.Clear(); }
                var srcEntryRows = item.DataEntity[RECEIVEBILLSRCENTRY] as DynamicObjectCollection;

                // Only the first source row's bill id is used. With no source rows FirstOrDefault
                // gives 0, and GetReceiveAmt then returns 0 unless a card row with FID 0 exists,
                // so the push is refused.
                long FID = srcEntryRows.Select(c => Convert.ToInt64(c["SRCBILLID"])).FirstOrDefault();
                if (GetReceiveAmt(FID) <= 0)
                {
                    throw new KDException("", ResManager.LoadKDString("不满足下推条件：押金、手续费、年金不允许都为0", "016025000000407", SubSystemType.CRM, new object[0]));
                }

                decimal FTotal = srcEntryRows.Sum(c => Convert.ToDecimal(c["REALRECAMOUNT"]));
                if (FTotal <= 0)
                {
                    throw new KDException("", ResManager.LoadKDString("不满足下推条件：可下推的金额合计需要大于0。。", "016025000000408", SubSystemType.CRM, new object[0]));
                }

                // Keeps one representative row per group that the comparer, built with the
                // settle-type key, treats as equal; each becomes one target row.
                var uniqueLines = srcEntryRows.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_Id"));
                int i = 0;
                decimal tol = 0;
                foreach (var data in uniqueLines)
                {
                    // 创建新行
                    modeProxy.CreateNewEntryRow(e.TargetBusinessInfo.Entrys.
                    FirstOrDefault(c => c.EntryName.Equals(RECEIVEBILLENTRY, StringComparison.OrdinalIgnoreCase)), i);
                    // Example: source rows for type A of 100 and 50 and type B of 30 give rows of
                    // 150 and 30, and tol ends at 180.
                    decimal reamt = srcEntryRows.Where(d => d["SRCSETTLETYPEID_ID"].ToString() == data["SRCSETTLETYPEID_ID"].ToString()).Sum(d => Convert.ToDecimal(d["REALRECAMOUNT"]));
                    //目标单据结算方式字段赋值
                    entryRows[i]["SETTLETYPEID_ID"] = data["SRCSETTLETYPEID_ID"];
                    entryRows[i]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                    entryRows[i]["RECTOTALAMOUNTFOR"] = reamt;
                    entryRows[i]["SETTLERECAMOUNTFOR"] = reamt;
                    entryRows[i]["REALRECAMOUNTFOR"] = reamt;
                    tol += reamt;
                    i++;
                }
                // The header receive and real-receive amounts equal the sum written to the new
                // rows.
                modeProxy.DataObject["RECEIVEAMOUNTFOR"] = tol;
                modeProxy.DataObject["REALRECAMOUNTFOR"] = tol;
            }
        }

        #region 校验
        /// <summary>
        /// Returns the first column of the first FRECEIVEAMT row for the card, or 0 when no row
        /// matches; FID is a long, so the interpolated value is always numeric.
        /// </summary>
        private decimal GetReceiveAmt(long FID)
        {
            decimal receiveAmt = 0;
            string sql = $@" select FRECEIVEAMT from T_CRM_GUESTCARD where FID ={FID} ";
            var retData = DBUtils.ExecuteDynamicObject(this.Context, sql);
            if (retData.Count > 0)
            {
                receiveAmt = Convert.ToDecimal(retData[0][0]);
            }
            return receiveAmt;
        }
        #endregion
    }
}
