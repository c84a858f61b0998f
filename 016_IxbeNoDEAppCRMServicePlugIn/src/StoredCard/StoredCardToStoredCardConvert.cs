/*
 * Guards the reversal of a stored-card bill into another stored-card bill. While source data is
 * read, every row is checked, and the whole conversion stops with an exception in three cases: the
 * receipt method has no settlement type, that type is in category 201, or the POS flow belongs to
 * a journal whose freeze funds carry unfreeze condition 2. After links are created, each target
 * bill's principal, present amount and points are added to the customer card's balances in SQL.
 * Any negative sum throws before later bills are checked.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.App.Core;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.StoredCard
{
    /// <summary>
    /// 储值卡—储值卡（冲销），单据转换插件
    /// </summary>
    [Description(" 储值卡—储值卡（冲销），单据转换插件")]
    public class StoredCardToStoredCardConvert : AbstractDECommonConvert
    {
        #region 变量
        // 记录源单的客户卡ID
        private long lGuestCardID;
        protected const String CRM_CARDJOURNALACCOUNT = "CRM_CARDJOURNALACCOUNT";
        #endregion

        /// <summary>
        /// Static, so one service object is shared by all instances of this plug-in.
        /// </summary>
        private static DEConvertService deConvertService = new DEConvertService();

        public override void OnGetSourceData(GetSourceDataEventArgs e)
        {
            base.OnGetSourceData(e);

            DynamicObjectCollection SourceData = e.SourceData;
            // Every source row is checked; the balance check in OnAfterCreateLink takes the card of
            // each reversal bill from that bill.
            foreach (DynamicObject sourceRow in SourceData)
            {
                //获取结算类型
                int FReceiptId = Convert.ToInt32(sourceRow["FReceiptId"]);
                DynamicObject settleType = deConvertService.GetSettleTypeInfoById(this.Context, FReceiptId);
                if (settleType == null)
                {
                    throw new KDException("", ResManager.LoadKDString("未找到收款方式对应的结算类型", "016025000000426", SubSystemType.CRM));
                }
                //充值券
                if (Convert.ToInt32(settleType["FSETTLECATEGORY"]) == 201)
                {
                    throw new KDException("", ResManager.LoadKDString("充值券不可以下推冲销", "016025000000427", SubSystemType.CRM));
                }
                //判断参与分月返还的单据冲销逻辑             
                string PosFlowId = string.Empty;
                PosFlowId = Convert.ToString(sourceRow["FPosFlowId"]);
                // An empty FPosFlowId skips the freeze-funds check entirely.
                if (!string.IsNullOrEmpty(PosFlowId))
                {
                    // Freeze-fund rows are grouped by bill and condition before the left join, and
                    // the journal is filtered by this POS flow and a fixed bill type ID.
                    string sql = @"/*dialect*/ select a.FUNFREEZECONDITION from T_CRM_CARDJOURNALACCOUNT cf left join (select FSTOREBILLFID,FUNFREEZECONDITION from T_CRM_CARDFREEZEFUNDS group by FSTOREBILLFID,FUNFREEZECONDITION) a on a.FSTOREBILLFID=cf.FID where FPOSFLOWID=@FPOSFLOWID and FBILLTYPEID='f3d3e2e688c441abb293c80a83666f76'";
                    string FUNFREEZECONDITION = DBUtils.ExecuteScalar(base.Context, sql, "", new SqlParam("@FPOSFLOWID", KDDbType.String, PosFlowId));
                    // Only the first value returned is examined, and only the exact text 2 blocks
                    // the reversal.
                    if (FUNFREEZECONDITION == "2")
                    {
                        throw new KDException("", "此单参与分月返还活动,不允许冲销!");
                    }
                }
            }
        }

        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);

            decimal dRealFillAmt = new decimal(0);
            decimal dPrefAmt = new decimal(0);
            decimal dPrefScore = new decimal(0);
            long lUseOrgID = 0;
            StringBuilder strBuilder = new StringBuilder();


            //获取本次缴费产生的金额信息
            ExtendedDataEntity[] billHeads = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            // Each bill is checked on its own. The values above are overwritten per bill, and
            // lGuestCardID is left holding the last bill's card.
            foreach (ExtendedDataEntity item in billHeads)
            {
                DynamicObject dataEntity = item.DataEntity;
                dRealFillAmt = Convert.ToDecimal(dataEntity["RealFillingAmount"]);
                dPrefAmt = Convert.ToDecimal(dataEntity["PresentAmount"]);
                dPrefScore = Convert.ToDecimal(dataEntity["PointDecimal"]);
                lUseOrgID = Convert.ToInt64(dataEntity["OrgID_Id"]);
                lGuestCardID = Convert.ToInt64(dataEntity["GuestCardId_Id"]);

                // No row comes back when the card is neither used by nor issued to the bill's
                // organization, and in that case the bill passes unchecked.
                DynamicObjectCollection dataTotalAmount = GetData(dRealFillAmt, dPrefAmt, dPrefScore, lGuestCardID, lUseOrgID);
                if (dataTotalAmount.Count > 0)
                {
                    // GetData returns three columns in order: the principal sum, the
                    // present-amount sum and the points sum. All three are tested before throwing,
                    // so one message lists every failing balance of that bill.
                    if (Convert.ToDecimal(dataTotalAmount[0][0]) < 0)
                    {
                        strBuilder.AppendLine(ResManager.LoadKDString("冲销本金金额不能大于当前本金金额余额", "016025000000423", SubSystemType.CRM));
                    }
                    if (Convert.ToDecimal(dataTotalAmount[0][1]) < 0)
                    {
                        strBuilder.AppendLine(ResManager.LoadKDString("冲销赠送金额不能大于当前赠送金额余额", "016025000000424", SubSystemType.CRM));
                    }
                    if (Convert.ToDecimal(dataTotalAmount[0][2]) < 0)
                    {
                        strBuilder.AppendLine(ResManager.LoadKDString("冲销赠送积分不能大于当前赠送积分余额", "016025000000425", SubSystemType.CRM));
                    }
                    if (strBuilder.Length > 0)
                    {
                        throw new KDException("", strBuilder.ToString());
                    }

                    strBuilder.Clear();
                }
            }
        }

        /// <summary>
        ///  获取客户卡的账户金额信息
        /// </summary>
        /// <param name="dRealFillAmt">本金</param>
        /// <param name="dPrefAmt">赠送</param>
        /// <param name="dPrefScore">积分</param>
        /// <param name="lGuestCardID">客户卡ID</param>
        /// <param name="lUseOrgID">使用组织ID</param>
        /// <returns></returns>
        private DynamicObjectCollection GetData(decimal dRealFillAmt, decimal dPrefAmt, decimal dPrefScore, long lGuestCardID, long lUseOrgID)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Each column is a bill amount added to the matching card balance. For example, a bill
            // principal of -300 against a balance of 200 gives -100, which the caller rejects.
            // With several issue rows the join can return several identical rows, and the caller
            // reads only the first.
            strBuilder.AppendLine(string.Format("SELECT {0}+GC.FPRINCIPALBALANCE as FRealFillAmt ,{1}+GC.FPRESENTBALANCE as FPrefAmt,{2}+GC.FUSABLETOTALSCORE as FPrefScore ", dRealFillAmt, dPrefAmt, dPrefScore));
            strBuilder.AppendLine(" FROM T_CRM_GUESTCARD GC ");
            strBuilder.AppendLine(" LEFT JOIN T_CRM_GUESTCARD_ISSUE GCI ON GCI.FID = GC.FID ");
            // A card matches when the organization is either its use organization or one of the
            // organizations in its issue records.
            strBuilder.AppendLine(string.Format(" WHERE GC.FID = {0} AND (GC.FUSEORGID  = {1} OR GCI.FISSUEORGID = {1}) ", lGuestCardID, lUseOrgID));

            return DBUtils.ExecuteDynamicObject(this.Context, strBuilder.ToString(), null, null, CommandType.Text, null);
        }
    }
}
