/*
 * Builds the store daily stock report's data in temporary tables. RegisterRptBill fills lstRptBill
 * with one data-source plug-in per configured bill form. CreateFullTbl creates tmpFullTbl, and
 * GetPageDt then drives each plug-in through a fixed setup sequence so that their batched SQL
 * inserts movement rows into that table. Outside the list-refresh path, GetPageDt derives
 * tmpListTbl rows with names and codes from tmpFullTbl, reads the distinct organisation rows into
 * pageDt and empties tmpListTbl again. CreateFullTbl and RegisterRptBill must both run before
 * GetPageDt, and tmpListTbl must already exist by then.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.BusiAnalysis.Report.StockDetail;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 门店日进销存报表通用类
    /// </summary>
    public partial class DeptStockDailyRptCommon : SysReportBaseService
    {
        /// <summary>
        /// Creates the per-session full detail table that every plug-in inserts into; its generated
        /// name is kept in tmpFullTbl for the later steps.
        /// </summary>
        protected void CreateFullTbl()
        {
            IDBService dbService = ServiceHelper.GetService<IDBService>();
            // The name comes from the platform's temporary-table service, so each call yields a
            // fresh table and overwrites the previous name in tmpFullTbl.
            tmpFullTbl = dbService.CreateTemporaryTableName(this.Context);
            // Almost every column is NOT NULL with a default, so plug-in inserts can list only the
            // columns they fill; FGUID gets a NEWID() per row when not supplied.
            string sql = string.Format(@" CREATE TABLE {0} ( 
                    FGUID VARCHAR(36) NOT NULL DEFAULT(NEWID()) ,   --行唯一标识
                    FORDERBY  INT NOT NULL DEFAULT(0),   --(-200)期初数据,(-100)期初汇总,0单据数据,100小计数据,200合计数据,300总计数据            
                    FSTOCKORGID  INT NOT NULL DEFAULT(0), 
                    FOWNERTYPEID  VARCHAR(36) NOT NULL DEFAULT(' '), 
                    FOWNERID  INT NOT  NULL DEFAULT(0),           
                    FSTOCKIO CHAR(1) NULL,   --出入库标识:I入库,O出库,汇总行NULL
                    FIOPRICE DECIMAL(23,10)  NOT NULL DEFAULT(0),   --单据上的出入库单价
                    FIOAMOUNT DECIMAL(23,10)  NOT NULL DEFAULT(0),   --单据上的出入库金额
                    FMATERIALID  INT NOT  NULL DEFAULT(0), 
                    FCURRID  INT NOT  NULL DEFAULT(0), 
                    FAUXPROPID  INT NOT NULL DEFAULT(0),   --辅助属性值ID
                    FDATE  DATETIME  NULL, 
                    FCREATEDATE  DATETIME  NULL,   --单据创建日期
                    FLOTNO  NVARCHAR(255) NOT NULL DEFAULT(' '), 
                    FSTOCKID  INT NOT NULL DEFAULT(0),    
                    FDEPARTMENTID  INT NOT NULL DEFAULT(0),    --#部门ID           
                    FSTOCKSTATUSID INT NOT NULL DEFAULT(0), 
                    FSTOCKLOCID INT NOT NULL DEFAULT(0),   --仓位值ID

                    FKEEPERTYPEID  VARCHAR(36) NOT NULL DEFAULT(' '), 
                    FKEEPERID  INT NOT NULL DEFAULT(0), 
                    FPRODUCEDATE  DATETIME  NULL, 
                    FEXPIRYDATE  DATETIME  NULL, 
                    FBOMID INT NOT NULL DEFAULT(0), 

                    FFORMID  VARCHAR(36)  NULL,   --用于存储单据标识,打开单据时用到
                    FBILLNAME  NVARCHAR(100)  NULL, 
                    FBILLID INT NOT NULL DEFAULT(0), 
                    FBILLNO  NVARCHAR(100)  NULL, 
                    FSRCBILLNO  NVARCHAR(100)  NULL,  --源单编号add by devb 20180921
                    FSRCBILLTYPE VARCHAR(36)  NULL, --源单类型add by devb 20180921
                    FCUSTID NVARCHAR(100)  NULL, --客户add by devb 20180921
                    FRECDEPTID NVARCHAR(100) NULL,--收货部门add by devb 20180921
                    FBILLSEQID INT NULL,
                    FBILLTYPE  VARCHAR(36)  NULL, 
                    FENTRYTABLE VARCHAR(36)  NULL, 
                    FBILLENTRYID  INT NOT NULL DEFAULT(0), 
                    FMTONO NVARCHAR(100) NULL,

                    --DEV_A ADD 2014-11-14 餐饮在供应链基础上加入备注字段
                    FNOTES NVARCHAR(200) NULL,

                    FBASEQCQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), 
                    FBASEQCPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), 
                    FSECQCQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), 

                    FBASEINQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), 
                    FBASEINPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), 
                    FSECINQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), 

                    FBASEOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), 
                    FBASEOUTPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), 
                    FSECOUTQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), 

                    --DEV_A ADD 2014-11-18 餐饮在供应链基础上加入盈亏
                    FBASEYKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0), 
                    FBASEYKPRICE  DECIMAL(23,10) NOT NULL DEFAULT(0), 
                    FSECYKQTY  DECIMAL(23,10) NOT NULL DEFAULT(0),
                    FYKAMOUNT  DECIMAL(23,10) NOT NULL DEFAULT(0)) ", tmpFullTbl);

            // Suppress runs the CREATE TABLE outside any ambient transaction, so the table is not
            // tied to or rolled back with the caller's transaction.
            using (KDTransactionScope scp = new KDTransactionScope(TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(this.Context, sql);
                // Completing the scope marks the suppressed block as finished.
                scp.Complete();
            }
        }
        /// <summary>
        /// 获取报表页面数据，将结果填到临时表中
        /// </summary>
        protected void GetPageDt(IRptParams filter)
        {
            // One statement list is shared by every batch in this method and is cleared between
            // batches so statements are not executed twice.
            List<SqlObject> lstSql = new List<SqlObject>();

            #region List刷新
            // This path is taken only when the call is not a refresh, carries more than one custom
            // parameter and includes the current list row's condition data.
            if (!filter.IsRefresh
                && filter.CustomParams.Count() > 1
                && filter.CustomParams.ContainsKey("CurrentListConditionData"))
            {
                // The value is cast directly, so any other stored type throws InvalidCastException
                // here.
                Dictionary<string, object> dic = (Dictionary<string, object>)filter.CustomParams["CurrentListConditionData"];
                // Turns the condition dictionary into a one-row table: each key becomes a string
                // column, e.g. {FSTOCKORGID: 1} gives column FSTOCKORGID holding "1".
                DataTable dt = new DataTable();
                DataRow dr = dt.NewRow();
                foreach (string fldKey in dic.Keys)
                {
                    dt.Columns.Add(fldKey);
                    dr[fldKey] = dic[fldKey];
                }
                dt.Rows.Add(dr);
                // In this path pageDt is just that single condition row and no organisation query
                // is run.
                pageDt = dt;

                //只需要获取对应行的数据

                #region 合计行数据获取

                foreach (AbstractStockDetailGetData billPlugIn in lstRptBill)
                {
                    // The calls run in this order because each one uses what the earlier ones set:
                    // context, target table and organisations, fields, report parameters,
                    // organisation dates and closing state, then the filter. Only after that does
                    // GetFullSql append the plug-in's insert statements.
                    billPlugIn.Context = this.Context;
                    billPlugIn.Initial(tmpFullTbl, stkOrgIdCollect);
                    billPlugIn.InitialFullField();
                    billPlugIn.SetRptParms(filter);

                    //处理时点余额的处理
                    billPlugIn.InitialOrgDate(dctOrgDate, dctOrgClosed);
                    billPlugIn.BuildFullFilter();
                    billPlugIn.GetFullSql(lstSql);
                }
                #endregion
                // All plug-ins' statements run together as one batch.
                DBUtils.ExecuteBatch(this.Context, lstSql);

                // Returning here skips building tmpListTbl and the organisation query below.
                return;
            }

            #endregion
            #region All Data刷新
            //写入完整数据到临时表中
            foreach (AbstractStockDetailGetData billPlugIn in lstRptBill)
            {
                // Same setup sequence as the list-refresh path, so every plug-in fills tmpFullTbl
                // with the complete data set.
                billPlugIn.Context = this.Context;
                billPlugIn.Initial(tmpFullTbl, stkOrgIdCollect);
                billPlugIn.InitialFullField();
                billPlugIn.SetRptParms(filter);
                billPlugIn.InitialOrgDate(dctOrgDate, dctOrgClosed);
                billPlugIn.BuildFullFilter();
                billPlugIn.GetFullSql(lstSql);
            }
            DBUtils.ExecuteBatch(this.Context, lstSql);
            // Clearing stops the plug-in inserts from running again in the next batch.
            lstSql.Clear();

            // The distinct-key insert and the named insert are queued in this order and both write
            // into tmpListTbl in one batch.
            GetDistinctlistSql(lstSql);
            GetListRecord(lstSql);
            DBUtils.ExecuteBatch(this.Context, lstSql);

            #region 查询组织数据
            {
                // The base filter keeps only list rows that have a non-blank organisation number;
                // Format with no arguments just returns the text.
                string sFilter = string.Format(" WHERE ISNULL(FSTOCKORGNUMBER,' ')<>' ' ");
                if (filter.FilterParameter.FilterString.Trim().Length > 0)
                {
                    // The user's filter string is added to the base condition only when it is not
                    // blank after trimming.
                    sFilter = JoinFilterString(sFilter, filter.FilterParameter.FilterString.Trim());
                }
                // parentFilter is added the same way when it is not empty.
                if (parentFilter.Length > 0)
                {
                    sFilter = JoinFilterString(sFilter, parentFilter);
                }

                // Reads distinct list-page fields plus FORDERBY, sorted by organisation number,
                // then FORDERBY (0 organisation, 100 supplier, 200 customer), then owner number.
                string sql = string.Format(@" SELECT DISTINCT {0},FORDERBY FROM {1} {2} ORDER BY FSTOCKORGNUMBER,FORDERBY,FOWNERNUMBER ", GetListPageFieldSql(), tmpListTbl, sFilter);

                // The result is loaded into memory before the truncate below, because the rows it
                // needs are about to be deleted.
                DataTable dt_org = DBUtils.ExecuteDataSet(this.Context, sql).Tables[0];
                // Emptying tmpListTbl lets the next query reuse it; the statement is added to the
                // same list, which now still holds the two list inserts that already ran.
                sql = string.Format(@" TRUNCATE TABLE {0} ", tmpListTbl);
                lstSql.Add(new SqlObject(sql, new List<SqlParam>()));
                DBUtils.ExecuteBatch(this.Context, lstSql);

                #region 组装结果
                //合记行只汇总到组织级别
                //明细行需处理多余的列
                pageDt = new DataTable();
                // pageDt ends up as the organisation rows read above.
                pageDt = dt_org;
                #endregion
            }
            #endregion

            #endregion

        }

        /// <summary>
        /// 生成获取组织、往来单位、仓库的Sql(测试)
        /// </summary>
        /// <returns></returns>
        private void GetDistinctlistSql(List<SqlObject> lstSql)
        {
            // The same GetListFieldSql text serves as both the column list and the select list, so
            // the values line up by position.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(@" INSERT INTO {0} ({1}) ", tmpListTbl, GetListFieldSql()));

            sbSql.AppendLine(string.Format(@" SELECT DISTINCT {0} FROM {1} ", GetListFieldSql(), tmpFullTbl));
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }

        /// <summary>
        /// 填充列表上方的显示字段
        /// </summary>
        /// <returns></returns>
        private void GetListRecord(List<SqlObject> lstSql)
        {
            // The inserted columns are matched by position, so the twelve T1 columns at the start
            // of the select must line up with the columns that GetListFieldSql lists.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(string.Format(@" INSERT INTO {0} ( ", tmpListTbl));


            // GetListFieldSql supplies the leading key columns, and the organisation, owner,
            // material, stock, status, bill-type, sort and row-id columns follow in the same order
            // as the select list.
            sbSql.AppendLine(GetListFieldSql());
            //组织、往来编码、名称
            sbSql.AppendLine(@" ,FSTOCKORGNUMBER, ");
            sbSql.AppendLine(@" FSTOCKORGNAME, ");
            sbSql.AppendLine(@" FOWNERTYPENAME, ");
            sbSql.AppendLine(@" FOWNERNUMBER, ");
            sbSql.AppendLine(@" FOWNERNAME, ");
            sbSql.AppendLine(@" FMATERIALTYPEID, ");
            sbSql.AppendLine(@" FMATERIALTYPENAME, ");
            sbSql.AppendLine(@" FMATERIALGROUPID, ");
            sbSql.AppendLine(@" FMATERIALGROUPNAME, ");
            sbSql.AppendLine(@" FMATERIALNUMBER, ");
            sbSql.AppendLine(@" FMATERIALNAME, ");
            sbSql.AppendLine(@" FMATERIALMODEL, ");
            sbSql.AppendLine(@" FSTOCKNUMBER, ");
            sbSql.AppendLine(@" FSTOCKNAME, ");
            sbSql.AppendLine(@" FSTOCKSTATUSNUMBER, ");
            sbSql.AppendLine(@" FSTOCKSTATUSNAME, ");

            sbSql.AppendLine(@" FBILLTYPENAME, ");

            sbSql.AppendLine(@" FORDERBY, ");

            sbSql.AppendLine(@" FGUID,FDATE ");
            sbSql.AppendLine(@" ) ");

            sbSql.AppendLine(@" SELECT DISTINCT ");
            sbSql.AppendLine(@" T1.FSTOCKORGID, ");
            sbSql.AppendLine(@" T1.FOWNERTYPEID, ");
            sbSql.AppendLine(@" T1.FOWNERID, ");
            sbSql.AppendLine(@" T1.FMATERIALID, ");
            sbSql.AppendLine(@" T1.FLOTNO, ");
            sbSql.AppendLine(@" T1.FSTOCKID, ");
            sbSql.AppendLine(@" T1.FSTOCKSTATUSID, ");
            sbSql.AppendLine(@" T1.FFORMID, ");
            sbSql.AppendLine(@" T1.FBILLNAME, ");
            sbSql.AppendLine(@" T1.FBILLID, ");
            sbSql.AppendLine(@" T1.FBILLNO, ");
            sbSql.AppendLine(@" T1.FBILLTYPE, ");

            sbSql.AppendLine(@" TORG.FNUMBER AS FSTOCKORGNUMBER, ");
            sbSql.AppendLine(@" TORGL.FNAME AS FSTOCKORGNAME, ");
            // The CASE text is taken from the resource store in the user's language, so the
            // display names for supplier, customer and organisation are localised.
            sbSql.AppendLine(ResManager.LoadKDString(@" CASE T1.FOWNERTYPEID WHEN 'BD_Supplier' THEN '供应商' WHEN 'BD_Customer' THEN '客户' ELSE '组织机构' END AS FOWNERTYPENAME, ", "016003000000197", (SubSystemType)13, new object[0]));
            // The FOWNERFNUMBER alias does not decide where the value lands; by position it fills
            // FOWNERNUMBER.
            sbSql.AppendLine(@" TOWNER.FNUMBER AS FOWNERFNUMBER, ");
            sbSql.AppendLine(@" TOWNERL.FNAME AS FOWNERNAME, ");
            // ISNULL turns missing category or group data from the left joins into 0 or an empty
            // name instead of NULL.
            sbSql.AppendLine(@" ISNULL(TMT.FCATEGORYID,0) AS FMATERIALTYPEID, ");
            sbSql.AppendLine(@" ISNULL(TMTL.FNAME,'') AS FMATERIALTYPENAME, ");
            sbSql.AppendLine(@" ISNULL(TM.FMATERIALGROUP,0) AS FMATERIALGROUPID, ");
            sbSql.AppendLine(@" ISNULL(TMGL.FNAME,'') AS FMATERIALGROUPNAME, ");
            sbSql.AppendLine(@" TM.FNUMBER AS FMATERIALNUMBER, ");
            sbSql.AppendLine(@" TML.FNAME AS FMATERIALNAME, ");
            sbSql.AppendLine(@" TML.FSPECIFICATION AS FMATERIALMODEL, ");
            sbSql.AppendLine(@" TBS.FNUMBER AS FSTOCKNUMBER, ");
            sbSql.AppendLine(@" TBSL.FNAME AS FSTOCKNAME, ");
            sbSql.AppendLine(@" TBSS.FNUMBER AS FSTOCKSTATUSNUMBER, ");
            sbSql.AppendLine(@" TBSSL.FNAME AS FSTOCKSTATUSNAME, ");
            sbSql.AppendLine(@" TBTL.FNAME AS FBILLTYPENAME, ");

            // Sort key by owner type, e.g. BD_Supplier gives 100, BD_Customer gives 200 and any
            // other owner type gives 0.
            sbSql.AppendLine(@" CASE T1.FOWNERTYPEID WHEN 'BD_Supplier' THEN 100 WHEN 'BD_Customer' THEN 200 ELSE 0 END AS FORDERBY, ");

            // Each inserted row gets a new GUID, and its bill date is carried over from the full
            // table.
            sbSql.AppendLine(@" NEWID() AS FGUID,T1.FDATE ");
            sbSql.AppendLine(string.Format(@" FROM {0} T1 ", tmpFullTbl));
            // Full-table rows whose material, stock, material base, organisation, owner or
            // localised name cannot be found are dropped by these inner joins.
            sbSql.AppendLine(@" INNER JOIN T_BD_MATERIAL TM ON T1.FMATERIALID=TM.FMATERIALID ");
            sbSql.AppendLine(@" INNER JOIN T_BD_STOCK TBS ON T1.FSTOCKID=TBS.FSTOCKID ");
            sbSql.AppendLine(@" INNER JOIN T_BD_MATERIALBASE TMB ON T1.FMATERIALID=TMB.FMATERIALID ");
            // Localised tables are limited to the user's locale by inserting the LCID number into
            // the SQL text.
            sbSql.AppendLine(string.Format(@" INNER JOIN T_BD_MATERIAL_L TML ON T1.FMATERIALID=TML.FMATERIALID AND TML.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            // Category, group, bill type and stock status are left-joined, so rows without them
            // are kept.
            sbSql.AppendLine(@" LEFT JOIN T_BD_MATERIALCATEGORY TMT ON TMB.FCATEGORYID=TMT.FCATEGORYID ");
            sbSql.AppendLine(string.Format(@" LEFT JOIN T_BD_MATERIALCATEGORY_L TMTL ON TMT.FCATEGORYID=TMTL.FCATEGORYID AND TMTL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format(@" LEFT JOIN T_BD_MATERIALGROUP_L TMGL ON TM.FMATERIALGROUP = TMGL.FID AND TMGL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format(@" LEFT JOIN T_BAS_BILLTYPE_L TBTL ON T1.FBILLTYPE=TBTL.FBILLTYPEID AND TBTL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(@" INNER JOIN T_ORG_ORGANIZATIONS TORG ON T1.FSTOCKORGID=TORG.FORGID ");
            sbSql.AppendLine(string.Format(@" INNER JOIN T_ORG_ORGANIZATIONS_L TORGL ON TORG.FORGID=TORGL.FORGID AND TORGL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            // The owner view is matched on both id and form id, so the same id used by a supplier,
            // a customer and an organisation resolves to the correct one.
            sbSql.AppendLine(@" INNER JOIN V_ITEMCLASS_OWNER TOWNER ON T1.FOWNERID=TOWNER.FITEMID AND T1.FOWNERTYPEID=TOWNER.FFORMID ");
            sbSql.AppendLine(string.Format(@" INNER JOIN V_ITEMCLASS_OWNER_L TOWNERL ON TOWNER.FITEMID=TOWNERL.FITEMID AND TOWNERL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(string.Format(@" INNER JOIN T_BD_STOCK_L TBSL ON T1.FSTOCKID=TBSL.FSTOCKID AND TBSL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));
            sbSql.AppendLine(@" LEFT JOIN T_BD_STOCKSTATUS TBSS ON T1.FSTOCKSTATUSID=TBSS.FSTOCKSTATUSID ");
            sbSql.AppendLine(string.Format(@" LEFT JOIN T_BD_STOCKSTATUS_L TBSSL ON TBSS.FSTOCKSTATUSID=TBSSL.FSTOCKSTATUSID AND TBSSL.FLOCALEID={0} ", this.Context.UserLocale.LCID.ToString()));

            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
        }


        /// <summary>
        /// 根据当前报表类型加载单据来源处理类
        /// </summary>
        /// <param name="rptType"></param>
        protected void RegisterRptBill(string rptType)
        {
            // Clearing first means a repeated call does not add duplicate plug-ins.
            this.lstRptBill.Clear();
            // The default map is rebuilt on each registration before GetBillPlugIn reads it.
            this.InitDefaultPlugIn();
            //获取该报表类型下的单据来处理插件
            DynamicObjectCollection col = GetReportPlugInSets(rptType);

            //未配置的显示为设置为空
            AbstractStockDetailGetData billPlugIn;
            // A config row whose plug-in resolves to null is skipped, so that bill form adds
            // nothing to the report.
            foreach (DynamicObject dy in col)
            {
                billPlugIn = GetBillPlugIn(dy);
                if (billPlugIn != null)
                {
                    lstRptBill.Add(billPlugIn);
                }
            }
        }

        /// <summary>
        /// 获取指定报表类型的单据来源处理插件
        /// </summary>
        /// <param name="rptType"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetReportPlugInSets(string rptType)
        {

            // Returns rows for the given report type plus rows with an empty or single-space type,
            // which therefore apply to every report type.
            string strSql = "SELECT * FROM T_BAS_UPDATESTOCKRPTSET WHERE FRPTTYPE = @RptType OR FRPTTYPE = '' OR FRPTTYPE = ' '";
            // The report type is passed as a parameter of type AnsiString instead of being
            // concatenated into the SQL text.
            SqlParam rptTypeParam = new SqlParam("@RptType", DbType.AnsiString, rptType);
            DynamicObjectCollection EntryRowCollection = DBUtils.ExecuteDynamicObject(
                this.Context, strSql, null, null, CommandType.Text, rptTypeParam);
            return EntryRowCollection;
        }

        #region 初始化默认的插件
        /// <summary>
        /// Maps a bill form id to the built-in plug-in type that reads that bill's stock movements;
        /// GetBillPlugIn checks this map before the configured class name.
        /// </summary>
        private void InitDefaultPlugIn()
        {
            // A new dictionary replaces the old one, so the map is the same after every
            // registration.
            _defaultPlugIns = new Dictionary<string, Type>();
            _defaultPlugIns["PRD_FeedMtrl"] = typeof(PrdFeedMtrlGetData);
            _defaultPlugIns["PRD_INSTOCK"] = typeof(PrdInStockGetData);
            _defaultPlugIns["PRD_PickMtrl"] = typeof(PrdPickMtrlGetData);
            _defaultPlugIns["PRD_ReturnMtrl"] = typeof(PrdReturnMtrlGetData);
            _defaultPlugIns["PUR_MRB"] = typeof(PurMrbGetData);
            _defaultPlugIns["PUR_ReceiveBill"] = typeof(PurReceiveGetData);
            _defaultPlugIns["SAL_OUTSTOCK"] = typeof(SalOutStockGetData);
            _defaultPlugIns["SAL_RETURNSTOCK"] = typeof(SalReturnStockGetData);
            _defaultPlugIns["STK_AssembledApp"] = typeof(StkAssembledAppGetData);
            _defaultPlugIns["STK_InStock"] = typeof(StkInStockGetData);
            _defaultPlugIns["STK_LOTADJUST"] = typeof(StkLotAdjustGetData);
            _defaultPlugIns["STK_MISCELLANEOUS"] = typeof(StkMisCellaneousGetData);
            _defaultPlugIns["STK_MisDelivery"] = typeof(StkMisDeliveryGetData);
            _defaultPlugIns["STK_StatusConvert"] = typeof(StkStatusConvertGetData);
            _defaultPlugIns["STK_StockConvert"] = typeof(StkStockConvertGetData);
            _defaultPlugIns["STK_StockCountGain"] = typeof(StkStockCountGainGetData);
            _defaultPlugIns["STK_StockCountLoss"] = typeof(StkStockCountLossGetData);
            _defaultPlugIns["STK_TRANSFERIN"] = typeof(StkTransferInGetData);
            _defaultPlugIns["STK_TRANSFEROUT"] = typeof(StkTransferOutGetData);
            _defaultPlugIns["STK_OEMInStock"] = typeof(StkOEMInStockGetData);
            _defaultPlugIns["STK_OEMInStockRETURN"] = typeof(StkOEMInStockReturnGetData);
            _defaultPlugIns["SP_PickMtrl"] = typeof(SPPickMtrlGetData);
            _defaultPlugIns["SP_InStock"] = typeof(SPInStockGetData);
            _defaultPlugIns["SP_ReturnMtrl"] = typeof(SPReturnMtrlGetData);
            _defaultPlugIns["STK_TransferDirect"] = typeof(STKTransferDirectGetData);
            _defaultPlugIns["SUB_FEEDMTRL"] = typeof(SubFeedMtrlGetData);
            _defaultPlugIns["SUB_PickMtrl"] = typeof(SubPickMtrlGetData);
            _defaultPlugIns["SUB_RETURNMTRL"] = typeof(SubReturnMtrlGetData);
            // The last three entries add the allot receipt, electronic BOM and damage out-stock
            // bills to the standard supply-chain set.
            _defaultPlugIns["DE_SCMS_ALLOTRECEIPT"] = typeof(CDAllotReceiptGetData);//调拨验收单
            _defaultPlugIns["DE_SCMS_DRB"] = typeof(CDScmsDRBGetData);//电子BOM单
            _defaultPlugIns["DE_SCMH_DamageOutStock"] = typeof(CDDamageOutStockGetData);//报损出库单
        }
        #endregion

        /// <summary>
        /// 根据配置动态加载报表单据来源处理类
        /// </summary>
        /// <param name="dyPlugIn"></param>
        /// <returns></returns>
        private AbstractStockDetailGetData GetBillPlugIn(DynamicObject dyPlugIn)
        {
            //动态加载插件类
            string fbillFormId = dyPlugIn["FBILLFORMID"].ToString();
            // A built-in type found for the form id takes precedence, so the configured FCLASSNAME
            // is used only when the map has no entry. For example, SAL_OUTSTOCK configured with
            // SETNULL still yields SalOutStockGetData.
            Type plugInType = null;
            _defaultPlugIns.TryGetValue(fbillFormId, out plugInType);
            if (plugInType == null && dyPlugIn["FCLASSNAME"] != null && !string.IsNullOrWhiteSpace(dyPlugIn["FCLASSNAME"].ToString()))
            {
                string className = dyPlugIn["FCLASSNAME"].ToString();
                // SETNULL, compared case-insensitively, switches off a bill form that has no
                // built-in plug-in.
                if (className.EqualsIgnoreCase("SETNULL"))
                {
                    //设置为空，不处理单据来源
                    return null;
                }
                else
                {
                    // Resolves the configured class name to a type through the platform's type
                    // container.
                    plugInType = TypesContainer.GetOrRegister(dyPlugIn["FCLASSNAME"].ToString());
                }
            }
            // A form with neither a built-in entry nor a class name yields no plug-in.
            if (plugInType == null)
            {
                return null;//未找到插件
            }

            // Activator needs a public parameterless constructor, and the as cast yields null for
            // a type not derived from AbstractStockDetailGetData, which RegisterRptBill then
            // skips.
            AbstractStockDetailGetData billPlugIn = Activator.CreateInstance(plugInType)
                as AbstractStockDetailGetData;

            return billPlugIn;
        }



    }
}
