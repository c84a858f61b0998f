/*
 * Turns a list of dishes with planned quantities into material estimate-goods bills, one bill per
 * shop and department pair. Dish rows go into a temporary table, and a ranked query expands each
 * dish into ordering materials scaled by safeParam and sums them per shop, department and
 * material. Header and entry ids are reserved from sequences and offset by those ranks, and the
 * headers, entries, vendor update and plan flag then run as one batch. The temporary tables are
 * dropped whatever happens, and each new bill then gets its bill number and currency. Each entry's
 * net demand is then recalculated from the requiring org's stock parameters.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.Core.MFG;
using IxbeNo.DE.CentralDistribution.Contracts;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.ServiceHelper.Stock;
using IxbeNo.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CentralDistribution.App.Core
{
    public partial class UnitsApplyGoodsService : IUnitsApplyGoodsService
    {
        /// <summary>
        /// 用料估算
        /// </summary>
        public bool GetMaterialGroupBy(Context ctx, List<FoodInfo> foodData, List<long> orgIdList, List<string> materialFilter, string GUIDStr, DateTime EstimateTime, decimal safeParam)
        {
            // Builds the SQL IN list from orgIdList, or from the distinct dish orgs when that list
            // is empty; e.g. no orgIdList and dishes from orgs 100, 100 and 200 give "(100,200)".
            string orgId = "(" + string.Join<long>(",", orgIdList.Count > 0 ? orgIdList : foodData.Select(f => f.FOrgID).Distinct().ToList()) + ")";
            bool result = false;
            string materialFilterStr = string.Empty;
            if (materialFilter != null && materialFilter.Count > 0)//物料过滤
            {
                // The clauses are joined with AND and their field names are rewritten to the TDM
                // and TDM_L aliases that both expansion branches use, so the same text can be
                // appended to each branch; e.g. "FMaterialNumber like 'A%'" becomes " Where
                // TDM.FNumber like 'A%'".
                materialFilterStr = " Where " + string.Join(" AND ", materialFilter).Replace("FMaterialNumber", "TDM.FNumber").Replace("FMaterialName", "TDM_L.FName");
            }
            // Meal times and the source bill number come from the first dish only, and every
            // header in the batch is stamped with those two values.
            string FMealTimes = foodData.Count > 0 ? foodData[0].FMealTimes : "";//用餐时间
            string FSrcBillNo = foodData.Count > 0 ? foodData[0].FBillNo : "";//菜单计划单号
            // Quotes are doubled because these three values are inlined into SQL string literals
            // below; e.g. O'Neil becomes O''Neil.
            string sqlGUIDStr = (GUIDStr ?? string.Empty).Replace("'", "''");
            string sqlMealTimes = (FMealTimes ?? string.Empty).Replace("'", "''");
            string sqlSrcBillNo = (FSrcBillNo ?? string.Empty).Replace("'", "''");
            //创建菜品临时表

            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();

            // The three temporary tables hold dishes, summed materials and staged bill rows; the
            // finally block drops all three.
            string pubFoodTableName = dbService.CreateTemporaryTableName(ctx);
            string pubMaterialTableName = dbService.CreateTemporaryTableName(ctx);
            string pubEstimateGoodsTableName = dbService.CreateTemporaryTableName(ctx);
            StringBuilder strSql = new StringBuilder();
            // The create statement and the dish inserts build up in one script, which runs once
            // after the other two tables are added.
            strSql.AppendLine(" create table " + pubFoodTableName);
            strSql.AppendLine(" (  ");
            strSql.AppendLine(" 	FSHOPID int ,  ");
            strSql.AppendLine(" 	DEPTID int ,  ");
            strSql.AppendLine(" 	FOODID int ,  ");
            strSql.AppendLine(" 	QTY decimal(23,10)  ");
            strSql.AppendLine(" )  ");
            // After the loop this holds the org of the last dish, and that org alone is later used
            // to read the FVendorIdOrg parameter for the whole batch.
            long FShopId = 0;
            IxbeNo.DE.Contracts.ICommonService service = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
            string str = "";
            foreach (FoodInfo food in foodData)
            {
                FShopId = food.FOrgID;
                long DepId = 0;
                long FoodId = food.FFoodID;
                decimal qty = food.FQty;
                // Dishes without meal times keep their department only when the shop's
                // FDeptCheckBox parameter equals "true" in any letter case; otherwise department 0
                // merges all such dishes of a shop into one bill.
                if (string.IsNullOrWhiteSpace(food.FMealTimes))
                {
                    str = service.GetSystemProfile(ctx, FShopId, "DE_CD_SystemParameter", "FDeptCheckBox", false).ToString();
                    if (StringUtils.EqualsIgnoreCase(str, "true"))
                    {
                        DepId = food.FDeptID;
                    }
                    else
                    {
                        DepId = 0;
                    }
                }
                else//用餐口使用自己的部门
                {
                    DepId = food.FDeptID;
                }
                // Dishes with zero or negative quantity are not inserted, so they add no material
                // demand.
                if (qty > 0)
                {
                    strSql.AppendLine(" INSERT INTO " + pubFoodTableName + "(FSHOPID,DEPTID,FOODID,QTY)  ");
                    strSql.AppendLine(" values ( " + FShopId + "," + DepId + "," + FoodId + "," + qty + ")");
                }
            }
            //创建物料临时表
            strSql.AppendLine(" create table " + pubMaterialTableName);
            strSql.AppendLine(" (  ");
            strSql.AppendLine(" 	FSHOPID int ,  ");
            strSql.AppendLine(" 	DEPTID int ,  ");
            strSql.AppendLine(" 	FMATERIALID int ,  ");
            strSql.AppendLine(" 	BOMTOTALQTY decimal(23,10),  ");
            strSql.AppendLine(" 	rowgroup int,  ");
            strSql.AppendLine(" 	rowrank int,  ");
            strSql.AppendLine(" 	rownum int,  ");
            strSql.AppendLine(" 	FPurchaseOrgId int ");
            strSql.AppendLine(" ) ; ");
            //创建物料要货单中间表
            strSql.AppendLine(" create table " + pubEstimateGoodsTableName);
            strSql.AppendLine(" (  ");
            strSql.AppendLine(" 	FID int ,  ");
            strSql.AppendLine(" 	FEntryID int,  ");
            strSql.AppendLine(" 	FSHOPID int ,  ");
            strSql.AppendLine(" 	DEPTID int ,  ");
            strSql.AppendLine(" 	FMATERIALID int ,  ");
            strSql.AppendLine(" 	BOMTOTALQTY decimal(23,10),  ");
            strSql.AppendLine(" 	FMINSTOCK decimal(23,10) ,  ");
            strSql.AppendLine(" 	FSAFESTOCK decimal(23,10) ,  ");
            strSql.AppendLine(" 	FBASEUNITID int ,  ");
            strSql.AppendLine(" 	FSTOREUNITID int ,  ");
            strSql.AppendLine(" 	FEXTAUXUNITID int ,  ");
            strSql.AppendLine(" 	rowgroup int,  ");
            strSql.AppendLine(" 	rowrank int,  ");
            strSql.AppendLine(" 	rownum int,  ");
            strSql.AppendLine(" 	FPurchaseOrgId int ");
            strSql.AppendLine(" ) ; ");

            // Runs the table creation and the dish inserts together; the builder is then cleared
            // and reused for the next statements.
            DBUtils.Execute(ctx, strSql.ToString());
            strSql.Clear();
            // Declared outside the try block because the post-processing after the drop loads the
            // new bills by these header ids.
            List<long> primaryKeys = new List<long>();
            try
            {
                strSql.AppendLine(" INSERT INTO " + pubMaterialTableName + "(FSHOPID,DEPTID,FMATERIALID,FPurchaseOrgId,BOMTOTALQTY ,rowgroup,rowrank,rownum)  ");
                // aaa is the shop_department key. dense_rank over it numbers the bills, row_number
                // within it gives the line sequence ordered by material number, and the global
                // row_number numbers every row. E.g. shop 100 dept 0 with M1 and M2, and shop 100
                // dept 5 with M3, give rowgroup 1,1,2; rowrank 1,2,1; rownum 1,2,3.
                strSql.AppendLine(" SELECT FSHOPID,DEPTID,FMATERIALID,st.FRELATIONORGID,SUM(BOMTOTALQTY) AS BOMTOTALQTY ,dense_rank() OVER(ORDER BY aaa) as rowgroup,  ");
                strSql.AppendLine(" row_number() over(partition by aaa order by FNumber) as rowrank,row_number() over(order by aaa,FNumber) as rownum FROM ");
                strSql.AppendLine(" ( " );
                // 1.物料组合对象
                strSql.AppendLine(" SELECT C.FSHOPID,C.DEPTID,(TO_CHAR(C.FSHOPID)||'_'||TO_CHAR(C.DEPTID)) as aaa,C.FOODID,C.QTY,TDMB.FMATERIALID,TDM.FNumber,TDMB.FQTY AS BOMQTY,TDMB.FUnitWoolQty*C.QTY * " + safeParam);
                strSql.AppendLine(" AS BOMTOTALQTY ");
                strSql.AppendLine(" FROM "+pubFoodTableName +"  C ");
                strSql.AppendLine(" INNER JOIN POS_FoodMaterialDef PFM ON PFM.ffoodid = C.FOODID AND PFM.FDOCUMENTSTATUS = 'C' AND PFM.FFORBIDSTATUS = 'A' AND PFM.FISDEFAULT = 1");
                strSql.AppendLine(" INNER JOIN t_TALNOVEL_MaterialList TDMB ON TDMB.fid = PFM.fid AND TDMB.FORDERGOODS = 1");
                strSql.AppendLine(" INNER JOIN T_BD_MATERIAL TDM ON TDM.FMATERIALID = TDMB.FMATERIALID AND TDM.FUSEORGID = C.FSHOPID AND TDM.FDOCUMENTSTATUS='C' AND TDM.FFORBIDSTATUS = 'A' ");
                strSql.AppendLine(" INNER JOIN T_BD_MATERIAL_L TDM_L ON TDM_L.FMATERIALID = TDM.FMATERIALID ");
                strSql.AppendLine(" INNER JOIN T_DEBD_MaterialDining TDMD ON TDMD.FMATERIALID = TDM.FMATERIALID AND TDMD.FRACKSTATUS = 'A' ");
                strSql.AppendLine($" {materialFilterStr} ");
                // UNION ALL keeps duplicate rows, so a material reached from several dishes is
                // added up by the outer GROUP BY and not collapsed.
                strSql.AppendLine("UNION ALL");
                // 2.单物料对象
                strSql.AppendLine(" SELECT C.FSHOPID,C.DEPTID,(TO_CHAR(C.FSHOPID)||'_'||TO_CHAR(C.DEPTID)) as aaa,C.FOODID,C.QTY,TDM.FMATERIALID,TDM.FNumber,1 AS BOMQTY,1*C.QTY * " + safeParam);
                strSql.AppendLine(" AS BOMTOTALQTY ");
                strSql.AppendLine(" FROM "+pubFoodTableName +" C ");
                strSql.AppendLine(" INNER JOIN POS_FoodDEF PF ON PF.FIFFROMMATERIAL = '1' AND PF.FOODID = C.FOODID ");
                strSql.AppendLine(" AND NOT EXISTS(SELECT 1 FROM POS_FoodMaterialDef PFD WHERE PFD.FFoodId=PF.FOODID AND PFD.FISDEFAULT = 1 AND PFD.FDOCUMENTSTATUS = 'C' AND PFD.FFORBIDSTATUS = 'A' ) ");
                strSql.AppendLine(" INNER JOIN T_BD_MATERIAL TDM ON TDM.FMASTERID = PF.FMATERIALID AND TDM.FUSEORGID = PF.FUSEORGID AND TDM.FDOCUMENTSTATUS='C' AND TDM.FFORBIDSTATUS='A' ");
                strSql.AppendLine(" INNER JOIN T_BD_MATERIAL_L TDM_L ON TDM_L.FMATERIALID = TDM.FMATERIALID");
                strSql.AppendLine(" INNER JOIN T_DEBD_MaterialDining TDMD ON TDMD.FMATERIALID = TDM.FMATERIALID AND TDMD.FRACKSTATUS = 'A' ");
                // 单物料过滤条件使用t_BD_MaterialBase
                strSql.AppendLine(" INNER JOIN t_BD_MaterialBase TBMB ON TBMB.FMATERIALID=TDM.FMATERIALID ");
                strSql.AppendLine($" {materialFilterStr} )D");
                // Each shop is matched to the related org of its default relation entry of type
                // 104, which becomes FPurchaseOrgId; shops with no match get NULL, which the
                // header insert turns into 0.
                strSql.AppendLine(" LEFT JOIN (SELECT TOBE.FORGID,TOBE.FRELATIONORGID FROM t_org_bizrelationEntry TOBE " );
                strSql.AppendLine(" INNER JOIN t_org_bizrelation TOB ON (TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID AND TOB.FBRTYPEID = 104)  ");
                strSql.AppendLine(" WHERE  TOBE.FISDEFAULT = 1) st ON st.FORGID = D.FSHOPID ");
                // Sums quantities per shop, department and material; the ranking columns are
                // computed over these grouped rows.
                strSql.AppendLine(" GROUP BY FSHOPID,DEPTID,aaa,FMATERIALID,FNumber,FRELATIONORGID ; ");
                DBUtils.Execute(ctx, strSql.ToString());
                strSql.Clear();
                // rowCount is the number of material rows and groupCount the number of
                // shop/department bills; if either is zero nothing is inserted and the result
                // stays false.
                int rowCount = DBUtils.ExecuteScalar<int>(ctx, $"select Count(1) from (select DISTINCT rownum from " +pubMaterialTableName +" ) st ", 0);//获取中间表条数
                int groupCount = DBUtils.ExecuteScalar<int>(ctx, $"select Count(1) from (select DISTINCT rowgroup from " +pubMaterialTableName +" ) st ", 0);//获取组数
                if (rowCount != 0 && groupCount != 0)
                {
                    // Reserves groupCount header ids and rowCount entry ids. The inserts use only
                    // the first value of each and add the ranks to it: start FID 5000 with
                    // rowgroup 2 gives 5001, and start entry 9000 with rownum 3 gives 9002.
                    primaryKeys = new SequenceReader(ctx).GetSequence<long>("DE_EstimateGoods", groupCount).ToList<long>();
                    long startFID = Convert.ToInt64(primaryKeys[0]);
                    long[] ees = new SequenceReader(ctx).GetSequence<long>("DE_EstimateGoodsEntry", rowCount).ToArray();
                    long startEntryID = ees[0];
                    strSql.AppendLine("/*dialect*/ insert into " + pubEstimateGoodsTableName + "(FID,FEntryID,FSHOPID,DEPTID,FMATERIALID,FPurchaseOrgId,BOMTOTALQTY,FMINSTOCK,FSAFESTOCK,FBASEUNITID,FSTOREUNITID,FEXTAUXUNITID,rowgroup ,rowrank ,rownum) " );
                    strSql.AppendLine(" select rowgroup - 1 + " + startFID.ToString() + " as FID,rownum - 1 + " + startEntryID.ToString() + " as FEntryID,FSHOPID,DEPTID,T1.FMATERIALID,T1.FPurchaseOrgId,BOMTOTALQTY,TBMS.FMINSTOCK,TBMS.FSAFESTOCK,TBMB.FBASEUNITID,TBMS.FSTOREUNITID,TBMS.FAUXUNITID,rowgroup ,rowrank ,rownum ");
                    strSql.AppendLine(" from " +pubMaterialTableName +" T1   ");
                    // Left joins keep materials that have no base or stock row; their units and
                    // stock limits are staged as NULL.
                    strSql.AppendLine(" LEFT JOIN T_BD_MaterialBase TBMB ON TBMB.FMATERIALID = T1.FMATERIALID   ");
                    strSql.AppendLine(" LEFT JOIN T_BD_MATERIALSTOCK TBMS ON TBMS.FMATERIALID = T1.FMATERIALID   ");

                    // The statements are collected and sent in one ExecuteBatch call, so staging,
                    // headers, entries and the follow-up updates all run after the ids exist.
                    List<SqlObject> bulkSqlLists = new List<SqlObject>();
                    bulkSqlLists.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    strSql.Clear();
                    strSql.AppendLine("/*dialect*/ INSERT INTO T_DE_EstimateGoods(FID,FFormId,FBILLTYPEID,FAPPLYDATE,FESTIMATEDATE,FCREATEDATE,FMODIFYDATE,FCREATORID,FMODIFIERID,FREQUIREORGID,FREQUIREDEPTID,FPurchaseOrgId,FBILLSTATUS,ESTIMATEBATCHID,FAUTOPUSHWAY,FMealTimes,FSrcBillNo ) " );
                    // One header per FID, created with status 'Z' and no bill number, which are
                    // filled in per header later. GUIDStr is stored as ESTIMATEBATCHID, linking
                    // the headers and entries of this run and used to find them again.
                    strSql.AppendLine($" SELECT FID,'DE_CD_EstimateGoods','552dc1f582cde7','{EstimateTime}',GETDATE(),GETDATE(),GETDATE(),{ctx.UserId},{ctx.UserId},FSHOPID,DEPTID,isnull(FPurchaseOrgId,0),'Z','{sqlGUIDStr}','0','{sqlMealTimes}','{sqlSrcBillNo}' FROM {pubEstimateGoodsTableName}  "+ " GROUP BY FID,FSHOPID,DEPTID,FPurchaseOrgId;  ");
                    // FSeq comes from rowrank, and both estimate quantities start as the summed
                    // quantity, to be recalculated later. The default purchase org is the
                    // material's purchase org if nonzero, else the shop's related org, else the
                    // shop; e.g. 0 and 300 give 300. The inner joins drop staged rows that lack
                    // dining or purchase records.
                    strSql.AppendLine($@" INSERT INTO T_DE_EstimateGoodsEntry
                (FID,FEntryID,FSeq,FMATERIALID,FBASEUNITID,FUNITID,FMRPCLOSESTATUS,FESTIMATEQTY,FESTIMATEBASEQTY,ESTIMATEBATCHID,FEXTAUXUNITID,FSTOCKUNITID,FINVSTOCKQTY,FMINSTOCKQTY,FSAFESTOCKQTY,FisDelivery,Fisownpurchase,Fcdorgid,FDEFAULTVENDORID,FCHOOSEWAYTOPUSH,FDEFAULTPURCHASEORGID) 
                SELECT TU.FID,TU.FEntryID,rowrank,TU.FMATERIALID,TU.FBASEUNITID ,TDM.FGOODSUNITID,'A',BOMTOTALQTY,BOMTOTALQTY,'{sqlGUIDStr}',FEXTAUXUNITID,TU.FSTOREUNITID,0,FMINSTOCK,FSAFESTOCK,TDM.FisDelivery,TDM.Fisownpurchase,TDM.Fcdorgid,ISNULL(TBMP.FDEFAULTVENDORID,0), '0',
                CASE WHEN TBMP.FPURCHASEORGID <> 0 THEN TBMP.FPURCHASEORGID WHEN ST.FRELATIONORGID <> 0 THEN ST.FRELATIONORGID  ELSE TU.FSHOPID END
                FROM {pubEstimateGoodsTableName} TU 
                INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TU.FMATERIALID
                INNER JOIN T_DEBD_MaterialDining TDM ON TDM.FMATERIALID = TBM.FMATERIALID
                INNER JOIN t_bd_MaterialPurchase TBMP ON TBMP.FMATERIALID = TBM.FMATERIALID  
                LEFT JOIN (SELECT FORGID,TOBE.FRELATIONORGID 
                FROM t_org_bizrelationEntry TOBE
                INNER JOIN t_org_bizrelation TOB ON TOB.FBIZRELATIONID = TOBE.FBIZRELATIONID AND TOB.FBRTYPEID = 104 and TOBE.FISDEFAULT = 1  AND TOB.FDOCUMENTSTATUS = 'A'
                WHERE FORGID in {orgId}) ST ON ST.FORGID = TU.FSHOPID ;"); 
                    bulkSqlLists.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    strSql.Clear();
                    //供应组织带出供应商是采购组织的默认供应商 只在[供应组织和需求组织不同]时生效
                    string FVendorIdOrg = service.GetSystemProfile(ctx, FShopId, "DE_CD_SystemParameter", "FVendorIdOrg", "0").ToString();
                    if (StringUtils.EqualsIgnoreCase(FVendorIdOrg, "0"))
                    {
                        strSql.AppendLine($@"/*dialect*/ Update TDEE 
                    set FDEFAULTVENDORID = ISNULL(TBMP.FDEFAULTVENDORID,0)
                    FROM T_DE_EstimateGoods TDE
                    INNER JOIN  T_DE_EstimateGoodsEntry TDEE ON TDEE.FID = TDE.FID AND TDEE.FDEFAULTPURCHASEORGID <> TDE.FREQUIREORGID
                    INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDEE.FMATERIALID 
                    INNER JOIN T_BD_MATERIAL TBM2 ON TBM2.FMASTERID = TBM.FMASTERID AND TBM2.FUSEORGID = TDEE.FDEFAULTPURCHASEORGID
                    INNER JOIN t_bd_MaterialPurchase TBMP ON TBMP.FMATERIALID = TBM2.FMATERIALID 
                    where TDE.ESTIMATEBATCHID = '{sqlGUIDStr}' ;");
                    }

                    // The source meal plan is flagged only when the first dish had meal times.
                    if (!string.IsNullOrWhiteSpace(FMealTimes))//生成标识
                    {
                        strSql.AppendLine($" update T_GM_CateringMealPlan set FIsGenerateEstimateGoods='1' where FBillNo='{sqlSrcBillNo}' ");
                    }
                    // A third batch item is added only when the vendor update or the plan flag was
                    // written.
                    if (strSql.Length > 0)
                    {
                        bulkSqlLists.Add(new SqlObject(strSql.ToString(), new List<SqlParam>()));
                    }
                    DBUtils.ExecuteBatch(ctx, bulkSqlLists);//执行批量sql
                    result = true;
                }
            }
            catch (System.Exception ex)
            {
                // Any failure is rethrown with a fixed prefix; only the original message text is
                // carried into the new exception.
                throw new Exception("生成物料预估要货单异常！" + ex.Message);
            }
            finally
            {
                // Runs on success, failure, or when nothing was generated, so the three temporary
                // tables never outlive the call.
                string dropSql = string.Format("DROP TABLE {0} ; DROP TABLE {1}; DROP TABLE {2};", pubFoodTableName, pubMaterialTableName, pubEstimateGoodsTableName);
                DBUtils.Execute(ctx, dropSql);
            }

            // Post-processing runs only when the batch insert completed.
            if (result)
            {
                string getSql = string.Format(@"select FID,FREQUIREORGID,FREQUIREDEPTID,ROW_NUMBER() over( order by FID) as ROWSC from T_DE_EstimateGoods where ESTIMATEBATCHID = '{0}'", sqlGUIDStr);
                DynamicObjectCollection TsData = DBUtils.ExecuteDynamicObject(ctx, getSql, null, null, CommandType.Text, new SqlParam[0]);
                List<DynamicObject> BillInfo = new List<DynamicObject>();
                FormMetadata meta = MetaDataServiceHelper.Load(ctx, "DE_CD_EstimateGoods", true) as FormMetadata;
                // Loads the full bill objects by the reserved header ids so GetBillNo can produce
                // one number per header; noInfo[i] is paired with TsData[i] by position.
                BillInfo = BusinessDataServiceHelper.Load(ctx, primaryKeys.Select(p => p.ToString()).ToArray<string>(), meta.BusinessInfo.GetDynamicObjectType()).ToList<DynamicObject>();
                List<BillNoInfo> noInfo = common.GetBillNo(ctx, "DE_CD_EstimateGoods", TsData.Count(), BillInfo);//获取要货计划单单据编码

                // Currency and rate type come from the first header's requiring org and are
                // applied to every bill of the batch; if the lookup returns null, both stay 0.
                long orgid = CommonExpand.GetDynamicValue<long>(TsData.First(), "FREQUIREORGID", 0);
                JSONObject defaultCurrencyAndRateType = DECommon.GetDefaultCurrencyAndExchangeTypeByOrgId(ctx, orgid);
                long defaultCurrency = 0;
                long ratetype = 0;
                if (defaultCurrencyAndRateType != null)
                {
                    defaultCurrency = Convert.ToInt64(defaultCurrencyAndRateType["FCyForID"]);
                    ratetype = Convert.ToInt64(defaultCurrencyAndRateType["FRateType"]);
                }

                for (int i = 0; i < TsData.Count(); i++)
                {
                    long Currorgid = Convert.ToInt64(TsData[i]["FREQUIREORGID"]);
                    long currid = defaultCurrency;
                    //先更新单据行汇率
                    string rateUpdateSql = "Update T_DE_EstimateGoods set FBILLNO = '{0}' ,FBILLSTATUS = 'A'";
                    rateUpdateSql += ",FCurrencyIdBase = '" + defaultCurrency + "',FCurrencyId = '" + currid + "',FExchangeTypeId = '" + ratetype + "',FEXCHANGERATE = 1 ";
                    rateUpdateSql += @" where  ESTIMATEBATCHID = '{1}' and FREQUIREORGID = '{2}' and FID = '{3}'";
                    DBUtils.Execute(ctx, string.Format(rateUpdateSql, noInfo[i].BillNo, sqlGUIDStr, Currorgid, TsData[i]["FID"].ToString()));
                    // FDeptCheckBox is re-read for this header's org and passed with its
                    // department to SetInvSotckBaseQty, which runs before the entry query below.
                    str = service.GetSystemProfile(ctx, Currorgid, "DE_CD_SystemParameter", "FDeptCheckBox", false).ToString();
                    long FREQUIREDEPTID = Convert.ToInt64(TsData[i]["FREQUIREDEPTID"]);
                    //更新 库存物理量；  
                    SetInvSotckBaseQty(ctx,Currorgid, FREQUIREDEPTID, TsData[i]["FID"].ToString(), str);

                    //参数设置
                    string FIsInInvStock = service.GetSystemProfile(ctx, Currorgid, "DE_CD_SystemParameter", "FIsInInvStock", false).ToString();
                    string FIsInMinStock = service.GetSystemProfile(ctx, Currorgid, "DE_CD_SystemParameter", "FIsInMinStock", false).ToString();
                    string FIsInWayQty = service.GetSystemProfile(ctx, Currorgid, "DE_CD_SystemParameter", "FIsInWayQty", false).ToString();
                    string FIsInSafeStock = service.GetSystemProfile(ctx, Currorgid, "DE_CD_SystemParameter", "FIsInSafeStock", false).ToString();
                    string FIsPickUp = service.GetSystemProfile(ctx, Currorgid, "DE_CD_SystemParameter", "FIsPickUp", true).ToString();//是否允许取整
                    string FPickUpType = service.GetSystemProfile(ctx, Currorgid, "DE_CD_SystemParameter", "FPickUpType", "2").ToString();//计算净需求量 进位
                    //策略分配
                    string FEntrySql = string.Format(@"select TDE.FEntryID,TDE.FMATERIALID,TBM.FMASTERID,FESTIMATEBASEQTY,FInvStockQty,FSafeStockQty,FMinStockQty,FNetDemandQty,FMINPOQTY,FINCREASEQTY,TDE.FUnitID,FBaseUnitID,FEXTAUXUNITID,TDE.FSTOCKUNITID
                        FROM T_DE_EstimateGoodsEntry TDE 
                        INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TDE.FMATERIALID 
                        INNER JOIN T_BD_MATERIALPLAN TBMP ON TBMP.FMATERIALID = TDE.FMATERIALID WHERE TDE.fid = '{0}' ", TsData[i]["FID"].ToString());
                    DynamicObjectCollection TsEntryData = DBUtils.ExecuteDynamicObject(ctx, FEntrySql, null, null, CommandType.Text, new SqlParam[0]);
                    Dictionary<long, decimal> dicInWayQty = new Dictionary<long, decimal>();
                    List<long> materialIds = TsEntryData.Select(p => Convert.ToInt64(p["FMATERIALID"])).Distinct().ToList();
                    //获取在途量
                    DateTime sDateTime = TimeServiceHelper.GetSystemDateTime(ctx);
                    dicInWayQty = GetStockQtyServiceHelper.GetInwayQty(ctx, Currorgid, Convert.ToDateTime(sDateTime.ToShortDateString()), materialIds);
                    string sqlEntry = string.Empty;
                    for (int j = 0; j < TsEntryData.Count(); j++)
                    {
                        decimal BOMTOTALQTY = Convert.ToDecimal(TsEntryData[j]["FESTIMATEBASEQTY"]);//基本预估要货量
                        decimal FInvStockQty = Convert.ToDecimal(TsEntryData[j]["FInvStockQty"]);//当前可用量(物流量)
                        decimal FMinPOQty = Convert.ToDecimal(TsEntryData[j]["FMinPOQty"]);
                        decimal FIncreaseQty = Convert.ToDecimal(TsEntryData[j]["FIncreaseQty"]);
                        long FMASTERID = Convert.ToInt64(TsEntryData[j]["FMASTERID"]);
                        long FMATERIALID = Convert.ToInt64(TsEntryData[j]["FMATERIALID"]);
                        long FUnitID = Convert.ToInt64(TsEntryData[j]["FUnitID"]);//默认预估单位
                        long FSTOCKUNITID = Convert.ToInt64(TsEntryData[j]["FSTOCKUNITID"]);//库存单位
                        long FBaseUnitID = Convert.ToInt64(TsEntryData[j]["FBaseUnitID"]);//基本单位
                        long FEXTAUXUNITID = Convert.ToInt64(TsEntryData[j]["FEXTAUXUNITID"]);//辅助单位
                                                                                              //预估要货单位转化成库存单位
                        UnitConvert UnitConvertStockUnit = getUnitConvert(ctx, FMASTERID, FSTOCKUNITID, FUnitID);
                        //预估要货单位转化成基本单位
                        UnitConvert UnitConvertBaseUnit = getUnitConvert(ctx, FMASTERID, FBaseUnitID, FUnitID);
                        //基本单位转化成预估要货单位基本单位
                        UnitConvert UnitConversionBaseUnit = getUnitConvert(ctx, FMASTERID, FUnitID, FBaseUnitID);
                        // A material missing from the in-transit result counts as 0.
                        decimal InWayQty = 0;
                        if (dicInWayQty.Keys.Contains(FMATERIALID))
                        {
                            InWayQty = UnitConvertBaseUnit.ConvertQty(dicInWayQty[FMATERIALID]);//在途量
                        }
                        decimal FInvStockBaseQty = UnitConvertBaseUnit.ConvertQty(FInvStockQty);//按照默认带出单位库存物理量
                        decimal FMinStockQty = UnitConvertStockUnit.ConvertQty(Convert.ToDecimal(TsEntryData[j]["FMinStockQty"]));//最低库存
                        decimal FSafeStockQty2 = UnitConvertStockUnit.ConvertQty(Convert.ToDecimal(TsEntryData[j]["FSafeStockQty"]));//安全库存
                        // Worked case with all four flags true: estimate 100 − stock 30 + minimum
                        // 10 − in transit 20 + safety 15 = 75; each term is included only when its
                        // flag is "true".
                        decimal FNetDemandQty = BOMTOTALQTY;//净需求量计算出来的值为预估要货单位的值
                        decimal FNetDemandBaseQty = UnitConvertBaseUnit.ConvertQty(FNetDemandQty);//默认带出净需求量转换为转换成预估要货基本单位进行计算
                        if (StringUtils.EqualsIgnoreCase(FIsInInvStock, "true"))
                        {
                            FNetDemandBaseQty -= FInvStockBaseQty;
                        }

                        if (StringUtils.EqualsIgnoreCase(FIsInMinStock, "true"))
                        {
                            FNetDemandBaseQty += FMinStockQty;
                        }

                        if (StringUtils.EqualsIgnoreCase(FIsInWayQty, "true"))
                        {
                            FNetDemandBaseQty -= InWayQty;
                        }

                        if (StringUtils.EqualsIgnoreCase(FIsInSafeStock, "true"))
                        {
                            FNetDemandBaseQty += FSafeStockQty2;
                        }

                        // A negative result, e.g. 20 − 30, becomes 0 before the minimum order and
                        // increment rules are applied.
                        if (FNetDemandBaseQty < 0)
                        {
                            FNetDemandBaseQty = 0;
                        }

                        FNetDemandBaseQty = SchemeServiceHelper.setToMinPoQTY(ctx, FNetDemandBaseQty, FMATERIALID, FMinPOQty, FIncreaseQty);
                        if (StringUtils.EqualsIgnoreCase(FIsPickUp, "true"))
                        {
                            // Rounds to 0 decimals with the mode given by the FPickUpType number,
                            // only when FIsPickUp is "true".
                            Kingdee.BOS.Core.Enums.BOSEnums.Enu_RoundType roundType = (Kingdee.BOS.Core.Enums.BOSEnums.Enu_RoundType)Convert.ToInt32(FPickUpType);
                            FNetDemandBaseQty = FieldFormatterUtil.MathRound(FNetDemandBaseQty, roundType, 0);
                        }
                        FNetDemandQty = UnitConversionBaseUnit.ConvertQty(FNetDemandBaseQty);//净需求量
                        // The estimate quantity inserted earlier is overwritten with the summed
                        // quantity converted by the base-unit converter.
                        decimal FESTIMATEQTY = UnitConvertBaseUnit.ConvertQty(BOMTOTALQTY);//更新预估要货量
                        decimal FEXTAUXQTY = 0;
                        // The extra auxiliary quantity is computed from the net demand only when
                        // the entry has such a unit; otherwise it stays 0.
                        if (FEXTAUXUNITID != 0)
                        {
                            UnitConvert UnitConversion = getUnitConvert(ctx, FMASTERID, FBaseUnitID, FEXTAUXUNITID);
                            FEXTAUXQTY = UnitConversion.ConvertQty(FNetDemandQty);
                        }
                        // One update per entry is appended, separated by semicolons, and all of
                        // them run as one script per bill; the need quantities copy the net demand
                        // and the net-demand auxiliary quantity copies the auxiliary quantity.
                        sqlEntry += string.Format(@"Update T_DE_EstimateGoodsEntry set FNetDemandQty = {0},FNetDemandBaseQty = {1},FESTIMATEQTY = {2},FInvStockQty = {3} ,
               FINWAYQTY = {4},FNEEDQTY = {0},FNEEDBASEQTY = {1},FEXTAUXQTY = {5},FNETDEMANDEXTAUXQTY = {5},FMinStockQty = {6},FSafeStockQty = {7} where FEntryID = {8}; ",
             FNetDemandQty, FNetDemandBaseQty, FESTIMATEQTY, FInvStockBaseQty, InWayQty, FEXTAUXQTY, FMinStockQty, FSafeStockQty2, TsEntryData[j]["FEntryID"].ToString());
                    }

                    DBUtils.Execute(ctx, sqlEntry);
                }
            }
            // True only when material rows were generated and the batch ran; false when the dishes
            // produced no materials; errors surface as exceptions.
            return result;
        }
    }
}
