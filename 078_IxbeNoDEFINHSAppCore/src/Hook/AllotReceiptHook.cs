/*
 * Pairs accounts-payable entries with transfer-receipt or transfer-return stock entries and
 * returns the amounts needed to attach one to the other. GetRelationTableData picks the stock form
 * from AutoHookStockFormID, runs the INSERT…SELECT built by GetRelationTableDataForPayableBill
 * into TempRelationTable, and indexes that table. GetInvoiceRelateData joins those relation rows
 * back to the payable and stock tables and returns material-cost rows and tax-cost rows together
 * in one DataSet, so it depends on the relation table having been filled first. The billFlag
 * field, StockBillFormDict and StockBillAmountField carry state between these steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using IxbeNo.FIN.App.Core;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.HS.App.Core.Hook;
using IxbeNo.FIN.HS.App.Core.StorageAccount.MutiPushCalIn.Object.InStockConfig;


namespace IxbeNo.DE.FIN.HS.App.Core.Hook
{
    /// <summary>
    /// 调拨入库/调拨入库单（退货）挂接钩子类
    /// </summary>
    /// -----------------增加钩子类 调拨入库/调拨入库单（退货）差异单挂接
    public class AllotReceiptHook : PurchaseHookBase
    {
        #region 定义常数

        ///业务类型常数
        protected const string BUSTYPE_PS = "PS"; // 采购调拨

        #endregion


        #region 变量

        // 挂接标志：1 调拨入库，2 调拨入库退货
        private int billFlag;

        #endregion

        /// <summary>
        /// DefaultExpenseId, taken from the base class's MaterialExpID, becomes the FEXPENSEID of
        /// every material-cost row in GetInvoiceRelateData.
        /// </summary>
        public AllotReceiptHook(Context ctx) : base(ctx)
        {
            //挂接钩子类型：采购
            HookType = 0L;
            DefaultExpenseId = base.MaterialExpID;
        }

        #region 重载父类方法

        /// <summary>
        /// 处理临时表数据，创建关联关系
        /// </summary>
        protected override void GetRelationTableData()
        {
            // One builder is reused: each branch clears it after copying its SQL into sqlList, so
            // the index statement appended later starts empty.
            StringBuilder sFilter = new StringBuilder();
            //执行更新语句并返回
            List<String> sqlList = new List<String>();
            // Only the two transfer forms are handled; for any other AutoHookStockFormID sqlList
            // stays empty and nothing is inserted, though the index is still created.
            if (AutoHookStockFormID == "DE_SCMS_ALLOTRECEIPT")
            {
                sFilter.AppendLine(GetRelationTableDataForPayableBill("DE_SCMS_ALLOTRECEIPT"));  //调拨入库入库单
                sqlList.Add(sFilter.ToString());
                sFilter.Clear();
            }
            if (AutoHookStockFormID == "DE_SCMS_DRB")// 调拨入库退货
            {
                sFilter.AppendLine(GetRelationTableDataForPayableBill("DE_SCMS_DRB"));  //调拨入库退货
                sqlList.Add(sFilter.ToString());
                sFilter.Clear();
            }

            //2.批量数据库操作
            DBUtils.ExecuteBatch(Contex, sqlList, 500);

            // 创建索引
            sFilter.AppendFormat(" create clustered index {0} on {1}(FSrcEntryID,FDESENTRYID) \n",
                CommonFunction.GetTempTableIndexName(""), TempRelationTable);
            // The clustered index covers FSrcEntryID and FDESENTRYID, the columns
            // GetInvoiceRelateData joins the relation table on.
            DBUtils.CreateSessionTemplateTableIndex(Contex, sFilter.ToString());
        }

        /// <summary>
        /// Builds, but does not run, an INSERT writing one relation row per payable entry in
        /// strPayBillTempTable that links to a stock entry of strFormID; it also sets the billFlag
        /// field as a side effect.
        /// </summary>
        private string GetRelationTableDataForPayableBill(string strFormID)
        {
            string StockTable = "";
            string StockEntryTable = "";
            string Filter = "";

            // The form is registered in StockBillFormDict before the SQL is built, so it is
            // recorded even if the query later finds no rows.
            StockBillFormDict.AddWithoutExists(strFormID, true);
            // Receipt gives flag 1 and return gives flag 2; e.g. DE_SCMS_DRB reads T_SCMS_DRB and
            // T_SCMS_DRBETY and writes FFlag 2 on every row.
            switch (strFormID)
            {
                case "DE_SCMS_ALLOTRECEIPT":// 调拨入库单
                    StockTable = "T_SCMS_ALLOTRECEIPT";
                    StockEntryTable = "T_SCMS_ALLOTRECEIPTENTRY";
                    billFlag = 1;
                    break;
                case "DE_SCMS_DRB":// 调拨入库退货
                    StockTable = "T_SCMS_DRB";
                    StockEntryTable = "T_SCMS_DRBETY";
                    billFlag = 2;
                    break;
                default:
                    // Other form IDs take their head and material-entry tables from the first
                    // matching _instockConfigList entry, with flag 1; FirstOrDefault yields null
                    // when no configuration matches.
                    StockTable = _instockConfigList.Where(p => p.formConfig.BillFromId == strFormID).Select(r => r.HeadTable).FirstOrDefault();
                    StockEntryTable = _instockConfigList.Where(p => p.formConfig.BillFromId == strFormID).Select(r => r.MaterialEntryTable).FirstOrDefault();
                    billFlag = 1;
                    break;
            }

            StringBuilder strSql = new StringBuilder();
            strSql.AppendFormat(" INSERT INTO {0}(FSrcBillTypeID,FSrcEntryID,FDesBillTypeID,FDesEntryID,FFlag) \n", TempRelationTable);
            strSql.AppendFormat(" SELECT tmp.FBillTypeID,tmp.FID as FEntryID,STK.FBillTypeID,STKEntry.FEntryID,{0} \n", billFlag);
            strSql.AppendFormat(" FROM {0} tmp ", strPayBillTempTable);
            strSql.AppendFormat(" INNER JOIN {0} PAYEntry on PAYEntry.FEntryID=tmp.FID ", "T_AP_PAYABLEENTRY");
            // T_AP_PAYABLE_LK maps each payable entry (FEntryID) to its source entry (FSID), which
            // the stock entry join below uses.
            strSql.AppendFormat(" INNER JOIN {0} LK02 ON LK02.FEntryID=PAYEntry.FEntryID ", "T_AP_PAYABLE_LK");
            strSql.AppendFormat(" INNER JOIN {0} STKEntry ON STKEntry.FEntryID=LK02.FSID \n", StockEntryTable);
            strSql.AppendFormat(" INNER JOIN {0} STK ON STK.FID=STKEntry.FID \n", StockTable);
            // Matching LK02.FSTABLENAME to t_BF_TableDefine lets the WHERE clause test
            // tbDefine.FFORMID against strFormID.
            strSql.AppendFormat(" INNER JOIN t_BF_TableDefine tbDefine on tbDefine.FTABLENUMBER=LK02.FSTABLENAME ");  // 加连接表，不限制具体的表名了，只限制单据类型
            strSql.AppendFormat(" INNER JOIN t_BD_StockStatus sta on sta.FStockStatusId=STKEntry.FSTOCKSTATUSID ");//挂接的时候,过滤过保物料
            strSql.AppendFormat(" INNER JOIN {0} matB on STKEntry.FMATERIALID=matB.FMATERIALID \n", "t_BD_MaterialBase");
            // Keeps only stock entries owned by type BD_OwnerOrg and payable entries whose
            // FHookStatus is not 'C'; Filter is always empty, so {3} adds nothing.
            strSql.AppendFormat(" WHERE STKEntry.FOWNERTYPEID='{0}' AND PAYEntry.FHookStatus<>'{1}' and tbDefine.FFORMID = '{2}' {3} \n", "BD_OwnerOrg", "C", strFormID, Filter);
            strSql.AppendFormat(" and sta.FTYPE<>'{0}' ","8");// 过保类型
            strSql.AppendFormat(" and STK.FBusinessType in ('{0}') ",BUSTYPE_PS);
            // 按物料属性过滤数据
            strSql.AppendFormat(" AND {0} ", CommonFunction.GetMaterialPropertyFilter("MATB", "FERPCLSID"));

            strSql.AppendFormat(" ");
            return strSql.ToString();
        }


        /// <summary>
        /// 查询表头关联数据
        /// </summary>
        protected override DataSet GetInvoiceRelateData(String strFormID)
        {
            // A form whose table map lacks any of Head, HeadFin, Entry, EntryFin or EntryFin_Exp
            // makes the indexer throw KeyNotFoundException.
            Dictionary<string, string> iDic = GetTableNameByFormId(strFormID);
            string FStockTable = iDic["Head"];                 //入库单表头表
            string FFinTable = iDic["HeadFin"];                //入库单财务信息表
            string FEntryTable = iDic["Entry"];                //入库单表体表
            string FFinEntryTable = iDic["EntryFin"];          //入库单表体分录物料信息表
            string FExpEntryTable = iDic["EntryFin_Exp"];      //入库单表体分录费用信息表

            #region 重新赋值
            // 调整挂接的入库单金额来源
            if (strFormID == "DE_SCMS_ALLOTRECEIPT")
            {
                // StockBillAmountField is inherited, so this value stays in effect after the
                // method returns, including for later calls with other form IDs.
                StockBillAmountField = "FENTRYCOSTAMOUNT";
            }
            #endregion
            DataSet ds;

            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" SELECT FInvDate,FSRCBILLNO,FSRCCURRENCYID,FSRCEXCHANGERATE, FSRCEXCHANGERATETYPE, FSRCORGID, FSRCBILLTYPEID,");
            strSql.AppendLine(" FSRCID,FSRCENTRYID,FSrcDetailID,FSRCQTY, FSRCAMOUNT,FAllAmountFor, FDESORGID, FSTOCKORGID, FDESBILLTYPEID,");
            strSql.AppendLine(" FDESID, FDESENTRYID,FDESQTY, FDESAMOUNT,FSRCFULLJOIN, FEXPENSEID,FDate,fapprovedate ");
            strSql.AppendLine(" FROM ( ");
            //合并普通费的部分
            strSql.AppendLine("  SELECT T11.FDate as FInvDate,T11.FBillNo AS FSrcBillNo, T11.FCurrencyID AS FSrcCurrencyID,T12.FEXCHANGERATE AS FSrcExchangeRate,");
            strSql.AppendLine("  T12.FEXCHANGETYPE AS FSrcExchangeRateType,T11.FSETTLEORGID AS FSrcOrgID,T11.FBillTypeID AS FSrcBillTypeID, ");
            strSql.AppendLine("  T1.FID AS FSrcID,T1.FEntryID AS FSrcEntryID,0 as FSrcDetailID,T13.fstockbaseqty AS FSrcQty,");
            // FISTAXINCOST '0' takes the tax-exclusive amount, anything else the tax-inclusive
            // one: with FNOTAXAMOUNTFOR 100 and FALLAMOUNTFOR 113 the source amount is 100 or 113,
            // while FAllAmountFor is 113 either way.
            strSql.AppendLine("  case T11.FISTAXINCOST when '0' then T1.FNOTAXAMOUNTFOR else T1.FALLAMOUNTFOR end AS FSrcAmount,T1.FAllAmountFor,T23.FSETTLEORGID AS FDesOrgID,");
            strSql.AppendLine("  T21.FOWNERID AS FSTOCKORGID,T22.FBillTypeID AS FDesBillTypeID,T2.FID AS FDesID,T2.FEntryID AS FDesEntryID,T21.FBaseUnitQty AS FDesQty,");
            // The destination amount comes from the column named by StockBillAmountField, so
            // DE_SCMS_ALLOTRECEIPT reads T2.FENTRYCOSTAMOUNT.
            strSql.AppendFormat(" T2.{0} AS FDesAmount,1 AS FSrcFullJoin,{1} AS FEXPENSEID,T22.FDate, T22.fapprovedate ", StockBillAmountField, DefaultExpenseId);

            strSql.AppendFormat("     FROM {0} R \n", TempRelationTable);
            strSql.AppendFormat("     INNER JOIN {0} T1 ON R.FSrcEntryID=T1.FEntryID \n", "T_AP_PAYABLEENTRY");
            strSql.AppendFormat("     INNER JOIN {0} T13 ON T13.FEntryID=T1.FEntryID\n", "T_AP_PAYABLEENTRY_O");
            strSql.AppendFormat("     INNER JOIN {0} T11 ON T11.FID=T1.FID\n", "T_AP_PAYABLE");
            strSql.AppendFormat("     INNER JOIN {0} T12 ON T12.FID=T1.FID\n", "T_AP_PAYABLEFIN");
            strSql.AppendFormat("     INNER JOIN {0} T2 ON R.FDesEntryID=T2.FEntryID \n", FFinEntryTable);
            strSql.AppendFormat("     INNER JOIN {0} T21 ON T21.FEntryID=T2.FEntryID \n", FEntryTable);
            strSql.AppendFormat("     INNER JOIN {0} T22 ON T22.FID=T2.FID\n", FStockTable);
            strSql.AppendFormat("     INNER JOIN {0} T23 ON T23.FID=T22.FID\n", FFinTable);

            // For forms other than STK_InitInStock, a second branch adds one row per payable tax
            // detail carrying a cost amount.
            if (strFormID != "STK_InitInStock")
            {
                //union合并税费部分
                strSql.AppendLine(" UNION ALL ");
                strSql.AppendLine(" SELECT T11.FDate as FInvDate,T11.FBillNo AS FSrcBillNo, T11.FCurrencyID AS FSrcCurrencyID,T12.FEXCHANGERATE AS FSrcExchangeRate,T12.FEXCHANGETYPE AS FSrcExchangeRateType, ");
                strSql.AppendLine("  T11.FSETTLEORGID AS FSrcOrgID,T11.FBillTypeID AS FSrcBillTypeID,T1.FID AS FSrcID,T1.FEntryID AS FSrcEntryID,T13.FDETAILID as FSrcDetailID,T113.fstockbaseqty AS FSrcQty,");
                // Tax rows use the detail's FCOSTAMOUNT, defaulting to 0, for both source amounts,
                // and take their expense ID from the tax rate's cost item instead of
                // DefaultExpenseId.
                strSql.AppendLine("  ISNULL(T13.FCOSTAMOUNT,0) AS FSrcAmount,ISNULL(T13.FCOSTAMOUNT,0) AS FAllAmountFor,T23.FSETTLEORGID AS FDesOrgID,T21.FOWNERID AS FSTOCKORGID,T22.FBillTypeID AS FDesBillTypeID, ");
                strSql.AppendLine("  T2.FID AS FDesID,T2.FEntryID AS FDesEntryID,T21.FBaseUnitQty AS FDesQty,ISNULL(T24.FAMOUNT,0) AS FDesAmount,1 AS FSrcFullJoin,T14.FCOSTITEMID AS FEXPENSEID,T22.FDate, T22.fapprovedate ");

                strSql.AppendFormat("     FROM {0} R \n", TempRelationTable);
                strSql.AppendFormat("     INNER JOIN {0} T1 ON R.FSrcEntryID=T1.FEntryID \n", "T_AP_PAYABLEENTRY");
                strSql.AppendFormat("     INNER JOIN {0} T113 ON T113.FEntryID=T1.FEntryID\n", "T_AP_PAYABLEENTRY_O");
                strSql.AppendFormat("     INNER JOIN {0} T11 ON T11.FID=T1.FID\n", "T_AP_PAYABLE");
                strSql.AppendFormat("     INNER JOIN {0} T12 ON T12.FID=T1.FID\n", "T_AP_PAYABLEFIN");
                strSql.AppendFormat("     INNER JOIN {0} T13 ON T13.FEntryID=T1.FEntryID \n", "T_AP_PAYABLETAX");
                strSql.AppendFormat("     INNER JOIN {0} T14 ON T14.FID = T13.FTAXRATEID \n", "T_BD_TAXRATE");
                strSql.AppendFormat("     INNER JOIN {0} T2 ON R.FDesEntryID=T2.FEntryID \n", FFinEntryTable);
                strSql.AppendFormat("     INNER JOIN {0} T21 ON T21.FEntryID=T2.FEntryID \n", FEntryTable);
                strSql.AppendFormat("     INNER JOIN {0} T22 ON T22.FID=T2.FID\n", FStockTable);
                strSql.AppendFormat("     INNER JOIN {0} T23 ON T23.FID=T22.FID\n", FFinTable);
                // The left join keeps a tax row even when the stock entry has no expense line for
                // that cost item; FDesAmount is then 0 through ISNULL.
                strSql.AppendFormat("     LEFT JOIN {0} T24 ON T24.FENTRYID=T21.FENTRYID AND T24.FCOSTID=T14.FCOSTITEMID\n", FExpEntryTable);
                // This WHERE applies to the tax branch only, dropping details whose cost amount is
                // zero, negative or null.
                strSql.AppendFormat("     WHERE ISNULL(T13.FCOSTAMOUNT,0)>0");
            }
            else
            {
                strSql.AppendFormat(" and T2.{0}>0 ", StockBillAmountField);
            }

            // Both branches are wrapped as derived table A so the outer column list applies to
            // their UNION ALL.
            strSql.AppendFormat(" ) A ");
            ds = DBUtils.ExecuteDataSet(Contex, strSql.ToString());

            return ds;
        }
        #endregion
    }
}
