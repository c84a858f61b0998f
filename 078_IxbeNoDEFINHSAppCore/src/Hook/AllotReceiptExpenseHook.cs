/*
 * Works out how the expense lines on payables are split across the allot receipt lines linked to
 * them, as a hook on top of ExpenseDistribute. AutoHookCheck drives the flow. It calls
 * GetHookPayBillTempData with the invoice IDs, and GetAllocateData then reads the qualifying
 * payable expense rows and their linked receipt rows through strPayBillTempTable. The receipts
 * must share one settlement org and exchange rate type, and these must match the payable's.
 * SetAllocData then splits each payable amount by quantity or amount into SrcData and DesData,
 * which HookCheck validates. The current user's temp table data is deleted before each return of
 * AutoHookCheck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Resource;
using IxbeNo.FIN.HS.App.Core;
using IxbeNo.FIN.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Util;
using IxbeNo.FIN.App.Core;

namespace IxbeNo.DE.FIN.HS.App.Core.Hook
{
    /// <summary>
    /// Sources are payable entries read by SQL, and targets are allot receipt entries linked to
    /// them through T_AP_PAYABLEIENTRYRECEIPT.
    /// </summary>
    public class AllotReceiptExpenseHook : IxbeNo.FIN.HS.App.Core.Hook.ExpenseDistribute
    {
        /// <summary>
        /// 默认费用项目
        /// </summary>
        private long _defaultExpenseId;

        /// <summary>
        /// 分摊类型
        /// </summary>
        private int autoAllocType = (int)AllocType.ByAmount;

        /// <summary>
        /// Takes the default values 0 and 1; the integer read from the system parameter is compared
        /// against these, and any other value gives no allocation ratio.
        /// </summary>
        private enum AllocType
        {
            ByQty,
            ByAmount
        }

        /// <summary>
        /// The default expense ID is read once here and later used in the payable query as the
        /// fallback for entries whose FCOSTID is null; the business type is stored already wrapped
        /// in single quotes.
        /// </summary>
        public AllotReceiptExpenseHook(Context ctx)
            : base(ctx)
        {
            //获取默认采购费用项目ID
            _defaultExpenseId = CommonFunction.GetDefaultPurchaseExpenseID(ctx);
            this.InstockBusType = string.Format("'{0}'", "CG");
        }

        /// <summary>
        /// 点击发票核销取消的时候，要进行校验
        /// </summary>
        public override bool AutoHookCheck(Context ctx, JSONObject para)
        {
            // Returns false without calling HookCheck when the temp data or either allocation list
            // is missing, deleting the temp table data first in each case.
            if (this.ErrInfo == null)
                ErrInfo = new List<string>();
            var priceHeadIds = (IEnumerable<DynamicObject>)para.Get("invoiceInterIDs");

            bool hasTempData = GetHookPayBillTempData(priceHeadIds);
            if (!hasTempData)
            {
                //删除当前用户临时表数据
                DeleteHookPayBillToHooTempTable();
                return false;
            }

            GetAllocateData();
            if (this.SrcData == null || this.SrcData.Count == 0 ||
                this.DesData == null || this.DesData.Count == 0)
            {
                //删除当前用户临时表数据
                DeleteHookPayBillToHooTempTable();
                return false;
            }

            // The org, bill parameters and BeAuto are set only after GetAllocateData has
            // succeeded, just before HookCheck runs.
            this.AccountOrgID = this.GetFinOrgID(0);
            this.GetParaFromBill();
            this.BeAuto = false;
            bool result = this.HookCheck(ctx);
            //删除当前用户临时表数据
            DeleteHookPayBillToHooTempTable();
            return result;
        }

        /// <summary>
        /// 获取应付业务单和入库业务按单据类型+单据内码分组的数据
        /// </summary>
        /// <returns>应付业务费用信息</returns>
        private DataSet GetAllocPayableBillData()
        {
            // Selects payable expense entries that are in the temp table (matched on bill type and
            // entry ID), have business type FY, include cost, have allocation status A and have at
            // least one row in the receipt link table.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" SELECT T11.FDate as FInvDate,T11.FBillNo AS FSrcBillNo, T11.FCurrencyID AS FSrcCurrencyID,");
            strSql.AppendFormat(
                " T12.FEXCHANGERATE AS FSrcExchangeRate,T1.FEntryID AS FSrcEntryID,0 as FSrcDetailID,T13.fstockbaseqty AS FSrcQty,");
            // When FISTAXINCOST is '0' the tax-free amount is allocated, otherwise the
            // tax-inclusive amount; FAllAmountFor is always carried as well for the second
            // allocated total.
            strSql.AppendFormat(
                " case T11.FISTAXINCOST when '0' then T1.FNOTAXAMOUNTFOR else T1.FALLAMOUNTFOR end AS FSrcAmount,T1.FAllAmountFor,");
            strSql.AppendFormat(
                " T12.FEXCHANGETYPE AS FSrcExchangeRateType,T11.FSETTLEORGID AS FSrcOrgID, T11.FBillTypeID AS FSrcBillTypeID,");
            strSql.AppendFormat(
                " T1.FID AS FSrcID,isnull(T1.FCOSTID,{0}) AS FEXPENSEID \n", _defaultExpenseId);
            strSql.AppendFormat(" FROM {0} T1\n", "T_AP_PAYABLEENTRY");
            strSql.AppendFormat(" INNER JOIN {0} T13 ON T13.FEntryID=T1.FEntryID\n", "T_AP_PAYABLEENTRY_O");
            strSql.AppendFormat(" INNER JOIN {0} T11 ON T11.FID=T1.FID\n", "T_AP_PAYABLE");
            strSql.AppendFormat(" INNER JOIN {0} T12 ON T12.FID=T1.FID\n", "T_AP_PAYABLEFIN");
            strSql.AppendFormat(" INNER JOIN {0} R ON R.FBillTypeID=T11.FBillTypeID AND R.FID=T1.FEntryID \n", strPayBillTempTable);
            strSql.AppendFormat(" WHERE T11.FBusinessType='{0}' AND T1.FINCLUDECOST='1' AND T1.FALLOCATESTATUS='A' ", "FY");
            strSql.AppendFormat(" and exists(select 1 from {0} where FENTRYID=T1.FEntryID)", "T_AP_PAYABLEIENTRYRECEIPT");
            DataSet ds = DBUtils.ExecuteDataSet(Contex, strSql.ToString());
            return ds;
        }
        
        /// <summary>
        /// 根据入库明细取入库单的信息
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetStockBillData()
        {
            // Each row is one allot receipt entry linked to a payable entry in the temp table, and
            // FSrcEntryID keeps that payable entry ID so AllocToStockBill can pick the rows for
            // each payable.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("     SELECT T1.FEntryID as FSrcEntryID,T23.FSettleCurrId as FDesCurrencyID,T23.FSETTLEORGID AS FDesOrgID,T21.FOWNERID AS FSTOCKORGID,T22.FBillTypeID AS FDesBillTypeID,T2.FID AS FDesID,");

            strSql.AppendFormat(
                "     T2.FEntryID AS FDesEntryID,T21.FBaseUnitQty AS FDesQty,T2.FENTRYCOSTAMOUNT AS FDesAmount,T22.FDate,T23.FExchangeTypeId,T22.FBusinessType \n");
            strSql.AppendFormat("     FROM {0} T1\n", "T_AP_PAYABLEIENTRYRECEIPT");
            strSql.AppendFormat("     INNER JOIN {0} AP ON AP.FEntryId=T1.FEntryId \n", "T_AP_PAYABLEENTRY");
            strSql.AppendFormat("     INNER JOIN {0} R ON R.FID=AP.FEntryID \n", this.strPayBillTempTable);
            strSql.AppendFormat("     INNER JOIN {0} T2 ON T1.FALLOTRECEIPTID=T2.FID \n", "T_SCMS_ALLOTRECEIPTENTRY_F");

            strSql.AppendFormat("     INNER JOIN {0} T21 ON T21.FEntryID=T2.FEntryID \n", "T_SCMS_ALLOTRECEIPTENTRY");
            strSql.AppendFormat("     INNER JOIN {0} T22 ON T22.FID=T2.FID\n", "T_SCMS_ALLOTRECEIPT");
            strSql.AppendFormat("     INNER JOIN {0} T23 ON T23.FID=T22.FID\n", "T_SCMS_ALLOTRECEIPTFIN");
            // Keeps only receipt lines owned by an org, on PS-type receipts, whose join status is
            // not N.
            strSql.AppendFormat(
                "     WHERE T21.FOWNERTYPEID='BD_OwnerOrg' AND T22.FBusinessType in ('PS') and T2.FJOINSTATUS<>'N' ");
            DynamicObjectCollection stockBillData = DBUtils.ExecuteDynamicObject(Contex, strSql.ToString());
            return stockBillData;
        }

        /// <summary>
        /// 根据入库业务赋值钩稽类型
        /// </summary>
        /// <param name="dataDes"></param>
        private void GetHookTypeByStockBillBusType(DynamicObjectCollection dataDes)
        {
            // Any non-empty target set gives hook type 3, and an empty one leaves HookType as it
            // was.
            if (dataDes == null || dataDes.Count == 0)
                return;
            this.HookType = 3L;
        }

        /// <summary>
        /// 取分摊数据
        /// </summary>
        private void GetAllocateData()
        {
            // Each early return leaves SrcData and DesData unassigned by this method;
            // AutoHookCheck treats null or empty lists as failure.
            DataSet payBillData = GetAllocPayableBillData();
            if (payBillData == null || payBillData.Tables[0].Rows.Count == 0)
                return;

            DynamicObjectCollection stockBillData = GetStockBillData();
            if (stockBillData == null || stockBillData.Count == 0)
                return;

            GetHookTypeByStockBillBusType(stockBillData);
            // Sets AmountForDecimal to 2 as a side effect, so the rounding in SetAllocData depends
            // on this call coming first.
            bool isSameOrg = CheckSameOrgId(payBillData,stockBillData);
            if (!isSameOrg)
                return;

            GetStockFinOrg(payBillData);
            GetAutoAllocType();
            SetAllocData(payBillData, stockBillData);
        }

        /// <summary>
        /// 校验入库单的汇率类型和结算组织是否唯一，并且与应付单一致
        /// </summary>
        /// <param name="dataSrc"></param>
        /// <param name="dataDes"></param>
        /// <returns></returns>
        private bool CheckSameOrgId(DataSet dataSrc, DynamicObjectCollection dataDes)
        {
            // Grouping on exchange type and settlement org gives exactly one group only when every
            // receipt row agrees; two or more groups reject the whole set.
            var desGroups = dataDes.GroupBy(r => new
            {
                FExchangeTypeId = Convert.ToInt64(r["FExchangeTypeId"]),
                FDesOrgID = Convert.ToInt64(r["FDesOrgID"])
            }).ToList();
            if (desGroups != null && desGroups.Count > 1)
                return false;

            // Only the first payable row's exchange rate type and org are compared; the caller
            // guarantees both collections are non-empty, so the indexes are valid.
            long srcExchangeRateType = Convert.ToInt64(dataSrc.Tables[0].Rows[0]["FSrcExchangeRateType"]);
            long srcOrgId = Convert.ToInt64(dataSrc.Tables[0].Rows[0]["FSrcOrgID"]);
            this.AmountForDecimal = 2;

            long desExchangeRateType = desGroups[0].Key.FExchangeTypeId;
            long desOrgId = desGroups[0].Key.FDesOrgID;
            if (srcOrgId != desOrgId || srcExchangeRateType != desExchangeRateType)
                return false;

            return true;
        }

        /// <summary>
        /// 转换金额为负数，不能核销
        /// </summary>
        /// <param name="dataSrc"></param>
        /// <returns></returns>
        private bool CheckAmountDirect(DataSet dataSrc)
        {
            // Returns true when no payable row has a negative allocated amount or a negative total
            // amount, and false as soon as one does.
            var srcDrs = dataSrc.Tables[0].Select(" FSrcAmount<0 or FAllAmountFor<0 ");
            if (srcDrs == null || srcDrs.Length == 0)
                return true;

            return false;
        }

        /// <summary>
        /// 分摊费用赋值数据
        /// </summary>
        /// <param name="dataSrc"></param>
        /// <param name="dataDes"></param>
        private void SetAllocData(DataSet dataSrc, DynamicObjectCollection dataDes)
        {
            // The rate cache is shared by every payable row, so each foreign settlement currency
            // is looked up at most once per call.
            List<Invoice> listSrc = new List<Invoice>();
            List<StockBill> listDes = new List<StockBill>();

            // Every invoice takes the first row's exchange rate type, which CheckSameOrgId has
            // already matched to the receipts.
            long srcExchangeRateType = Convert.ToInt64(dataSrc.Tables[0].Rows[0]["FSrcExchangeRateType"]);
            Dictionary<long, decimal> convertExchageRateDic = new Dictionary<long, decimal>();

            foreach (DataRow drow in dataSrc.Tables[0].Rows)
            {
                Invoice srcInv = new Invoice();

                srcInv.SettleOrg = Convert.ToInt64(drow["FSrcOrgID"]);
                srcInv.BillType = Convert.ToString(drow["FSrcBillTypeID"]);
                srcInv.InterID = Convert.ToInt64(drow["FSrcID"]);
                srcInv.EntryID = Convert.ToInt64(drow["FSrcEntryID"]);
                srcInv.HookQty = Convert.ToDecimal(drow["FSrcQty"]);
                srcInv.HookAmount = Convert.ToDecimal(drow["FSrcAmount"]);
                srcInv.HookAPAllAmount = Convert.ToDecimal(drow["FAllAmountFor"]);

                srcInv.ExpenseId = Convert.ToInt64(drow["FEXPENSEID"]);
                srcInv.CurrencyId = Convert.ToInt64(drow["FSrcCurrencyID"]);
                srcInv.ExchangeRate = Convert.ToDecimal(drow["FSrcExchangeRate"]);
                //发票对其他单据体现的都是销售汇率类型
                srcInv.ExchangeRateType = srcExchangeRateType;

                listSrc.Add(srcInv);
                // Each payable row is split over its own receipt rows, and the resulting targets
                // from all payable rows are collected into one list.
                List<StockBill> stockData = AllocToStockBill(dataDes, srcInv,Convert.ToDateTime(drow["FInvDate"]), convertExchageRateDic);
                listDes.AddRange(stockData);
            }

            // SrcData and DesData are replaced only when both lists have entries.
            if (listSrc.Count == 0 || listDes.Count == 0)
                return;

            this.SrcData = listSrc;
            this.DesData = listDes;
        }

        /// <summary>
        /// 按数量或金额比例分摊
        /// </summary>
        private List<StockBill> AllocToStockBill(DynamicObjectCollection dataDes, Invoice inv,DateTime invoiceDate, Dictionary<long, decimal> convertExchageRateDic)
        {
            List<StockBill> list = new List<StockBill>();

            //根据源单格式过滤传入的目标单数据
            IEnumerable<DynamicObject> drWhere = dataDes.Where(r => Convert.ToInt64(r["FSrcEntryID"]) == inv.EntryID);
            // The quantity total is taken before currency conversion, which does not affect
            // quantities.
            decimal sumStockQty = drWhere.Sum(o => Convert.ToDecimal(o["FDesQty"]));


            //转换本位币
            if (autoAllocType == (int)AllocType.ByAmount)
            {
                //按金额分摊的转外币并且外币可以直接换算成本位币的自动转本位币
                //取目标单的结算币
                List<long> CurrencyIdList = drWhere.Select(i => Convert.ToInt64(i["FDesCurrencyID"])).Distinct().ToList();
                // Conversion runs only when the linked receipts use more than one currency. With a
                // single currency the ratios are the same in any currency, so no rate lookup is
                // needed.
                if (CurrencyIdList.Count > 1)
                {
                    foreach (long currencyId in CurrencyIdList)
                    {
                        if (currencyId != LocalCurrencyId && !convertExchageRateDic.ContainsKey(currencyId))
                        {
                            decimal convertExchageRate = CommonFunction.GetExchangeBusRate(Contex, currencyId, LocalCurrencyId, inv.ExchangeRateType, invoiceDate);
                            // A missing rate from receipt currency to local currency aborts with
                            // an exception, and the temp data is left in place.
                            if (convertExchageRate == 0)
                                throw new KDException("", ResManager.LoadKDString("没有找到入库单的结算币别到对应本位币的换算汇率，勾稽失败。请先设置相应的汇率！", "003202000022454", SubSystemType.FIN));

                            convertExchageRateDic[currencyId] = convertExchageRate;
                        }
                    }

                    //换算本位币对应的核算金额
                    foreach (DynamicObject dr in drWhere)
                    {
                        //取目标单的订单金额
                        long CurrencyId = Convert.ToInt64(dr["FDESCURRENCYID"]);
                        if (CurrencyId != LocalCurrencyId)
                        {
                            // Currency and amount are rewritten in the receipt row itself, so a
                            // row already in local currency is skipped if it is visited again.
                            dr["FDESCURRENCYID"] = LocalCurrencyId;
                            dr["FDESAMOUNT"] = FieldFormatterUtil.MathRound(Convert.ToDecimal(dr["FDESAMOUNT"])
                                 * convertExchageRateDic[CurrencyId], this.RoundTypeFor, this.AmountForDecimal);
                        }
                    }
                }
            }

            // The amount total is taken after conversion, so all amounts are in local currency
            // when more than one currency was present.
            decimal sumStockAmount = drWhere.Sum(o => Convert.ToDecimal(o["FDesAmount"]));

            decimal totalCurrHookAmount = 0;
            decimal totalCurrAllHookAmount = 0;
            //返回选中的目标行
            foreach (DynamicObject drToBill in drWhere)
            {
                decimal curStockQty = Convert.ToDecimal(drToBill["FDesQty"]);
                // The ratio is rounded to ten places and each share is rounded to
                // AmountForDecimal, so the row shares may not add up exactly to the payable
                // amount.
                decimal distributeQeuity = this.GetDistributeQueity(drToBill, sumStockQty, sumStockAmount);
                decimal currHookAmount = FieldFormatterUtil.MathRound(inv.HookAmount * distributeQeuity, this.RoundTypeFor, this.AmountForDecimal);
                decimal currAllHookAmount = FieldFormatterUtil.MathRound(inv.HookAPAllAmount * distributeQeuity, this.RoundTypeFor, this.AmountForDecimal);
                totalCurrHookAmount += currHookAmount;
                totalCurrAllHookAmount += currAllHookAmount;
                //赋值分摊费用表
                StockBill des = new StockBill();
                des.ExpenseId = inv.ExpenseId;
                des.SettleOrg = inv.SettleOrg;
                des.BillType = Convert.ToString(drToBill["FDesBillTypeID"]);
                des.InterID = Convert.ToInt64(drToBill["FDesID"]);
                des.EntryID = Convert.ToInt64(drToBill["FDesEntryID"]);
                des.HookQty = curStockQty;
                des.CostFactors = string.Empty;
                des.SrcExchangeRate = inv.ExchangeRate;
                des.SrcExchangeRateType = inv.ExchangeRateType;
                des.SrcCurrencyID = inv.CurrencyId;
                des.SrcEntryID = inv.EntryID;
                des.SrcHookAmount = currHookAmount;
                des.SrcHookAPAllAmount = currAllHookAmount;

                list.Add(des);
            }
            //单据分摊费用长尾处理，因为单据行的金额总和累计有些会进位，所以导致会分摊的费用合不了原来单据的总金额，所以把差额调整到金额最大的行
            if (list.Count > 0 && (inv.HookAmount != totalCurrHookAmount || inv.HookAPAllAmount != totalCurrAllHookAmount))
            {
                decimal maxAmount = list.Max(k => Math.Abs(k.SrcHookAmount));
                StockBill stockBill = list.Find(k => Math.Abs(k.SrcHookAmount) == Math.Abs(maxAmount));
               
                    stockBill.SrcHookAmount += (inv.HookAmount - totalCurrHookAmount);
                   stockBill.SrcHookAPAllAmount += (inv.HookAPAllAmount - totalCurrAllHookAmount);
                
            }

            return list;
        }

        /// <summary>
        /// 获取钩稽费用分摊的方式
        /// </summary>
        private void GetAutoAllocType()
        {
            // The current value is kept so that it can be restored when the stored parameter is
            // not a valid integer.
            int temp = this.autoAllocType;

            HookService hookService = new HookService();
            // Reads HS_AUTOALLOCTYPE for AccountOrgID; a null or empty value keeps the default of
            // allocating by amount.
            object value = hookService.GetSystemParaData(this.Contex,
                this.AccountOrgID,
                0,
                SystemParaKeyConst.HS_AUTOALLOCTYPE,
                "HS_SystemParameter");
            if (value == null || string.IsNullOrEmpty(value.ToString()))
                return;

            this.autoAllocType = Convert.ToInt32(value);
            bool isValidDecimal = Int32.TryParse(value.ToString(), out autoAllocType);
            if (!isValidDecimal)
            {
                this.autoAllocType = temp;
            }
        }

        /// <summary>
        ///  获取单据分摊所需的数量或者金额比例
        /// </summary>
        private decimal GetDistributeQueity(DynamicObject stockObj, decimal sumStockQty, decimal sumStockAmount)
        {
            // Each method falls back to the other measure when its own total is zero and the other
            // is not. For example, by quantity with rows of 2 and 6 and a total of 8, the ratios
            // are 0.25 and 0.75; by amount with a zero amount total, those same quantity ratios
            // are used.
            decimal curStockQty = Convert.ToDecimal(stockObj["FDesQty"]);
            decimal curStockAmount = Convert.ToDecimal(stockObj["FDesAmount"]);

            decimal distributeQeuity = 0;
            if (autoAllocType == (int)AllocType.ByQty)
            {
                if (sumStockQty == 0 && sumStockAmount != 0)
                {
                    distributeQeuity = Math.Round(curStockAmount / sumStockAmount, 10);
                }
                else
                {
                    distributeQeuity = Math.Round(curStockQty / sumStockQty, 10);
                }

            }

            if (autoAllocType == (int)AllocType.ByAmount)
            {
                if (sumStockAmount == 0 && sumStockQty != 0)
                {
                    distributeQeuity = Math.Round(curStockQty / sumStockQty, 10);
                }
                else
                {
                    distributeQeuity = Math.Round(curStockAmount / sumStockAmount, 10);
                }

            }

            return distributeQeuity;
        }

    }
}
