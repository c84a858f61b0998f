using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.SQL;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata.EntityElement;
using IxbeNo.Core.SCM.STK;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.Contracts;
using IxbeNo.SCM.Contracts;
using IxbeNo.SCM.App.Core;
using IxbeNo.DE.SCM.Contracts;
using IxbeNo.SCM.App;
using IxbeNo.BD.Contracts;
using IxbeNo.Core.BD;
using StockCountType = IxbeNo.DE.Core.StockCountType;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// Instances carry state between calls: the gain and loss bill type ids are replaced by
    /// SetDefaultBillType, and the metadata and cache fields are overwritten for each template that
    /// SeparateBill handles.
    /// </summary>
    public class StockCountService: IxbeNo.DE.SCM.Contracts.IStockCountService
    {
        /// <summary>
        /// Bill type id written to the header of every generated job bill (BillTypeID_Id);
        /// SeparateBill also loads it to fill the BillTypeID reference object next to it.
        /// </summary>
        private const string COUNTINPUTBILLTYPE = "10985d2448f14595bd8f5e8df82ba6cf";
        /// <summary>
        /// Gain bill type id for standard entries. It is not const because SetDefaultBillType
        /// overwrites it, together with VMIGAINBILLTYPE, with the default STK_StockCountGain bill
        /// type when the database marks one, so this literal only applies when no default exists.
        /// </summary>
        private string STANDGAINBILLTYPE = "8a8d6788913e4de087ca8547fc23af6d";
        private string VMIGAINBILLTYPE = "8a8d6788913e4de087ca8547fc23af6d";
        /// <summary>
        /// Loss bill type id for standard entries; SetDefaultBillType replaces it with the default
        /// STK_StockCountLoss bill type when one is marked default.
        /// </summary>
        private string STANDLOSSBILLTYPE = "2b3e316465314b4ebe43ff260ded68f4";
        /// <summary>
        /// Loss bill type for VMI entries. Being const, it is the only gain or loss id that
        /// SetDefaultBillType never changes, so VMI rows keep this loss type whatever defaults are
        /// configured.
        /// </summary>
        private const string VMILOSSBILLTYPE = "005056941128bfb811e324e5af9b2b4b";
        /// <summary>
        /// Sort order passed to DataTable.Select when rows are taken for a bill: stock number, then
        /// material number, both ascending. Entry sequence numbers follow this order, and when a
        /// group exceeds 10000 entries the cut between bills falls in this order.
        /// </summary>
        private readonly string SORTSTRING = "FSTOCKNUMBER ASC,FMATNUMBER ASC";

        /// <summary>
        /// Job bill metadata loaded by SeparateBill. GetMaterialDatas reads its FMaterialId field,
        /// and both PushStockCountInput overloads and SaveInputBills build and save objects from
        /// it, so none of them may run before SeparateBill has set it.
        /// </summary>
        private FormMetadata formMetadata;
        /// <summary>
        /// Materials for the current template's rows, keyed by material id and refilled by
        /// GetMaterialDatas. PushStockCountInput indexes it directly for each row, so a row whose
        /// material was not loaded would make the lookup throw.
        /// </summary>
        private Dictionary<long, DynamicObject> _materials;
        /// <summary>
        /// Supplier ids that have VMI business enabled, limited to suppliers that own at least one
        /// row of the current template. Only the presence of a key is read, and the stored bool is
        /// always true.
        /// </summary>
        private Dictionary<long, bool> _vmiSuppliers;

        #region IStockCountService 成员

        /// <summary>
        /// Returns Result true when at least one template produced a saved bill. Example: for ids
        /// {5, 6}, where template 5 has no book rows and template 6 yields bills, count is 1 and
        /// Result is true; if neither yields anything, Result is false with the no-data message.
        /// Any exception, including the KDException SaveInputBills throws when drafting fails, is
        /// logged and returned as Result false with its message instead of propagating.
        /// </summary>
        public ResponseInfo GenerateStockCountInput(Context ctx, long[] ids)
        {
            ResponseInfo resInfo = new ResponseInfo();
            try
            {
                //按物料盘点方案模板
                DynamicObject[] dyc = GetStockCountSchemeTemplet(ctx, ids);

                int count = 0;

                foreach (DynamicObject dy in dyc)
                {
                    //取帐存物料数据
                    DataTable dt = GetStockBillData(ctx, dy);

                    // Because of the && order, SeparateBill only runs for a template whose
                    // snapshot returned rows. A null table (no temporary table was created) and an
                    // empty one are both skipped without loading any metadata.
                    if (dt != null && dt.Rows.Count > 0 && this.SeparateBill(ctx, dt, dy))
                    {
                        count++;
                    }
                }

                if (count > 0)
                {
                    resInfo.Result = true;
                }
                else
                {
                    resInfo.Result = false;
                    resInfo.ReturnValue = "没有需要盘点的数据！";
                }
            }
            catch (Exception err)
            {
                Logger.Error("生成盘点作业表", err.Message,null);
                resInfo.Result = false;
                resInfo.ReturnValue = err.Message;
            }
            return resInfo;
        }

        /// <summary>
        /// Refreshes the book side of an existing job bill. The bill's FBACKUPDATE becomes the end
        /// of the balance range, and a temporary balance table limited to the bill's materials and
        /// stocks is built. A batch of MERGE statements then writes the book quantities, their
        /// conversions and roundings, and finally gain, loss and error. Returns true once the batch
        /// has run; exceptions propagate, and the temporary table is dropped in finally in every
        /// case.
        /// </summary>
        public bool GetInputUpQty(Context ctx, long fid, long orgId)
        {
            string tableId = "";
            bool result = false;
            try
            {
                string sSql = "SELECT FBACKUPDATE FROM T_STK_STKCOUNTINPUT WHERE FID = @Fid";
                List<SqlParam> pars = new List<SqlParam>();
                pars.Add(new SqlParam("@Fid", KDDbType.Int64,fid));
                // With no bill row the scalar falls back to DateTime.MinValue; the value is
                // normalised with BeginDateTimeOfDay before it is used as the end of the range.
                DateTime endDate = DBUtils.ExecuteScalar<DateTime>(ctx, sSql, DateTime.MinValue, pars.ToArray());
                endDate = Kingdee.BOS.Util.DateTimeFormatUtils.BeginDateTimeOfDay(endDate);
                // Item1 holds the single org's begin and end range; Item2 and Item3 are its
                // close-date and start-date maps, passed straight to the StockBillDataService
                // constructor.
                var orgDateInfos = GetDate(ctx, orgId, endDate);

                GetStockDataParameter  parameter = null;
                #region parameter
                // The document filter limits data to materials and stocks that occur in the bill's
                // entries. The two IN lists are independent of each other, so exact combinations
                // are only pinned down later, by the balance filters and by the MERGE join on
                // every dimension.
                parameter = new GetStockDataParameter();
                //把盘点的物料、仓库，作为取单据的范围
                parameter.BillDataCommonFilter = String.Format(
                    @"SETTING[FMATERIALID] IN (SELECT FMATERIALID FROM 
                T_STK_STKCOUNTINPUTENTRY WHERE FID = {0}) AND SETTING[FSTOCKID] IN (SELECT FSTOCKID FROM T_STK_STKCOUNTINPUTENTRY WHERE FID = {0}) ", fid);

                // Balance filter that keeps only balances matching one entry of the bill on every
                // dimension: material, stock, location, BOM, aux property, status, owner type and
                // owner, keeper type and keeper, MTO number and project number. The SQL and Oracle
                // variants differ only in ISNULL versus NVL around the BOM id, where a missing BOM
                // counts as 0.
                parameter.BalDataFilterForSql =
                    String.Format(@" AND EXISTS(SELECT 1 FROM T_STK_STKCOUNTINPUTENTRY TIPTE 
                WHERE TM.FMATERIALID = TIPTE.FMATERIALID AND TSK.FSTOCKID = TIPTE.FSTOCKID AND TI.FSTOCKLOCID = TIPTE.FSTOCKLOCID 
                AND ISNULL(TB.FID,0) = TIPTE.FBOMID AND TI.FAUXPROPID = TIPTE.FAUXPROPID AND TI.FSTOCKSTATUSID = TIPTE.FSTOCKSTATUSID 
                AND TI.FOWNERTYPEID = TIPTE.FOWNERTYPEID AND TON.FITEMID = TIPTE.FOWNERID AND TI.FKEEPERTYPEID = TIPTE.FKEEPERTYPEID
                AND TKP.FITEMID = TIPTE.FKEEPERID AND TI.FMTONO = TIPTE.FMTONO AND TI.FPROJECTNO = TIPTE.FPROJECTNO AND TIPTE.FID = {0} ) ", fid);
                parameter.BalDataFilterForOracle =
                    String.Format(@" AND EXISTS(SELECT 1 FROM T_STK_STKCOUNTINPUTENTRY TIPTE 
                WHERE TM.FMATERIALID = TIPTE.FMATERIALID AND TSK.FSTOCKID = TIPTE.FSTOCKID AND TI.FSTOCKLOCID = TIPTE.FSTOCKLOCID 
                AND NVL(TB.FID,0) = TIPTE.FBOMID AND TI.FAUXPROPID = TIPTE.FAUXPROPID AND TI.FSTOCKSTATUSID = TIPTE.FSTOCKSTATUSID 
                AND TI.FOWNERTYPEID = TIPTE.FOWNERTYPEID AND TON.FITEMID = TIPTE.FOWNERID AND TI.FKEEPERTYPEID = TIPTE.FKEEPERTYPEID
                AND TKP.FITEMID = TIPTE.FKEEPERID AND TI.FMTONO = TIPTE.FMTONO AND TI.FPROJECTNO = TIPTE.FPROJECTNO AND TIPTE.FID = {0}) ", fid);
                #endregion
                StockBillDataService sbService = new StockBillDataService(ctx, orgDateInfos.Item1, orgDateInfos.Item2,orgDateInfos.Item3);
                // The returned temporary table name is stored in tableId before anything else can
                // fail, so the finally block can drop it.
                tableId = sbService.GetStockDataInUseOrg(parameter, true);

                List<SqlObject> sqlObjs = new List<SqlObject>();
                #region sql
                // The first MERGE sets FBASEACCTQTY and FSECACCTQTY from the balance table;
                // through the LEFT JOIN and ISNULL, an entry with no matching balance gets 0. An
                // entry's lot is mapped through the lot master to the row with the same material,
                // use org and number and FBIZTYPE '1', and the balance lot must equal that id,
                // with no lot on both sides comparing as 0 = 0. Produce and expiry dates match
                // when equal or both null. Only entries of materials with FISSNMANAGE '0' are
                // written.
                sSql = string.Format(@"MERGE INTO T_STK_STKCOUNTINPUTENTRY IT
                USING (SELECT T0.FENTRYID,ISNULL(T2.FBASEQTY,0.0) FBASEQTY,ISNULL(T2.FSECQTY,0.0) FSECQTY FROM T_STK_STKCOUNTINPUTENTRY T0 
                LEFT JOIN T_BD_LOTMASTER TL1 ON T0.FLOT = TL1.FLOTID 
                LEFT JOIN T_BD_LOTMASTER TL2 ON TL1.FMATERIALID = TL2.FMATERIALID 
                     AND TL1.FUSEORGID = TL2.FUSEORGID AND TL1.FNUMBER = TL2.FNUMBER AND TL2.FBIZTYPE = '1'
                INNER JOIN T_STK_STKCOUNTINPUT T1 ON T1.FID = T0.FID
                LEFT JOIN {0} T2 ON T1.FSTOCKORGID = T2.FSTOCKORGID AND T0.FMATERIALID = T2.FMATERIALID 
                AND T0.FAUXPROPID = T2.FAUXPROPID AND T0.FKEEPERID = T2.FKEEPERID AND T0.FKEEPERTYPEID = T2.FKEEPERTYPEID 
                AND T0.FOWNERID = T2.FOWNERID AND T0.FOWNERTYPEID = T2.FOWNERTYPEID AND T0.FSTOCKID = T2.FSTOCKID 
                AND T0.FSTOCKLOCID = T2.FSTOCKLOCID AND T0.FSTOCKSTATUSID = T2.FSTOCKSTATUSID AND T0.FBOMID = T2.FBOMID 
                AND T0.FMTONO = T2.FMTONO AND T0.FPROJECTNO = T2.FPROJECTNO AND ISNULL(T2.FLOT, 0) = ISNULL(TL2.FLOTID, 0)
                AND (T0.FPRODUCEDATE = T2.FPRODUCEDATE OR (T0.FPRODUCEDATE IS NULL AND T2.FPRODUCEDATE IS NULL))
                AND (T0.FEXPIRYDATE = T2.FEXPIRYDATE OR (T0.FEXPIRYDATE IS NULL AND T2.FEXPIRYDATE IS NULL))
                INNER JOIN T_BD_MATERIALSTOCK TMS ON T0.FMATERIALID = TMS.FMATERIALID    
                WHERE T0.FID = @InputId AND TMS.FISSNMANAGE ='0'
                ) IT2
                ON (IT.FENTRYID = IT2.FENTRYID)
                WHEN MATCHED THEN UPDATE SET IT.FBASEACCTQTY = IT2.FBASEQTY, IT.FSECACCTQTY = IT2.FSECQTY", tableId);
                List<SqlParam> sqlParams = new List<SqlParam>();
                sqlParams.Add(new SqlParam("@InputId", KDDbType.Int64, fid));
                sqlObjs.Add(new SqlObject(sSql, sqlParams));

                //把初始化数据的库存单位的数量作为单据体当前库存的存在库存单位的数量，
                //然后根据转化关系更新其它数量
                //转化数量
                IUnitConvertService unitConvertService = IxbeNo.SCM.App.ServiceHelper.GetService<IUnitConvertService>();
                // hrroer and hnull adapt the hand-written dialect statements below. hrroer is
                // appended after each MERGE: empty on Oracle and ';' elsewhere, since SQL Server
                // requires a MERGE statement to end with a semicolon. hnull (NVL or ISNULL)
                // replaces the null function in the rounding expressions.
                var hrroer = "";
                var hnull = "";
                string sFid;
                if (ctx.DatabaseType == DatabaseType.Oracle)
                {
                    sFid = ":InputId";
                    hnull = "NVL";
                }
                else
                {
                    sFid = "@InputId";
                    hrroer = ";";
                    hnull = "ISNULL";
                }
                
                sqlParams = new List<SqlParam>();
                sqlParams.Add(new SqlParam(sFid, KDDbType.Int64, fid));

                UnitConvertParam param = new UnitConvertParam(true);
                param.TablePrimaryKey = "FENTRYID";
                param.MaterialFieldName = "FMATERIALID";
                param.SrcUnitFieldName = "FBASEUNITID";
                param.DstUntiFieldName = "FUNITID";
                param.IsMasterId = false;
                param.TableName = "T_STK_STKCOUNTINPUTENTRY";
                param.TableNameAlias = "TR";
                string ConvertSql = unitConvertService.GetUnitConvertSql(param);
                ConvertSql = ConvertSql + string.Format("  WHERE TR.FID = {0} ", sFid);
                string ConvertSqlNew = TransUtil.Translate(ConvertSql, (int)ctx.DatabaseType);
                // Stock-unit book quantity = base book quantity × numerator / denominator of the
                // conversion row. Example: FBASEACCTQTY 24 with numerator 1 and denominator 12
                // gives FACCTQTY 2.
                sSql = string.Format(@"/*dialect*/ 
                merge into T_STK_STKCOUNTINPUTENTRY IT 
                USING ({0}) IT2
                ON (IT.FENTRYID = IT2.FENTRYID)
                WHEN MATCHED THEN UPDATE SET 
                IT.FACCTQTY = IT.FBASEACCTQTY * IT2.FCONVERTNUMERATOR / IT2.FCONVERTDENOMINATOR  {1}", ConvertSqlNew, hrroer);
                sqlObjs.Add(new SqlObject(sSql, sqlParams));
                

                //现存库存单位、现存辅助单位的数量与现存主单位的数量一定要满足单位换算，
                //否则会造成，盘盈盘亏单据生成时，提示辅助单位数量与主单位数量不满足换算
                //先根据主单位的转化率和四舍五入更新

                
                string roundSql =IxbeNo.Core.MFG.EntityHelper.SqlMetaUtil.GetRoundSqlString("T1.FACCTQTY", "TMU", "TMU.FROUNDTYPE");
                // Rounds the converted FACCTQTY with the rounding expression built for the stock
                // unit TMU and its FROUNDTYPE; the helper's ISNULL text is swapped for hnull so
                // the statement also runs on Oracle. It must come after the conversion MERGE
                // because it reads the FACCTQTY that step wrote.
                sSql = string.Format(@"/*dialect*/ 
                merge into T_STK_STKCOUNTINPUTENTRY IT 
                USING (SELECT {0} AS FACCTQTY ,T1.FENTRYID
                 FROM T_STK_STKCOUNTINPUTENTRY T1 INNER JOIN T_BD_UNIT TMU 
                   ON T1.FUNITID = TMU.FUNITID 
                WHERE T1.FID = {1} ) IT2 
                ON (IT.FENTRYID = IT2.FENTRYID)
                WHEN MATCHED THEN UPDATE SET 
                IT.FACCTQTY = IT2.FACCTQTY {2}", roundSql.Replace("ISNULL", hnull),sFid,hrroer);
                sqlObjs.Add(new SqlObject(sSql, sqlParams));

                // Same conversion pattern for the extra auxiliary unit: from the secondary unit
                // (FSECUNITID) to FEXTAUXUNITID, writing FEXTSECACCTQTY from FSECACCTQTY, then
                // rounding it with that unit's rounding type.
                param = new UnitConvertParam(true);
                param.TablePrimaryKey = "FENTRYID";
                param.MaterialFieldName = "FMATERIALID";
                param.SrcUnitFieldName = "FSECUNITID";
                param.DstUntiFieldName = "FEXTAUXUNITID";
                param.IsMasterId = false;
                param.TableName = "T_STK_STKCOUNTINPUTENTRY";
                param.TableNameAlias = "TR";
                ConvertSql = unitConvertService.GetUnitConvertSql(param);
                ConvertSql = ConvertSql + string.Format("  WHERE TR.FID = {0} ", sFid);
                ConvertSqlNew = TransUtil.Translate(ConvertSql, (int)ctx.DatabaseType);
                sSql = string.Format(@"/*dialect*/ 
                merge into T_STK_STKCOUNTINPUTENTRY IT 
                USING ({0}) IT2
                ON (IT.FENTRYID = IT2.FENTRYID)
                WHEN MATCHED THEN UPDATE SET 
                IT.FEXTSECACCTQTY = IT.FSECACCTQTY * IT2.FCONVERTNUMERATOR / IT2.FCONVERTDENOMINATOR {1}", ConvertSqlNew, hrroer);
                sqlObjs.Add(new SqlObject(sSql, sqlParams));
                roundSql = IxbeNo.Core.MFG.EntityHelper.SqlMetaUtil.GetRoundSqlString("T1.FEXTSECACCTQTY", "TMU", "TMU.FROUNDTYPE");
                sSql = string.Format(@"/*dialect*/ 
                merge into T_STK_STKCOUNTINPUTENTRY IT 
                USING (SELECT {0} AS FEXTSECACCTQTY ,T1.FENTRYID
                 FROM T_STK_STKCOUNTINPUTENTRY T1 INNER JOIN T_BD_UNIT TMU 
                   ON T1.FEXTAUXUNITID = TMU.FUNITID 
                WHERE T1.FID = {1} ) IT2 
                ON (IT.FENTRYID = IT2.FENTRYID)
                WHEN MATCHED THEN UPDATE SET 
                IT.FEXTSECACCTQTY = IT2.FEXTSECACCTQTY {2}", roundSql.Replace("ISNULL", hnull), sFid, hrroer);
                sqlObjs.Add(new SqlObject(sSql, sqlParams));

                // Gain, loss and error are decided on base quantities only, and the other units
                // follow the same branch. Examples: book 10, count 12 gives base gain 2, loss 0
                // and FCOUNTERROR ROUND(2/10×100, 2) = 20.00; book 10, count 7 gives base loss 3
                // and error −30.00; book 0, count 5 gives 9999.0; book equal to count, including
                // both 0, gives 0.0. Division only happens in branches where the book quantity is
                // nonzero.
                sSql = string.Format(@"/*dialect*/ 
                merge into T_STK_STKCOUNTINPUTENTRY IT 
                USING (SELECT CASE WHEN T1.FBASECOUNTQTY > T1.FBASEACCTQTY THEN T1.FBASECOUNTQTY - T1.FBASEACCTQTY ELSE 0 END AS FBASEGAINQTY,
                CASE WHEN T1.FBASECOUNTQTY > T1.FBASEACCTQTY THEN T1.FCOUNTQTY - T1.FACCTQTY ELSE 0 END AS FGAINQTY,
                CASE WHEN T1.FBASECOUNTQTY > T1.FBASEACCTQTY THEN T1.FSECCOUNTQTY - T1.FSECACCTQTY ELSE 0 END AS FSECGAINQTY,
                CASE WHEN T1.FBASECOUNTQTY > T1.FBASEACCTQTY THEN T1.FEXTAUXUNITQTY - T1.FEXTSECACCTQTY ELSE 0 END AS FEXTSECGAINQTY,
                CASE WHEN T1.FBASECOUNTQTY < T1.FBASEACCTQTY THEN T1.FBASEACCTQTY - T1.FBASECOUNTQTY ELSE 0 END AS FBASELOSSQTY,
                CASE WHEN T1.FBASECOUNTQTY < T1.FBASEACCTQTY THEN T1.FACCTQTY - T1.FCOUNTQTY ELSE 0 END AS FLOSSQTY,
                CASE WHEN T1.FBASECOUNTQTY < T1.FBASEACCTQTY THEN T1.FSECACCTQTY - T1.FSECCOUNTQTY ELSE 0 END AS FSECLOSSQTY,
                CASE WHEN T1.FBASECOUNTQTY < T1.FBASEACCTQTY THEN T1.FEXTSECACCTQTY - T1.FEXTAUXUNITQTY ELSE 0 END AS FEXTSECLOSSQTY,
                CASE WHEN T1.FBASEACCTQTY = 0 AND T1.FBASECOUNTQTY <> 0 THEN 9999.0 
                WHEN T1.FBASEACCTQTY = T1.FBASECOUNTQTY THEN 0.0
                WHEN T1.FBASECOUNTQTY > T1.FBASEACCTQTY AND T1.FBASEACCTQTY <> 0 THEN ROUND(ABS((T1.FBASECOUNTQTY - T1.FBASEACCTQTY)/T1.FBASEACCTQTY)*100.0,2)
                WHEN T1.FBASEACCTQTY > T1.FBASECOUNTQTY AND T1.FBASEACCTQTY <> 0 THEN ROUND(ABS((T1.FBASEACCTQTY - T1.FBASECOUNTQTY)/T1.FBASEACCTQTY)*(-100.0),2) END
                 AS FCOUNTERROR,T1.FENTRYID
                 FROM T_STK_STKCOUNTINPUTENTRY T1 WHERE T1.FID={0} ) IT2
                ON (IT.FENTRYID = IT2.FENTRYID)
                WHEN MATCHED THEN UPDATE SET 
                IT.FBASEGAINQTY = IT2.FBASEGAINQTY, IT.FGAINQTY = IT2.FGAINQTY, IT.FSECGAINQTY = IT2.FSECGAINQTY,    
                IT.FBASELOSSQTY = IT2.FBASELOSSQTY, IT.FLOSSQTY = IT2.FLOSSQTY, IT.FSECLOSSQTY = IT2.FSECLOSSQTY,    
                IT.FCOUNTERROR = IT2.FCOUNTERROR, IT.FEXTSECGAINQTY = IT2.FEXTSECGAINQTY, IT.FEXTSECLOSSQTY = IT2.FEXTSECLOSSQTY
                {1}
                ", sFid, hrroer);
                sqlObjs.Add(new SqlObject(sSql, sqlParams));
                // ExecuteBatch runs the statements in list order. The order matters: each rounding
                // step reads what its conversion wrote, and the last MERGE reads every book
                // quantity written before it.
                DBUtils.ExecuteBatch(ctx, sqlObjs);
                result = true;
                #endregion
            }
            catch (KDException err)
            {
                result = false;
                // The KDException is rethrown; other exception types also leave the method, and in
                // both cases the finally block still drops the temporary table.
                throw err;
            }
            finally
            {
                // tableId stays empty when GetStockDataInUseOrg was not reached, so only a table
                // that was actually created is dropped.
                if (!string.IsNullOrWhiteSpace(tableId))
                {
                    IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
                    service.DeleteTemporaryTableName(ctx, new string[] { tableId });
                }
    }
            return result;
        }

        //前段校验
        //1、校验相关单据是否反审核（销售清单生成识别出来的盘点作业表单，报损单生成识别出来的盘点作业表单除外）
        //2、校验开始盘点日期30天内的单据是否有未审核
        //3、校验没有结束初始化的库存组织
        //4、校验自动生成的盘点作业表的对应的审核日前的日结下推的各种单据生成是否完整
        public List<CheckItemResult> CheckData(Context ctx, DynamicObject dataObject)
        {
            // Results are collected in a fixed order. The initialization check runs only for
            // source '4', the source PushStockCountInput writes on generated bills; then come the
            // unaudited-document check and the generated-document checks. An empty list means
            // nothing was found; each result carries FCheckResult 1 or 2, which
            // GetCheckItemResult's comment reads as counting allowed and not allowed.
            List<CheckItemResult> results = new List<CheckItemResult>();
            CheckItemResult result = null;
            //4、校验库存组织没有做最后一次物料余额拷贝到期初前提下，不允许根据日结状态生成盘点作业表（自然盘点方案）
            string source = dataObject["Source"].ToString();
            // dataObject must carry Source and Id. Source is converted with ToString, and Id is
            // the job bill id that every check below uses.
            long id = Convert.ToInt64(dataObject["Id"]);
            if (source == "4")
            {
                result = NoEndInitialStockOrg(ctx, id);
                if (result != null)
                    results.Add(result);
            }

            //1、校验相关单据是否审核（销售清单生成识别出来的盘点作业表单，报损单生成识别出来的盘点作业表单除外）
            result = CheckBillAudit(ctx, dataObject);
            if (result != null)
                results.Add(result);
            
            //2、校验单据生成情况
            List<CheckItemResult> missBills = GetCheckItemResult(ctx, dataObject);
            // missBills holds one result per enabled check item that found at least one missing or
            // open document.
            if (missBills != null && missBills.Count > 0)
                results.AddRange(missBills);

            return results;
        }

        #endregion

        #region private
        /// <summary>
        /// 取物料盘点方案模板数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="ids">Id集合</param>
        /// <returns></returns>
        private DynamicObject[] GetStockCountSchemeTemplet(Context ctx, long[] ids)
        {
            // Loads the full template objects for all ids in one call. ids must be non-empty
            // because the values are joined straight into the FID IN list.
            IViewService service = Kingdee.BOS.Contracts.ServiceFactory.GetViewService(ctx);
            OQLFilter oqlfilter = new OQLFilter();
            oqlfilter.Add(new OQLFilterHeadEntityItem() { EntityKey = "FBillHead", FilterString = string.Format(" FID in ({0}) ", string.Join<long>(",", ids)) });
            DynamicObject[] objs = service.Load(ctx, "JALMEREN_StockCountSchemeTemplet", null, oqlfilter);
            return objs;
        }

        /// <summary>
        /// 取自然盘周、自然盘月本次须执行的物料
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="tempType"></param>
        /// <returns></returns>
        private List<int> GetMaterialInfo(Context ctx, StockCountType tempType)
        {
            string sql = string.Empty;
            switch (tempType)
            {
                case StockCountType.Week:
                    //周
                    sql = " select FMATERIALID,FWEEKCHECKDAY from T_DEBD_MaterialDining where FWEEKCHECK='1' ";
                    break;
                case StockCountType.Month:
                    //月
                    sql = " select FMATERIALID,FMONTHCHECKDAY,FLastDayOfMonth from T_DEBD_MaterialDining where FMONTHCHECK='1' ";
                    break;
            }
            if (string.IsNullOrWhiteSpace(sql))
            {
                return null;
            }
            DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (rows != null && rows.Count > 0)
            {
                DateTime sysDate = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx);
                int compare = 0;
                if (tempType == StockCountType.Week)
                {
                    //取周几
                    compare = Convert.ToInt32(sysDate.DayOfWeek.ToString("d"));
                    if (compare == 0)
                    {
                        compare = 7;
                    }
                }
                else if (tempType == StockCountType.Month)
                {
                    //取当月的日
                    compare = sysDate.Day;
                }
                List<int> MaterialIds = new List<int>();
                foreach (DynamicObject row in rows)
                {
                    //只有周或月执行一次
                    if (tempType == StockCountType.Week && Convert.ToInt32(row["FWEEKCHECKDAY"]) == compare)
                    {
                        // Only weekly rows whose day matches reach this point, and a material
                        // listed in several rows is added once.
                        if (!MaterialIds.Contains(Convert.ToInt32(row["FMATERIALID"])))
                        {
                            MaterialIds.Add(Convert.ToInt32(row["FMATERIALID"]));
                        }
                    }
                    else if (tempType == StockCountType.Month)
                    {
                        // Example: FMONTHCHECKDAY 15 with FLastDayOfMonth '0' is due only on the
                        // 15th; with FLastDayOfMonth '1' the 15 is ignored and the material is due
                        // on whichever of the 28th to 31st ends the current month.
                        int lastDay = Convert.ToInt32(row["FMONTHCHECKDAY"]);
                        if (row["FLastDayOfMonth"].ToString() == "1")
                        {
                            lastDay = DateTime.DaysInMonth(sysDate.Year, sysDate.Month);
                        }
                        if (lastDay == compare && !MaterialIds.Contains(Convert.ToInt32(row["FMATERIALID"])))
                        {
                            MaterialIds.Add(Convert.ToInt32(row["FMATERIALID"]));
                        }
                    }
                }
                if (MaterialIds.Count > 0)
                {
                    return MaterialIds;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// 取得帐存物料数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dy">盘点方案模板</param>
        private DataTable GetStockBillData(Context ctx, DynamicObject dy)
        {
            // Chooses the end of the balance range, builds a balance snapshot up to it, converts
            // it with GetStockData and drops the snapshot table. The end date is the template's
            // FBackUpDATE only for a Custom template whose FBackUpType equals CloseDate, ignoring
            // case; in every other case it is the server's system time, so the initial
            // DateTime.Now is always replaced. Returns null when no table name comes back.
            DateTime endDate = DateTime.Now;       //结束日期取值：
                                                   //如果是自定义物料盘点方案模板，备份类型选择是结算备份，则取结算日期
            if (Convert.ToInt32(dy.GetDynamicValue<int>("FTempletType", 0)) == (int)StockCountType.Custom &&
                StringUtils.EqualsIgnoreCase(dy.GetDynamicValue<string>("FBackUpType"), "CloseDate"))
            {
                endDate = dy.GetDynamicValue<DateTime>("FBackUpDATE", default(DateTime));
}
            else
            {
                //其他情况取系统当前日期
                endDate = Kingdee.BOS.Contracts.ServiceFactory.GetTimeService(ctx).GetSystemDateTime(ctx);
            }
            // The template's use org decides which close date and start date frame the range.
            var orgDateInfos = GetDate(ctx, Convert.ToInt64(dy["UseOrgId_Id"]), endDate);
            StockBillDataService sbService = new StockBillDataService(ctx, orgDateInfos.Item1, orgDateInfos.Item2, orgDateInfos.Item3);
            // The snapshot goes into a temporary table whose name is returned; the table is
            // dropped right after GetStockData has read it.
            string tableName = sbService.GetStockData(null, false, false);
            DataTable dt = null;
           
            if (!string.IsNullOrWhiteSpace(tableName))
            {
                dt = GetStockData(ctx, dy, tableName);
                IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
                service.DeleteTemporaryTableName(ctx, new string[] { tableName });
            }

            return dt;
        }

        /// <summary>
        /// 取库存组织的取数日期范围
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        private Tuple<List<OrgDate>, Dictionary<long, DateTime>, Dictionary<long, DateTime>> GetDate(Context ctx, long orgId, DateTime endDate)
        {
            // Builds the single-org range for StockBillDataService. The begin date is the org's
            // stock close date when one exists, otherwise the day before its stock start date,
            // e.g. a start on the 10th gives a begin on the 9th. With neither date, BeginDate
            // keeps its default and OrgId stays unset. stockDates only holds orgs without a close
            // date, so the close date always wins.
            List<long> orgIds = new List<long>();
            orgIds.Add(orgId);
            Dictionary<long, DateTime> closeDates = IxbeNo.SCM.App.Core.CommonService.GetStkCloseDate(ctx, orgIds);
            var startService = new StartStockService();
            Dictionary<string, object> stockInitDates = startService.GetBatchStockDate(ctx, orgIds);
            Dictionary<long, DateTime> stockDates = new Dictionary<long, DateTime>();
            foreach (var item in stockInitDates)
            {
                // An org already in closeDates is left out of stockDates, and a repeated key is
                // skipped instead of making Dictionary.Add throw.
                if (!closeDates.ContainsKey(Convert.ToInt64(item.Key)) && !stockDates.ContainsKey(Convert.ToInt64(item.Key)))
                {
                    stockDates.Add(Convert.ToInt64(item.Key), Convert.ToDateTime(item.Value.ToString()));
                }
            }
            List<OrgDate> orgDates = new List<OrgDate>();
            OrgDate orgDateInfo = new OrgDate();
            if (closeDates.ContainsKey(orgId))
            {
                orgDateInfo.BeginDate = closeDates[orgId];
                orgDateInfo.OrgId = orgId;
            }
            else if (stockDates.ContainsKey(orgId))
            {
                //启用日期前一天
                orgDateInfo.BeginDate = stockDates[orgId].Date.AddDays(-1);
                orgDateInfo.OrgId = orgId;
            }
            // EndDate is set whichever branch ran, and the returned list always holds exactly one
            // OrgDate.
            orgDateInfo.EndDate = endDate;
            orgDates.Add(orgDateInfo);
            return Tuple.Create(orgDates, closeDates, stockDates);
        }

        /// <summary>
        ///  取数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dy"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private DataTable GetStockData(Context ctx, DynamicObject dy, string tableName)
        {
            // Returns one DataTable row per snapshot balance that passes the template filter. Each
            // row carries numbers, owner and keeper, units, lot, dates, quantities, unit ratio,
            // rounding, the flags FISDEAL and FBACKUPSN, and any extra split fields the template
            // names. All of this runs inside one SessionScope, which covers creating, reading and
            // dropping the session temporary table below.
            List<SqlParam> sqlParams = null;
            using (new SessionScope())
            {
            // Session table of the inventory ids chosen by the template filter; the main query
            // reads it as TMP.
            string inventoryIdTableName = GetSchemeTempletBackUpInvDetailIdData(ctx, dy, tableName);
            // The row count is only used in the Oracle cardinality hint for TMP.
            int count = Convert.ToInt32(DBUtils.ExecuteScalar(ctx, "SELECT COUNT(*) FCOUNT FROM "+inventoryIdTableName, 0));

            string stockOrgFilter = " AND T2.FSTOCKORGID = TM.FUSEORGID";
            string keeperFilter = " AND T2.FSTOCKORGID = TB.FUSEORGID";
            string ownerFilter = " AND T2.FSTOCKORGID = TS.FUSEORGID";
            // The three org filters, which the helper may rewrite for shared base data, are
            // applied to the material (TM), stock (TS) and BOM (TB) joins in the calls below.
            IxbeNo.SCM.App.Core.CommonService.GetBaseDataShareString(ctx, ref stockOrgFilter, ref keeperFilter, ref ownerFilter);

            // FISDEAL starts as '0' on every row; the bill builders set it to '1' on each row they
            // visit, which is how the grouping loops know when all rows are consumed. Produce and
            // expiry dates come from the lot master when the material treats expiry as part of the
            // lot (FISEXPPARTOFLOT '1'), otherwise from the balance.
            StringBuilder sbField = new StringBuilder(string.Format(@"SELECT /*+ cardinality(TMP {0})*/ TM.FNUMBER AS FMATNUMBER,TS.FNUMBER AS FSTOCKNUMBER
                , TMP.FINVENTORYID, TMP.FSCHEMEID AS FSCHEMEID,T2.FSTOCKORGID
                , T2.FKEEPERTYPEID, ISNULL(TKP.FITEMID,0) AS FKEEPERID
                ,T2.FOWNERTYPEID, ISNULL(TON.FITEMID,0) AS FOWNERID,TS.FSTOCKID,TS.FMASTERID AS FSTOCKID_MD, T2.FStockLocId
                ,ISNULL(TM.FMATERIALID,0) AS FMATERIALID, T2.FMATERIALID AS FMATERIALID_MD
                ,ISNULL(TMB.FBASEUNITID,0) AS FBASEUNITID,ISNULL(TMS.FSTOREUNITID,0) AS FUNITID, ISNULL(TMS.FAUXUNITID,0) AS FSECUNITID
                ,T2.FAuxPropId, T2.FSTOCKSTATUSID,T2.FLOT, T2.FMTONO, ISNULL(TB.FID,0) AS FBOMID, T2.FPROJECTNO,ISNULL(TL.FLOTID, 0) AS FLOTID, ISNULL(TL.FNUMBER, '') AS FLOTNUMBER
                ,CASE WHEN TMS.FISEXPPARTOFLOT = '1' THEN TL.FPRODUCEDATE ELSE T2.FProduceDate END AS FProduceDate
                ,CASE WHEN TMS.FISEXPPARTOFLOT = '1' THEN TL.FEXPIRYDATE ELSE T2.FExpiryDate END AS FExpiryDate
                ,T2.FBASEQTY,T2.FSECQTY,TMS.FSTOREURNUM,TMS.FSTOREURNOM,TUS.FROUNDTYPE,TUS.FPRECISION AS FSTKPRECISION,'0' AS FISDEAL, '0' AS  FBACKUPSN ", count));
                StringBuilder sbLeftJoin = new StringBuilder();
                sbLeftJoin.AppendFormat(" FROM {0} TMP ", inventoryIdTableName);
                sbLeftJoin.AppendFormat(" INNER JOIN {0} T2 ON TMP.FINVENTORYID = T2.FID ", tableName);
                // Keeper and owner are resolved through the item-class views, with INNER passed as
                // the join type.
                sbLeftJoin.AppendLine(IxbeNo.SCM.App.Core.CommonService.GetMultiItemJoinSql(ctx, "T2", "V_ITEMCLASS_KEEPER", "TKP", "FKEEPERTYPEID", "FKEEPERID", "FSTOCKORGID", "INNER", false));
                sbLeftJoin.AppendLine(IxbeNo.SCM.App.Core.CommonService.GetMultiItemJoinSql(ctx, "T2", "V_ITEMCLASS_OWNER", "TON", "FOWNERTYPEID", "FOWNERID", "FSTOCKORGID", "INNER", false));
                // The material join maps the balance's master id to the org's material version
                // through the org filter. The material filter from GetMaterialSql follows
                // immediately because it references TM.
                sbLeftJoin.AppendFormat(" INNER JOIN T_BD_MATERIAL TM ON T2.FMATERIALID = TM.FMASTERID {0} \n", stockOrgFilter);
                #region
                // For day, week or month templates this adds the T_DEBD_MaterialDining joins and
                // may replace sqlParams with the material id list.
                sbLeftJoin.AppendFormat(" {0} ", GetMaterialSql(ctx, dy, ref sqlParams));
                #endregion
                sbLeftJoin.AppendFormat(" INNER JOIN T_BD_STOCK TS ON T2.FSTOCKID = TS.FMASTERID {0} \n", ownerFilter);
                sbLeftJoin.AppendFormat(" INNER JOIN {0} TMB ON TM.FMATERIALID = TMB.FMATERIALID \n", "T_BD_MATERIALBASE");
                sbLeftJoin.AppendFormat(" INNER JOIN {0} TMS ON TM.FMATERIALID = TMS.FMATERIALID \n", "T_BD_MATERIALSTOCK");
                // The lot is left-joined, so a balance without a lot keeps FLOTID 0 and FLOTNUMBER
                // '' from the ISNULL defaults.
                sbLeftJoin.AppendFormat(" LEFT JOIN {0} TL ON T2.FLOT = TL.FMASTERID AND T2.FMATERIALID = TL.FMATERIALID AND T2.FSTOCKORGID = TL.FUSEORGID \n", "T_BD_LOTMASTER");
                sbLeftJoin.AppendFormat(" INNER JOIN {0} TUS ON TMS.FSTOREUNITID = TUS.FUNITID ", "T_BD_UNIT");
                // The BOM is also left-joined. No BOM gives FBOMID 0, the same value
                // GetInputUpQty's balance filter uses for a missing BOM.
                sbLeftJoin.AppendFormat(" LEFT JOIN T_ENG_BOM TB ON T2.FBOMID = TB.FMASTERID {0} \n", keeperFilter);

                //合并原选择列表
                var selRefFieldList = new Dictionary<string, string>();
                #region
                //选择选择列表
                selRefFieldList.Add("TMP.FSCHEMEID", inventoryIdTableName);
                // selRefFieldList maps each column already in the select list to the table it
                // comes from. The split-field loop below uses it to skip columns already selected
                // and joins for tables already joined.
                selRefFieldList.Add("T2.FSTOCKORGID", tableName);
                selRefFieldList.Add("T2.FKEEPERTYPEID", tableName);
                selRefFieldList.Add("T2.FOWNERTYPEID", tableName);
                selRefFieldList.Add("TS.FSTOCKID", "T_BD_STOCK");
                selRefFieldList.Add("T2.FStockLocId", tableName);
                selRefFieldList.Add("T2.FAuxPropId", tableName);
                selRefFieldList.Add("T2.FSTOCKSTATUSID", tableName);
                selRefFieldList.Add("T2.FLOT", tableName);
                selRefFieldList.Add("T2.FMTONO", tableName);
                selRefFieldList.Add("T2.FPROJECTNO", tableName);
                selRefFieldList.Add("T2.FProduceDate", tableName);
                selRefFieldList.Add("T2.FExpiryDate", tableName);
                selRefFieldList.Add("T2.FBASEQTY", tableName);
                selRefFieldList.Add("T2.FSECQTY", tableName);
                selRefFieldList.Add("TKP.FITEMID", "V_ITEMCLASS_KEEPER");
                selRefFieldList.Add("TON.FITEMID", "V_ITEMCLASS_OWNER");
                selRefFieldList.Add("TM.FMATERIALID", "T_BD_MATERIAL");
                selRefFieldList.Add("TMB.FBASEUNITID", "T_BD_MATERIALBASE");
                selRefFieldList.Add("TMS.FSTOREUNITID", "T_BD_MATERIALSTOCK");
                selRefFieldList.Add("TMS.FAUXUNITID", "T_BD_MATERIALSTOCK");
                selRefFieldList.Add("TMS.FISEXPPARTOFLOT", "T_BD_MATERIALSTOCK");
                selRefFieldList.Add("TMS.FSTOREURNUM", "T_BD_MATERIALSTOCK");
                selRefFieldList.Add("TMS.FSTOREURNOM", "T_BD_MATERIALSTOCK");
                selRefFieldList.Add("TUS.FROUNDTYPE", "T_BD_UNIT");
                selRefFieldList.Add("TUS.FPRECISION", "T_BD_UNIT");
                selRefFieldList.Add("TB.FID", "T_ENG_BOM");
                #endregion

                DynamicObjectCollection p_STKSKEIN = null;
                string f_Entrytable = "STK_STKCOUNTSCHEMESEPB";
                // The template's separation entries. Each entry with a SrcFieldName is both an
                // extra output column here and a grouping key in SeparateBill.
                p_STKSKEIN = dy[f_Entrytable] as DynamicObjectCollection;

                //取盘点方案中的过滤区
                foreach (DynamicObject dr in p_STKSKEIN)
                {
                    // Blank names, names already selected and TSC.FPLANDATE are skipped. Otherwise
                    // the column is appended, and its TableRelation join is added only when no
                    // selected column comes from the same table yet. Recording the field
                    // afterwards lets a second field of the same table reuse that join.
                    if (dr["SrcFieldName"] != null && !string.IsNullOrWhiteSpace(dr["SrcFieldName"] as string)
                            && !selRefFieldList.ContainsKey((dr["SrcFieldName"] as string).Trim())
                            && Convert.ToString(dr["SrcFieldName"]) != "TSC.FPLANDATE")
                    {
                        sbField.AppendFormat(",{0}", dr["SrcFieldName"].ToString());
                        if (dr["TableName"].ToString() == "T_BD_FLEXSITEMDETAILV")//辅助属性详细信息表
                        {
                            // Fields of the aux-property detail table also need TFlex.FID, which
                            // is added once under the alias TFlexFID.
                            if (!sbField.ToString().Contains("TFlex.FID")) { sbField.Append(",TFlex.FID as TFlexFID"); }
                        }
                        if (!selRefFieldList.ContainsValue(dr["TableName"].ToString().Trim()))
                        {
                            // The relation text may contain @FLOCALEID, which is replaced by the
                            // user's LCID.
                            sbLeftJoin.Append(" ").AppendLine(dr["TableRelation"].ToString().Replace("@FLOCALEID", ctx.UserLocale.LCID.ToString()));
                        }
                        selRefFieldList.Add(dr["SrcFieldName"].ToString().Trim(), dr["TableName"].ToString().Trim());
                    }
                }

                //是否启用序列号
                IxbeNo.SCM.Contracts.ICommonService comService = IxbeNo.DE.SCM.Contracts.ServiceFactory.GetService<IxbeNo.SCM.Contracts.ICommonService>(ctx);
                // Reads the ControlSerialNo stock parameter with org id 0 and an empty default;
                // Convert.ToBoolean then needs the value to be a bool or a "True"/"False" string.
                object amount = comService.GetSystemProfile(ctx, 0, "STK_StockParameter", "ControlSerialNo", "");
                // The WHERE keeps a material when it is enabled (status 'A') or when the template
                // does not exclude forbidden materials (FNOTINCLUDEFORBIDMAT '0'). When
                // serial-number control is on, serial-managed materials are also left out.
                var isSN = Convert.ToBoolean(amount);
                #region
                //过滤物料
                sbLeftJoin.AppendLine(" WHERE (TM.FFORBIDSTATUS = 'A' OR TMP.FNOTINCLUDEFORBIDMAT = '0' )");
                //不是启用序列号的物料。
                if (isSN)
                {
                    sbLeftJoin.AppendLine(" AND ISNULL(TMS.FISSNMANAGE,'0') = '0' ");
                }
                // Day and custom templates add no parameter, so an empty list is passed instead of
                // null.
                if (sqlParams == null)
                {
                    sqlParams = new List<SqlParam>();
                }
                #endregion

                // The select list and the FROM/WHERE text are joined and run with the collected
                // parameters; the first table of the result set is returned.
                DataTable dt = DBUtils.ExecuteDataSet(ctx, sbField.Append(sbLeftJoin.ToString()).ToString(), sqlParams).Tables[0];

                // Only the session table is dropped here; the balance table belongs to
                // GetStockBillData, which drops it.
                DBUtils.DropSessionTemplateTable(ctx, inventoryIdTableName);
                return dt;
            }
        }

        /// <summary>
        /// 获取物料过滤条件
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dy"></param>
        /// <param name="sqlParams"></param>
        /// <returns></returns>
        private string GetMaterialSql(Context ctx, DynamicObject dy, ref List<SqlParam> sqlParams)
        {
            // Returns the join that limits materials by template type. Day: materials with
            // FDAYCHECK '1'. Week and month: additionally restricted to the ids GetMaterialInfo
            // returns for today, passed as an int table parameter that replaces sqlParams. Any
            // other type returns an empty string and leaves sqlParams unchanged.
            string sql = string.Empty;
            List<int> MaterialIds = null;
            switch ((StockCountType)Convert.ToInt32(dy["FTempletType"]))
            {
                case StockCountType.Day:
                    sql = " inner join T_DEBD_MaterialDining DM on DM.FMATERIALID=TM.FMATERIALID and DM.FDAYCHECK='1' ";
                    break;
                case StockCountType.Week:
                    MaterialIds = GetMaterialInfo(ctx, StockCountType.Week);
                    if (MaterialIds == null || MaterialIds.Count == 0)
                    {
                        // When no material is due, the list {0} is sent so the table parameter is
                        // never empty; the join then lets through only a material id equal to 0.
                        MaterialIds = new List<int> { 0 };
                    }
                    sql = @" inner join T_DEBD_MaterialDining DM on DM.FMATERIALID=TM.FMATERIALID and DM.FWEEKCHECK='1' 
                    INNER JOIN TABLE(fn_StrSplit(@MaterialID,',',1)) TMA ON TMA.FId = DM.FMATERIALID ";
                    sqlParams = new List<SqlParam> { new SqlParam("@MaterialID", KDDbType.udt_inttable, MaterialIds.ToArray()) };
                    break;
                case StockCountType.Month:
                    MaterialIds = GetMaterialInfo(ctx, StockCountType.Month);
                    if (MaterialIds == null || MaterialIds.Count == 0)
                    {
                        MaterialIds = new List<int> { 0 };
                    }
                    sql = @" inner join T_DEBD_MaterialDining DM on DM.FMATERIALID=TM.FMATERIALID and DM.FMONTHCHECK='1' 
                    INNER JOIN TABLE(fn_StrSplit(@MaterialID,',',1)) TMA ON TMA.FId = DM.FMATERIALID ";
                    sqlParams = new List<SqlParam> { new SqlParam("@MaterialID", KDDbType.udt_inttable, MaterialIds.ToArray()) };
                    break;
            }
            return sql;
        }

        private string GetSchemeTempletBackUpInvDetailIdData(Context ctx, DynamicObject dy, string tableName)
        {
            string tempSql = string.Format(@" (FINVENTORYID VARCHAR(36) NOT NULL DEFAULT ('{0}'), 
                    FSCHEMEID INT NOT NULL DEFAULT (0),
                    FNOTINCLUDEFORBIDMAT char(1) NOT NULL DEFAULT ('0'))", "");
            // The session table name is returned, and GetStockData drops the table after use.
            string backUpInvDetailTableName = DBUtils.CreateSessionTemplateTable(ctx, "TM_StkSchemaTempBakInvId", tempSql);

            string invFilter = GetSchemeFilter(ctx, dy);

            var service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            // STK_Inventory metadata supplies the query builder that resolves filters such as
            // FStockID.FNumber. The SQL it builds names T_STK_INVENTORY, which the Replace below
            // points at the snapshot table.
            FormMetadata invMeta = (FormMetadata)service.Load(ctx, "STK_Inventory", true);
            BusinessInfo invBizInfo = invMeta.BusinessInfo;

            StringBuilder sbInsert = new StringBuilder();
            sbInsert.AppendLine(GetInvBackUpIdSelectString(ctx, invBizInfo, dy, invFilter));
            // This is a plain text replace, so every occurrence of T_STK_INVENTORY in the built
            // SQL now refers to the snapshot table.
            sbInsert.Replace("T_STK_INVENTORY", tableName);

            //插入
            string sql = string.Format(@" INSERT INTO {0} (FSCHEMEID, FNOTINCLUDEFORBIDMAT, FINVENTORYID) {1} ", backUpInvDetailTableName, sbInsert.ToString());

            // The inserted column order (FSCHEMEID, FNOTINCLUDEFORBIDMAT, FINVENTORYID) matches
            // the select built by GetInvBackUpIdSelectString.
            DBUtils.Execute(ctx, sql);

            return backUpInvDetailTableName;
        }

        /// <summary>
        /// Builds an STK_Inventory query selecting only FID under the filter, cuts off its leading
        /// "SELECT" (6 characters), and puts a select with the scheme id and flag in front.
        /// Example: for scheme 12 excluding forbidden materials, "SELECT t0.FID FROM ..." becomes "
        /// SELECT 12 AS FSCHEMEID, '1' AS FNOTINCLUDEFORBIDMAT,  t0.FID FROM ...". It relies on the
        /// builder output beginning with SELECT after Trim.
        /// </summary>
        private string GetInvBackUpIdSelectString(Context ctx, BusinessInfo info, DynamicObject scheme, string filter)
        {
            long schemeId = Convert.ToInt64(scheme["Id"]);
            string strRet = string.Empty;
            string strSelect = string.Format(@" SELECT {0} AS FSCHEMEID, '{1}' AS FNOTINCLUDEFORBIDMAT, ", schemeId, Convert.ToBoolean(scheme["NotIncludeForbidMat"]) ? "1" : "0");
            List<SelectorItemInfo> selectFields = new List<SelectorItemInfo>();
            selectFields.Add(new SelectorItemInfo("FID"));
            DynamicSqlBuilder sqlBuilder = new DynamicSqlBuilder(ctx, info.GetQueryInfo(), filter, "", selectFields);
            strRet = sqlBuilder.BuildSqlForQuery().Trim();
            strRet = strSelect + strRet.Substring(6, strRet.Length - 6);
            return strRet;
        }

        /// <summary>
        /// Builds the inventory filter from the template: its use org, then optional owner type and
        /// owner, keeper type and keeper, a stock number range and a material number range.
        /// Reference fields are compared by number and are only added when both the object and its
        /// id are set. Example: stocks '01' to '05' give "FStockID.FNumber &gt;= '01' AND
        /// FStockID.FNumber &lt;= '05'", a string comparison with both ends included.
        /// </summary>
        private string GetSchemeFilter(Context ctx, DynamicObject scheme)
        {
            StringBuilder contactConditions = new StringBuilder();
            contactConditions.AppendFormat(" ISNULL(FStockOrgID,0) = {0} ", scheme["UseOrgId_Id"]);

            //取外键>存货带入，若外键为空，则不参与条件过滤
            if (scheme["OwnerTypeId"] != null && !string.IsNullOrWhiteSpace(scheme["OwnerTypeId"].ToString()))
            {
                contactConditions.AppendFormat(" AND FOwnerTypeId = '{0}' ", scheme["OwnerTypeId"]);
            }
            if (scheme["OwnerId"] != null && Convert.ToInt64(scheme["OwnerId_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FOwnerId.FNumber = '{0}' ", ((DynamicObject)scheme["OwnerId"])["Number"]);
            }
            if (scheme["KeeperTypeId"] != null && !string.IsNullOrWhiteSpace(scheme["KeeperTypeId"].ToString()))
            {
                contactConditions.AppendFormat(" AND FKeeperTypeId = '{0}' ", scheme["KeeperTypeId"]);
            }
            if (scheme["KeeperId"] != null && Convert.ToInt64(scheme["KeeperId_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FKeeperID.FNumber = '{0}' ", ((DynamicObject)scheme["KeeperId"])["Number"]);
            }
            if (scheme["StockId"] != null && Convert.ToInt64(scheme["StockId_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FStockID.FNumber >= '{0}' ", ((DynamicObject)scheme["StockId"])["Number"]);
            }
            if (scheme["StockIdTo"] != null && Convert.ToInt64(scheme["StockIdTo_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FStockID.FNumber <= '{0}' ", ((DynamicObject)scheme["StockIdTo"])["Number"]);
            }
            if (scheme["MaterialId"] != null && Convert.ToInt64(scheme["MaterialId_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FMaterialID.FNumber >= '{0}' ", ((DynamicObject)scheme["MaterialId"])["Number"]);
            }
            if (scheme["MaterialIdTo"] != null && Convert.ToInt64(scheme["MaterialIdTo_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FMaterialID.FNumber <= '{0}' ", ((DynamicObject)scheme["MaterialIdTo"])["Number"]);
            }
            // The fixed conditions are wrapped in parentheses before the template's FilterString
            // is ANDed, itself also in parentheses, so an OR inside either part cannot widen the
            // other.
            var tempCond = contactConditions.ToString();
            contactConditions.Clear();
            contactConditions.AppendFormat(" ({0}) ", tempCond);
            if (scheme["FilterString"] != null && !string.IsNullOrWhiteSpace(scheme["FilterString"].ToString()))
            {
                contactConditions.AppendFormat(" AND ( {0} ) ", scheme["FilterString"].ToString());
            }
            return contactConditions.ToString();
        }

        /// <summary>
        /// 按拆分字段生成盘点作业表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dt"></param>
        /// <param name="dyhead"></param>
        private bool SeparateBill(Context ctx, DataTable dt, DynamicObject dyhead)
        {
            // Builds and saves the job bills for one template from its balance rows. It first
            // loads the job bill metadata into formMetadata and caches materials and VMI
            // suppliers, because PushStockCountInput reads both. With split fields, the rows of
            // this scheme are grouped by equal split values; without them, all rows go to the
            // DataTable overload. Returns true only when at least one bill was built and saved.
            bool result = false;
            //取盘点作业单
            var service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            formMetadata = (FormMetadata)service.Load(ctx, "STK_StockCountInput", true);
            GetMaterialDatas(ctx, dt);
            //获取帐存数据
            //分拆字段
            //先过滤，根据过滤条件分拆，每拆一笔生成一行
            //再根据拆分生成盘点作业表的数据。
            //同物料单据方式拆分
            DynamicObjectCollection spEntity = (DynamicObjectCollection)dyhead["STK_STKCOUNTSCHEMESEPB"];

            //设置盘点作业的默认类型。
            SetDefaultBillType(ctx);
            //获取单据类型
            FormMetadata CountFormMetadata = service.Load(ctx, "BOS_BillType", true) as FormMetadata;
            // SetDefaultBillType has already refreshed the id fields by this point, so the gain
            // and loss objects loaded below match the ids PushStockCountInput writes next to them;
            // the VMI loss object uses its fixed id.
            var viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();

            DynamicObject coutBillType = viewService.LoadSingle(ctx, COUNTINPUTBILLTYPE, CountFormMetadata.BusinessInfo.GetDynamicObjectType());
            DynamicObject stdGainbillType = viewService.LoadSingle(ctx, STANDGAINBILLTYPE, CountFormMetadata.BusinessInfo.GetDynamicObjectType());
            DynamicObject vmiGainbillType = viewService.LoadSingle(ctx, VMIGAINBILLTYPE, CountFormMetadata.BusinessInfo.GetDynamicObjectType());
            DynamicObject stdLossbillType = viewService.LoadSingle(ctx, STANDLOSSBILLTYPE, CountFormMetadata.BusinessInfo.GetDynamicObjectType());
            DynamicObject vmiLossbillType = viewService.LoadSingle(ctx, VMILOSSBILLTYPE, CountFormMetadata.BusinessInfo.GetDynamicObjectType());

            List<DynamicObject> dyBills = new List<DynamicObject>();
            // Split mode applies when at least one separation entry names a source field.
            if (spEntity.Any(p => p["SrcFieldName"] != null && !string.IsNullOrWhiteSpace(p["SrcFieldName"] as string)))
            {
                List<string> countFilterFileds = new List<string>();
                string sFieldName = string.Empty;
                DataRow[] drs = null;
                StringBuilder sbfilter = new StringBuilder();

                foreach (DynamicObject dr in spEntity)
                {
                    if (dr["SrcFieldName"] != null && !string.IsNullOrWhiteSpace(dr["SrcFieldName"] as string))
                    {
                        sFieldName = dr["SrcFieldName"].ToString();
                        //比较全部拼成的字符后，就只带表的字段名。
                        sFieldName = sFieldName.Substring(sFieldName.IndexOf('.') + 1);
                        // The table prefix is cut off at the first '.', e.g. "T2.FLOT" becomes
                        // "FLOT", matching the DataTable column name. A name without '.' is kept
                        // whole because IndexOf returns −1.
                        countFilterFileds.Add(sFieldName);
                    }
                }
                //排序后相同条件就能同时取出来
                DataRow[] drsProd = dt.Select(string.Format(" FSCHEMEID = {0} ", dyhead["Id"]));
                //按物料拆分并生成盘点作业单。
                while (drsProd.Count() > 0)
                {
                    //根据第一行的条件把数据分拆生成盘点作业表的行
                    for (int i = 0; i < countFilterFileds.Count; i++)
                    {
                        //区分整数
                        Type tDataType = dt.Columns[countFilterFileds[i]].DataType;
                        // The filter takes each split value from the first unprocessed row:
                        // strings and dates are quoted, other types are bare, and nulls become "is
                        // null". Example with split fields FSTOCKID = 101 and FMTONO = 'A1' for
                        // scheme 7: "FSTOCKID =101 and FMTONO ='A1' and FSCHEMEID = 7 AND
                        // FISDEAL='0' ".
                        if (tDataType.Name.ToLower() == "string" || tDataType.Name.ToLower() == "datetime")
                        {
                            sbfilter.AppendFormat("{0} {1} and ",
                                countFilterFileds[i],
                                drsProd[0].IsNull(countFilterFileds[i]) ? " is null " : "='" + drsProd[0][countFilterFileds[i]].ToString() + "'");
                        }
                        else
                        {
                            sbfilter.AppendFormat("{0} {1} and ",
                                countFilterFileds[i],
                                drsProd[0].IsNull(countFilterFileds[i]) ? " is null " : "=" + drsProd[0][countFilterFileds[i]].ToString());
                        }
                    }
                    //把盘点计划方案的的
                    sbfilter.AppendFormat("FSCHEMEID = {0} AND FISDEAL='0' ", dyhead["Id"]);

                    //根据拼接的过滤条件过滤帐存数据
                    drs = dt.Select(sbfilter.ToString(), SORTSTRING);
                    // The filter text is cleared for the next group; the selected rows are already
                    // sorted by stock and material number before they become a bill.
                    sbfilter.Clear();
                    //把相同不同判断条件的数据，过滤的数据生成盘点作业表
                    DynamicObject dyBill = this.PushStockCountInput(ctx, drs,
                        dyhead, coutBillType, stdGainbillType, vmiGainbillType, stdLossbillType, vmiLossbillType);
                    if (dyBill != null)
                    {
                        dyBills.Add(dyBill);
                    }
                    // PushStockCountInput set FIsDeal to '1' on every row it visited; DataTable
                    // column lookup falls back to a case-insensitive match, so that is this
                    // FISDEAL column. What remains is rows of other groups, plus rows left over
                    // when a group passed 10000 entries. The loop ends once every row of this
                    // scheme has been processed.
                    drsProd = drsProd.Where(p => p["FISDEAL"].ToString() == "0").ToArray();
                }


            }
            else
            {
                //如果没设置分拆字段，就全部放在一块生成盘点作业表
                List<DynamicObject> tmpBills = this.PushStockCountInput(ctx, dt, dyhead,
                    coutBillType, stdGainbillType, vmiGainbillType, stdLossbillType, vmiLossbillType);
                // The DataTable overload returns null when zero-stock rows are excluded and none
                // is nonzero; otherwise it returns a list that may be empty.
                if (tmpBills != null && tmpBills.Count > 0)
                {
                    dyBills.AddRange(tmpBills);
                }
            }
            if (dyBills.Count > 0)
            {
                // All bills of this template are drafted in one SaveInputBills call, which throws
                // on any validation error.
                this.SaveInputBills(ctx, dyBills);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 设置默认盘点作业单据类型
        /// </summary>
        /// <param name="ctx"></param>
        private void SetDefaultBillType(Context ctx)
        {
            // Reads the bill types marked default for the gain and loss forms. The gain default is
            // used for both standard and VMI gain; the loss default is used only for standard
            // loss. With no default row the fields keep their current values; if several defaults
            // exist for a form, the last one read wins.
            string sql = " SELECT DISTINCT FBILLFORMID,FBILLTYPEID FROM T_BAS_BILLTYPE WHERE FISDEFAULT = '1' AND FBILLFORMID IN  ('STK_StockCountGain','STK_StockCountLoss') ";
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sql))
            {
                while (reader.Read())
                {
                    // Form ids are compared upper-cased, so the letter case stored in the table
                    // does not matter.
                    switch (reader["FBILLFORMID"].ToString().ToUpper())
                    {
                        case "STK_STOCKCOUNTGAIN":
                            STANDGAINBILLTYPE = reader["FBILLTYPEID"].ToString();
                            VMIGAINBILLTYPE = reader["FBILLTYPEID"].ToString();
                            break;
                        case "STK_STOCKCOUNTLOSS":
                            STANDLOSSBILLTYPE = reader["FBILLTYPEID"].ToString();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 取物料数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dt"></param>
        private void GetMaterialDatas(Context ctx, DataTable dt)
        {
            // Fills the two caches from the template's rows: distinct material ids, and distinct
            // owner ids of rows whose owner type is BD_Supplier. Materials are loaded with a
            // reduced business info (number, name, serial flags, VMI flag, master id and every
            // property FMaterialId references), so the bill entries get complete reference
            // objects. The supplier list is then narrowed to suppliers with VMI business.
            List<object> materialIds = new List<object>();
            List<long> suppliers = new List<long>();
            long materialId = 0;
            string ownerTypeId = "";
            foreach (DataRow row in dt.Rows)
            {
                //物料选择范围，结存<>0，
                materialId = Convert.ToInt64(row["FMATERIALID"]);
                if (!materialIds.Contains(materialId))
                {
                    materialIds.Add(materialId);
                }
                ownerTypeId = Convert.ToString(row["FOWNERTYPEID"]);
                if (ownerTypeId.Equals("BD_Supplier"))
                {
                    materialId = Convert.ToInt64(row["FOWNERID"]);
                    // The variable materialId is reused here to hold the owner's supplier id.
                    if (!suppliers.Contains(materialId)) { suppliers.Add(materialId); }
                }
            }

            var viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            BaseDataField materialField = formMetadata.BusinessInfo.GetField("FMaterialId") as BaseDataField;
            List<string> materialSelectors = new List<string>();
            materialSelectors.Add("FNumber");
            materialSelectors.Add("FName");
            materialSelectors.Add("FIsSNManage");//是否序列号
            materialSelectors.Add("FSNUnit");//序列号单位
            materialSelectors.Add("FIsVmiBusiness");

            materialSelectors.Add("FMasterId");//主键(主版本)
            foreach (var item in materialField.RefProperties)
            {
                materialSelectors.Add(item.Key.ToString());
            }
            var service = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            FormMetadata metaData = (FormMetadata)service.Load(ctx, "BD_MATERIAL", true);
            // GetSubBusinessInfo keeps only the listed fields, and the object type built from it
            // is what Load fills.
            BusinessInfo metaInfo = metaData.BusinessInfo.GetSubBusinessInfo(materialSelectors);
            DynamicObjectType objectType = metaInfo.GetDynamicObjectType();

            //生成单据对应的数据包  
            DynamicObject[] materials = viewService.Load(ctx, materialIds.ToArray(), objectType);
            //取盘点的物料数据
            _materials = new Dictionary<long, DynamicObject>();
            foreach (DynamicObject item in materials)
            {
                // The cast requires item["Id"] to hold a boxed long; each id is unique because
                // materialIds held it only once.
                _materials.Add((long)item["Id"], item);//缓存起来
            }

            //取现在的供应商业务中的vmi供应商
            _vmiSuppliers = new Dictionary<long, bool>();
            //如果是VMI供应商
            if (suppliers.Count > 0)
            {
                // The int table parameter is unpacked with fn_StrSplit, and the cardinality hint
                // uses the supplier count. Only suppliers with FVMIBUSINESS '1' are returned.
                string sSql = string.Format(@"SELECT T1.FSUPPLIERID FROM T_BD_SUPPLIERBUSINESS T1  
                INNER JOIN (SELECT /*+ cardinality(b {0})*/ FID FROM TABLE(fn_StrSplit(@FID, ',', 1)) b) T2 ON T1.FSUPPLIERID = T2.FID WHERE T1.FVMIBUSINESS = '1' ",
                suppliers.Count);
                //注意优化器提示的问题，在from T_BD_SUPPLIERBUSINESS T1 之后直接加提示 用T1别名，不然可能没法区提示的内容，导致失效或者报错

                SqlParam supplierIdsParam = new SqlParam("@FID", KDDbType.udt_inttable, suppliers.ToArray());
                using (IDataReader reader = DBUtils.ExecuteReader(ctx, sSql, supplierIdsParam))
                {
                    while (reader.Read())
                    {
                        // Assignment through the indexer means a supplier returned twice does not
                        // throw.
                        _vmiSuppliers[Convert.ToInt64(reader[0])] = true;
                    }
                }
            }

        }

        /// <summary>
        /// 按盘点作业单据类型生成盘点作业表lis
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dt"></param>
        /// <param name="dyhead"></param>
        /// <param name="billType"></param>
        /// <param name="stdGainbillType"></param>
        /// <param name="vmiGainbillType"></param>
        /// <param name="stdLossbillType"></param>
        /// <param name="vmiLossbillType"></param>
        /// <returns></returns>
        private List<DynamicObject> PushStockCountInput(Context ctx, DataTable dt
            , DynamicObject dyhead, DynamicObject billType, DynamicObject stdGainbillType, DynamicObject vmiGainbillType
            , DynamicObject stdLossbillType, DynamicObject vmiLossbillType)
        {
            // With ZeroStockInCount off and no row of this scheme having a nonzero base or
            // secondary quantity, no bill is built and null is returned.
            if (!Convert.ToBoolean(dyhead["ZeroStockInCount"]) &&
                dt.Select(string.Format("(FBASEQTY <> 0 OR FSECQTY <> 0 )AND FSCHEMEID = {0}", dyhead["Id"])).Length == 0)
            {
                return null;
            }
            // Example: 25000 rows of this scheme, all nonzero, give bills of 10000, 10000 and 5000
            // entries. Each call stops at 10000 entries, and this loop then passes on only the
            // rows still marked '0'.
            DataRow[] drs = dt.Select(string.Format(" FSCHEMEID = {0} ", dyhead["Id"]), SORTSTRING);
            List<DynamicObject> dyBills = new List<DynamicObject>();
            while (drs.Count() > 0)
            {
                DynamicObject dyBill = PushStockCountInput(ctx, drs, dyhead, billType, stdGainbillType, vmiGainbillType, stdLossbillType, vmiLossbillType);
                if (dyBill != null)
                {
                    dyBills.Add(dyBill);
                }
                // Rows skipped for zero quantity are also marked '1', so the array always shrinks
                // and the loop ends once every row has been visited.
                drs = drs.Where(p => p["FISDEAL"].ToString() == "0").ToArray();
            }
            return dyBills;
        }

        /// <summary>
        /// 根据盘点作业单据类型和表行，生成盘点作业单据集合，如果有过滤分拆字段时，分多次进入此方法与maxQty进行比较，
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dr">每次从表行过滤的</param>
        /// <param name="dyhead">盘点方案模板数据</param>
        /// <param name="billType">盘点作业单据类型</param>
        /// <param name="stdGainbillType">盘点作业盘点调整单的单据类型</param>
        /// <param name="vmiGainbillType">VMI盘点作业盘点调整单的单据类型</param>
        /// <param name="stdLossbillType">盘点作业盘点调整单的单据类型</param>
        /// <param name="vmiLossbillType">VMI盘点作业盘点调整单的单据类型</param>
        /// <returns></returns>
        private DynamicObject PushStockCountInput(Context ctx, DataRow[] drs
            , DynamicObject dyhead, DynamicObject billType, DynamicObject stdGainbillType, DynamicObject vmiGainbillType
            , DynamicObject stdLossbillType, DynamicObject vmiLossbillType)
        {
            // Builds one unsaved job bill, with header values from the template and one entry per
            // qualifying row in the given order. Every visited row is marked FIsDeal '1',
            // including rows skipped for zero quantity. After 10000 entries it stops, and the
            // later rows stay '0' for the caller's next pass. Returns null when no entry was
            // added.
            bool isMultiUnitCheck = GetMultiUnitCheckParam(ctx,Convert.ToInt64(dyhead["UseOrgId_Id"]));

            // One system time read per bill supplies the create and modify dates and, as a date
            // only, the bill date and the default backup date.
            DateTime date = Kingdee.BOS.App.ServiceHelper.GetService<ITimeService>().GetSystemDateTime(ctx);
            //1创建盘点作业。
            DynamicObject dyBill = (DynamicObject)formMetadata.BusinessInfo.GetDynamicObjectType().CreateInstance();
            dyBill["StockOrgId_Id"] = dyhead["UseOrgId_Id"];
            dyBill["SchemeId"] = dyhead["Id"];
            dyBill["SchemeNo"] = dyhead["Number"];
            // Status 'Z' marks the bill as a draft. Source '4', set below, is the value CheckData
            // uses to decide whether the initialization check runs.
            dyBill["DocumentStatus"] = "Z";
            dyBill["BillTypeID_Id"] = COUNTINPUTBILLTYPE;
            dyBill["BillTypeID"] = billType;
            dyBill["AllowAddMaterial"] = dyhead["AllowAddMaterial"];
            dyBill["ZeroStockInCount"] = dyhead["ZeroStockInCount"];
            dyBill["CreatorId_Id"] = ctx.UserId;
            dyBill["CreateDate"] = date;
            dyBill["ModifierId_Id"] = ctx.UserId;
            dyBill["ModifyDate"] = date;
            dyBill["UpdateStock"] = true;

            dyBill["Date"] = Convert.ToDateTime(date.ToShortDateString());
            dyBill["DeptId_Id"] = dyhead["DeptId_Id"];
            dyBill["SchemeName"] = dyhead["Name"].ToString();
            // Same rule as the range end in GetStockBillData: the template's backup date for a
            // Custom template with backup type CloseDate, otherwise today's date.
            if (Convert.ToInt32(dyhead.GetDynamicValue<int>("FTempletType", 0)) == (int)StockCountType.Custom &&
                StringUtils.EqualsIgnoreCase(dyhead.GetDynamicValue<string>("FBackUpType"), "CloseDate"))
            {
                dyBill["BackUpDate"] = dyhead.GetDynamicValue<DateTime>("FBackUpDATE", default(DateTime));
            }
            else
            {
                dyBill["BackUpDate"] = Convert.ToDateTime(date.ToShortDateString());
            }
            dyBill["Source"] = "4";
            
            //生成单据体
            int Seq = 1;
            // When ZeroStockInCount is true, rows whose base and secondary quantities are both
            // zero still become entries.
            bool isContainZeroQty = dyhead["ZeroStockInCount"] != null && Convert.ToBoolean(dyhead["ZeroStockInCount"]);
            DynamicObjectType entryType = formMetadata.BusinessInfo.GetEntity("FBillEntry").DynamicObjectType;
            //单据体辅助属性
            DynamicObjectType entryAuxPropType = ((RelatedFlexGroupField)formMetadata.BusinessInfo.GetField("FAuxpropId")).RelateFlexBusinessInfo.GetDynamicObjectType();
            //单据体仓位
            DynamicObjectType entryStockLocType = ((RelatedFlexGroupField)formMetadata.BusinessInfo.GetField("FStockLocId")).RelateFlexBusinessInfo.GetDynamicObjectType();
            IViewService viewService = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            //生成的行数
            int qtyIsZeroCount = 0;

            //行是否有生成的标志。
            bool hasCountRow = false;

            foreach (DataRow dr in drs)
            {
                // The row is marked before the quantity test so that a skipped row is not offered
                // again by the grouping loops.
                dr["FIsDeal"] = "1";
                if (isContainZeroQty || Convert.ToDecimal(dr["FBASEQTY"]) != 0 || Convert.ToDecimal(dr["FSECQTY"]) != 0)
                {
                    DynamicObject dyEntry = new DynamicObject(entryType);
                    dyEntry["Seq"] = Seq++;
                    dyEntry["IsSystem"] = true;
                    dyEntry["MaterialId_Id"] = dr["FMATERIALID"];
                    // The material must be in _materials, which GetMaterialDatas filled from every
                    // FMATERIALID of the same DataTable.
                    dyEntry["MaterialId"] = _materials[Convert.ToInt64(dr["FMATERIALID"])];

                    dyEntry["KeeperTypeId"] = dr["FKEEPERTYPEID"];
                    dyEntry["KeeperId_Id"] = dr["FKEEPERID"];
                    dyEntry["OwnerTypeId"] = dr["FOWNERTYPEID"];

                    // The first MaterialPurchase row supplies IsVmiBusiness; indexing [0] requires
                    // the material to have that row.
                    var materialPurchase = ((DynamicObjectCollection)_materials[Convert.ToInt64(dr["FMATERIALID"])]["MaterialPurchase"])[0];

                    // The owner id is read as a number whatever the owner type, because it is
                    // written to OwnerId_Id below in every case.
                    var supplerDy = Convert.ToInt64(dr["FOWNERID"]);

                    //是否vmi供应商
                    if (dyEntry["OwnerTypeId"].ToString().Equals("BD_Supplier") &&
                        _vmiSuppliers.ContainsKey(supplerDy) && Convert.ToBoolean(materialPurchase["IsVmiBusiness"]))
                    {
                        // VMI gain and loss types apply only when the owner type is BD_Supplier,
                        // that supplier is in _vmiSuppliers and the material has IsVmiBusiness
                        // set; every other combination takes the standard types.
                        dyEntry["GainBillTypeID_Id"] = VMIGAINBILLTYPE;
                        dyEntry["GainBillTypeID"] = vmiGainbillType;
                        dyEntry["LossBillTypeID_Id"] = VMILOSSBILLTYPE;
                        dyEntry["LossBillTypeID"] = vmiLossbillType;
                    }
                    else//标准
                    {
                        dyEntry["GainBillTypeID_Id"] = STANDGAINBILLTYPE;
                        dyEntry["GainBillTypeID"] = stdGainbillType;
                        dyEntry["LossBillTypeID_Id"] = STANDLOSSBILLTYPE;
                        dyEntry["LossBillTypeID"] = stdLossbillType;
                    }

                    dyEntry["OwnerId_Id"] = supplerDy;
         
                    dyEntry["StockId_Id"] = dr["FSTOCKID"];
                    dyEntry["StockLocId_Id"] = dr["FStockLocId"];
                    // The location and aux property reference objects are loaded from cache only
                    // for positive ids; DBNull or 0 leaves just the id field set.
                    if (!(dr["FStockLocId"] is DBNull) && Convert.ToInt64(dr["FStockLocId"]) > 0)
                    {
                        dyEntry["StockLocId"] = viewService.LoadFromCache(ctx, new object[] { dr["FStockLocId"] }, entryStockLocType)[0];
                    }
                    dyEntry["AuxpropId_Id"] = dr["FAuxPropId"];
                    if (!(dr["FAuxPropId"] is DBNull) && Convert.ToInt64(dr["FAuxPropId"]) > 0)
                    {
                        dyEntry["AuxpropId"] = viewService.LoadFromCache(ctx, new object[] { dr["FAuxPropId"] }, entryAuxPropType)[0];
                    }
                    dyEntry["FStockStatusId_Id"] = dr["FSTOCKSTATUSID"];
                    dyEntry["BaseUnitId_Id"] = dr["FBASEUNITID"];
                    dyEntry["SecUnitId_Id"] = dr["FSECUNITID"];
                    // The extra aux unit gets the same value as the secondary unit.
                    dyEntry["ExtAuxUnitId_Id"] = dr["FSECUNITID"];
                    dyEntry["UnitID_Id"] = dr["FUNITID"];
                    // With FMultiUnitCheck on, the first, second and process units come from the
                    // material's first DEBD_MaterialDining row, each one only when it is set.
                    if (isMultiUnitCheck)
                    {
                        DynamicObject ecshMaterialEvalution = ((DynamicObjectCollection)_materials[Convert.ToInt64(dr["FMATERIALID"])]["DEBD_MaterialDining"])[0];
                        DynamicObject firstUnitID = (ecshMaterialEvalution["FFirstUnitID"] as DynamicObject);
                        if (firstUnitID != null)
                        {
                            dyEntry["FFirstUnitID_Id"] = firstUnitID["Id"];
                        }
                        DynamicObject secondUnitID = (ecshMaterialEvalution["FSecondUnitID"] as DynamicObject);
                        if (secondUnitID != null)
                        {
                            dyEntry["FSecondUnitID_Id"] = secondUnitID["Id"];
                        }
                        DynamicObject processUnitID = (ecshMaterialEvalution["FProcessUnitID"] as DynamicObject);
                        if (processUnitID != null)
                        {
                            dyEntry["FProcessUnitID_Id"] = processUnitID["Id"];
                        }
                    }
                    
                    // Serial-number unit from the first MaterialStock row: the SN unit when the
                    // material is serial-managed and has one, otherwise 0.
                    DynamicObject materialStock = ((DynamicObjectCollection)_materials[Convert.ToInt64(dr["FMATERIALID"])]["MaterialStock"])[0];

                    DynamicObject snUnit = null;
                    //判断是否启用序列号和序列号单位是否为空，如果不为空把单据体中默认的序列号单位改成序列号单位
                    if (Convert.ToBoolean(materialStock["IsSNManage"]))
                    {
                        snUnit = materialStock["SNUnit"] as DynamicObject;
                    }
                    if (snUnit != null)
                    {
                        dyEntry["SNUnitID_Id"] = Convert.ToInt64(snUnit["Id"]);
                    }
                    else
                    {
                        dyEntry["SNUnitID_Id"] = 0;//序列号单位为0
                    }
                    dyEntry["Lot_Id"] = dr["FLOTID"];
                    dyEntry["Lot_Text"] = dr["FLOTNUMBER"];
                    dyEntry["BomId_Id"] = dr["FBOMID"];
                    dyEntry["MtoNo"] = dr["FMTONO"];
                    dyEntry["ProjectNo"] = dr["FPROJECTNO"];
                    // DBNull renders as an empty string, so the length test leaves the dates unset
                    // when the row has none.
                    if (dr["FProduceDate"].ToString().Length > 4)
                    {
                        dyEntry["ProduceDate"] = dr["FProduceDate"];
                    }
                    if (dr["FExpiryDate"].ToString().Length > 4)
                    {
                        dyEntry["ExpiryDate"] = dr["FExpiryDate"];
                    }
                    decimal FBaseQty = new decimal(0);
                    decimal FSecQty = new decimal(0);
                    decimal QTY = new decimal(0);
                    FBaseQty = Convert.ToDecimal(dr["FBASEQTY"]);
                    FSecQty = Convert.ToDecimal(dr["FSECQTY"]);
                    // The stock-unit book quantity comes from GetQty, converted from base and
                    // rounded; the secondary and extra aux book quantities both take FSECQTY.
                    QTY = this.GetQty(dr);
                    //把value赋值到entry
                    dyEntry["BaseAcctQty"] = FBaseQty;
                    dyEntry["SecAcctQty"] = FSecQty;
                    dyEntry["ExtSecAcctQty"] = FSecQty;
                    dyEntry["AcctQty"] = QTY;
                    //如果系统默认单据是实盘数量默认0
                    if (dyhead["FCheckQtyDefault"].ToString() == "0")
                    {
                        // FCheckQtyDefault '0': counts default to 0, so a positive book quantity
                        // becomes loss and a negative one becomes gain of its absolute value.
                        // Examples: base book 8 gives BaseLossQty 8, BaseGainQty 0 and CountError
                        // −100; base book −3 gives BaseGainQty 3 and CountError 100; base book 0
                        // gives no difference and error 0.
                        dyEntry["BaseCountQty"] = 0;
                        dyEntry["SecCountQty"] = 0;
                        dyEntry["ExtAuxUnitQty"] = 0;
                        dyEntry["CountQty"] = 0;

                        dyEntry["BaseGainQty"] = FBaseQty < new decimal(0) ? new decimal(-1) * FBaseQty : new decimal(0);
                        dyEntry["SecGainQty"] = FSecQty < new decimal(0) ? new decimal(-1) * FSecQty : new decimal(0);
                        dyEntry["ExtSecGAINQty"] = FSecQty < new decimal(0) ? new decimal(-1) * FSecQty : new decimal(0);
                        dyEntry["GainQty"] = QTY < new decimal(0) ? new decimal(-1) * QTY : new decimal(0);

                        dyEntry["BaseLossQty"] = FBaseQty > new decimal(0) ? FBaseQty : new decimal(0);
                        dyEntry["SecLossQty"] = FSecQty > new decimal(0) ? FSecQty : new decimal(0);
                        dyEntry["ExtSecLOSSQty"] = FSecQty > new decimal(0) ? FSecQty : new decimal(0);
                        dyEntry["LossQty"] = QTY > new decimal(0) ? QTY : new decimal(0);

                        dyEntry["CountError"] = (FBaseQty > new decimal(0) ? -100 : (FBaseQty < new decimal(0) ? 100 : 0));
                    }
                    else if (dyhead["FCheckQtyDefault"].ToString() == "1")
                    {
                        // FCheckQtyDefault '1': counts default to the book quantities, so there is
                        // no difference, except that a negative quantity is counted as 0 and its
                        // absolute value becomes gain with error 100. Base and secondary
                        // quantities are decided separately. Loss fields are not set here, and any
                        // other FCheckQtyDefault value leaves all count and difference fields
                        // unset.
                        if (FBaseQty >= new decimal(0))
                        {
                            dyEntry["BaseCountQty"] = FBaseQty;
                            dyEntry["CountQty"] = QTY;
                        }
                        else
                        {
                            dyEntry["BaseCountQty"] = 0;
                            dyEntry["CountQty"] = 0;
                            dyEntry["BaseGainQty"] = new decimal(-1) * FBaseQty;
                            dyEntry["GainQty"] = new decimal(-1) * QTY;
                            dyEntry["CountError"] = 100;
                        }
                        if (FSecQty >= new decimal(0))
                        {
                            dyEntry["SecCountQty"] = FSecQty;
                            dyEntry["ExtAuxUnitQty"] = FSecQty;
                        }
                        else
                        {
                            dyEntry["SecCountQty"] = 0;
                            dyEntry["ExtAuxUnitQty"] = 0;
                            dyEntry["SecGainQty"] = new decimal(-1) * FSecQty;
                            dyEntry["ExtSecGAINQty"] = new decimal(-1) * FSecQty;
                        }
                    }

                    ((DynamicObjectCollection)dyBill["StkCountInputEntry"]).Add(dyEntry);
                    hasCountRow = true;
                    // Counts the entries added to this bill.
                    qtyIsZeroCount++;
                    //不支持生成超过10000的单据体
                    if (qtyIsZeroCount >= 10000)
                    {
                        // Ends the bill at 10000 entries; the remaining rows keep FIsDeal '0' and
                        // go into the next bill.
                        break;
                    }
                }
            }


            //没有生成过盘点作业单据
            if (!hasCountRow)
            {
                return null;
            }
            return dyBill;
        }

        /// <summary>
        /// 保存盘点作业单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dyBills"></param>

        private void SaveInputBills(Context ctx, List<DynamicObject> dyBills)
        {
            #region 生成后保存
            // Saves all bills in one Draft call. Reference objects are loaded first so the draft
            // sees complete related data. Warnings are not ignored, validation info is not thrown,
            // and the two option variables allow zero count quantities and serial-number handling.
            // On failure, every validation message is collected and thrown as a KDException naming
            // the form in the user's language.
            IOperationResult operationResult = null;

            DynamicObjectType dyType = formMetadata.BusinessInfo.GetDynamicObjectType();

            DynamicObject[] dyObjs = dyBills.ToArray();
            //加载引用表标识
            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            dbService.LoadReferenceObject(ctx, dyObjs, dyType, true);
            OperateOption option = OperateOption.Create();
            OperateOptionUtils.SetIgnoreWarning(option, false);
            OperateOptionUtils.SetIsThrowValidationInfo(option, false);
            //允许保存数量为0的单据
            option.SetVariableValue("StockCountInputSaveZeroCountQtySpensor", true);
            //盘点作业表当生成的数量为0时，启用序列号的物料，如果序列号信息为0时，提了暂存，然后又手动新增行录入序列号作为一行读到了
            option.SetVariableValue("BillSaveSNCountSpensor", true);
            operationResult = new Kingdee.BOS.App.Core.DraftService().Draft(ctx, formMetadata.BusinessInfo, dyObjs, option, FormOperationEnum.Draft.ToString());
            if (!operationResult.IsSuccess)
            {
                StringBuilder sbMsg = new StringBuilder();
                // Every validation message is added on its own line, after the header line.
                for (int i = 0; i < operationResult.ValidationErrors.Count; i++)
                {
                    sbMsg.AppendLine(operationResult.ValidationErrors[i].Message);
                }
                string sMessage = sbMsg.ToString();
                sbMsg.Clear();
                sbMsg.AppendLine(string.Format("暂存生成的{0}失败，原因:", formMetadata.Name[ctx.UserLocale.LCID]));
                sbMsg.AppendLine(sMessage);
                throw new KDException("", sbMsg.ToString());
            }
            #endregion
        }

        /// <summary>
        /// 计算数量
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private decimal GetQty(DataRow dr)
        {
            // Converts the base book quantity to the stock unit as base × FSTOREURNOM /
            // FSTOREURNUM, then rounds to the stock unit's precision: type '2' rounds up, '3'
            // rounds down, anything else uses MathUtil.Round's default. A null or 0 base returns
            // 0; a null ratio part or a zero FSTOREURNUM skips the conversion but still rounds.
            // Example: base 25, NOM 1, NUM 12, precision 2, type '2' gives 2.0833…, rounded up to
            // 2.09.
            if (dr["FBASEQTY"] is DBNull || Convert.ToDecimal(dr["FBASEQTY"]) == 0)
            {
                return 0;
            }
            decimal qty = Convert.ToDecimal(dr["FBASEQTY"]);
            if (!(dr["FSTOREURNUM"] is DBNull)
                && !(dr["FSTOREURNOM"] is DBNull)
                && Convert.ToDecimal(dr["FSTOREURNUM"]) != 0)
            {
                qty = Convert.ToDecimal(dr["FBASEQTY"])
                    * Convert.ToDecimal(dr["FSTOREURNOM"])
                    / Convert.ToDecimal(dr["FSTOREURNUM"]);
            }
            string roundType = dr["FROUNDTYPE"] is DBNull ? "" : dr["FROUNDTYPE"].ToString();
            // A missing precision means 0 decimals.
            int precision = dr["FSTKPRECISION"] is DBNull ? 0 : Convert.ToInt32(dr["FSTKPRECISION"]);
            switch (roundType)
            {
                case "2":
                    qty = MathUtil.Round(qty, precision, RoundMode.RoundUP);
                    break;
                case "3":
                    qty = MathUtil.Round(qty, precision, RoundMode.RoundDown);
                    break;
                default:
                    qty = MathUtil.Round(qty, precision);
                    break;
            }
            return qty;
        }

        /// <summary>
        /// 是否已经有盘点作业单据
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dyc"></param>
        /// <returns></returns>
        private bool IsExistStockCountInput(Context ctx, DynamicObject[] dyc)
        {
            // Counts source '4' job bills dated today whose scheme is a template of one of the
            // types found in dyc, and returns true when any exists. The date is compared as the
            // short date string of the server time.
            List<int> tempTypes = dyc.Select(p => p.GetDynamicObjectItemValue<int>("FTempletType", 0)).Distinct().ToList();
            string sSql = string.Format(@" select Count(*) from T_STK_STKCOUNTINPUT a where FSource = '{0}' and FDate = '{1}' 
                and exists(select 1 from T_TALNOVEL_StkCountTemplet b where a.FSchemeId=b.FID and b.FTempletType in ({2})) ",
                "4",
                Kingdee.BOS.Contracts.ServiceFactory.GetTimeService(ctx).GetSystemDateTime(ctx).ToShortDateString(),
                string.Join(",", tempTypes.ToArray()));
            long count = DBUtils.ExecuteScalar<long>(ctx, sSql, 0);
            return count > 0;
        }

        /// <summary>
        /// 校验 是否已经结束初始化
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private CheckItemResult NoEndInitialStockOrg(Context ctx, long id)
        {
            CheckItemResult result = null;
            //系统参数：结束初始化标识
            //根据要求，生成盘点作业表前：
            //1、校验盘点作业表的库存组织是否都结束初始化，若没有结束初始化，则不允许取数
            string sSql = $@"SELECT count(*) 
            FROM T_STK_STKCOUNTINPUT T1 LEFT JOIN T_BAS_SYSTEMPROFILE T2 
            ON T1.FSTOCKORGID = T2.FORGID AND T2.FCATEGORY = 'STK' AND T2.FACCOUNTBOOKID = 0 
            AND T2.FKEY = 'IsInvEndInitial' AND T2.FVALUE = '1'
            WHERE T1.FID = {id} AND ISNULL(T2.FORGID,0) = 0 " ;
            // The LEFT JOIN keeps the bill, and ISNULL(T2.FORGID,0) = 0 selects it only when its
            // stock org has no STK profile row IsInvEndInitial = '1' for account book 0. A count
            // above 0 therefore means the org has not ended initialization, and a blocking result
            // (FCheckResult 2) with one detail is returned.
            long FStockOrgID = DBUtils.ExecuteScalar(ctx, sSql, 0);
            if (FStockOrgID>0)
            {
                result = new CheckItemResult();
                result.FCheckItem = "NoEndInitialStockOrg";
                result.FCheckItemName = "库存组织是否结束初始化";
                result.FCheckResult = 2;
                CheckItemResultDetail detail = new CheckItemResultDetail();
                detail.FSeq = 1;
                detail.FMessage = "库存组织没有结束初始化，请处理！";
                result.FDetails = new List<CheckItemResultDetail>() { detail };
            }
            return result;
        }

        //1、校验相关单据是否反审核（销售清单生成识别出来的盘点作业表单，报损单生成识别出来的盘点作业表单除外）
        /// <summary>
        /// 校验单据是否审核
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        private CheckItemResult CheckBillAudit(Context ctx, DynamicObject dataObject)
        {
            // Returns a blocking result listing each document in the scheme's range that is not in
            // status Z or C, not cancelled, not an inventory initialization, and has a material
            // that appears in this job bill. Returns null when there is none or when the scheme
            // cannot be loaded. The scheme comes from the template form, or from
            // STK_StockCountScheme when Source is the count-scheme constant.
            CheckItemResult result = null;
            long schemeId = Convert.ToInt64(dataObject["SchemeId"]);

            var viewService = Kingdee.BOS.Contracts.ServiceFactory.GetViewService(ctx);
            //取最新方案
            OQLFilter oqlfilter = new OQLFilter();
            oqlfilter.Add(new OQLFilterHeadEntityItem() { EntityKey = "FBillHead", FilterString = string.Format(" FID = {0} ", schemeId) });
            string tableName = "JALMEREN_StockCountSchemeTemplet";
            if (dataObject["Source"].ToString() == IxbeNo.Core.SCM.CountSource.COUNTSCHEME)
            {
                tableName = "STK_StockCountScheme";
            }
            DynamicObject[] schemes = viewService.Load(ctx, tableName, null, oqlfilter);

            if (schemes.Length > 0)
            {
                #region sql
                long[] orgIds = new long[] { Convert.ToInt64(dataObject["StockOrgId_Id"]) };
                List<string> formIds = new List<string>();
                formIds.Add("STK_InvInit");
                // The service builds a temporary document table for form STK_InvInit, framed by
                // the previous close dates and limited by the status filter below. Its name is
                // kept in bizTable, and the table is dropped at the end of this branch.
                StockBillDataService sbService = new StockBillDataService(ctx, GetPreCloseDateInfo(ctx, orgIds));
                string filter = " SETTING[FDOCUMENTSTATUS] <> 'Z' AND SETTING[FDOCUMENTSTATUS] <> 'C' ";
                string bizTable = sbService.BuildStockBillData(formIds, filter);

                //0、过滤日期

                OrgDate orgDate = GetStockOrgDate(ctx, Convert.ToInt64(dataObject["StockOrgId_Id"]), Convert.ToDateTime(dataObject["BackUpDate"]));
                if (orgDate == null)
                {
                    return null;
                }
                // The default 1900-01-01 means no count date is stored. Otherwise a later count
                // date moves the begin forward so only documents since the last count are checked;
                // e.g. a range beginning on the 1st with the last count on the 12th checks
                // documents from the 12th on.
                DateTime cntDate = GetStockCountDate(ctx, Convert.ToInt64(dataObject["StockOrgId_Id"]));
                if (cntDate.ToShortDateString() != "1900-01-01" && cntDate > orgDate.BeginDate)
                {
                    orgDate.BeginDate = cntDate;
                }

                string TempTableName = "";
                string sql = "";
                var metaDataService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
                FormMetadata billFormMetadata = (FormMetadata)metaDataService.Load(ctx, "STK_StkCountSchemeFilterFileds", true);
                var bill = billFormMetadata.BusinessInfo;

                // TempTableName holds a filter string with the status and date conditions
                // (isFilterBill true). It is passed as the filter argument, and bizTable as the
                // table name.
                TempTableName = GetSchemeFilter(ctx, dataObject["Source"].ToString(), schemes[0], true, orgDate);

                sql = GetBillSelectString(ctx, Convert.ToInt64(dataObject["Id"]), bill, TempTableName, bizTable);
                DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, sql);
                if (rows != null && rows.Count > 0)
                {
                    result = new CheckItemResult();
                    result.FCheckItem = "CheckBillAudit";
                    result.FCheckItemName = "单据是否审核";
                    result.FCheckResult = 2;
                    List<CheckItemResultDetail> details = new List<CheckItemResultDetail>();
                    int seq = 1;
                    foreach (DynamicObject row in rows)
                    {
                        CheckItemResultDetail detail = new CheckItemResultDetail();
                        detail.FSeq = seq;
                        // One detail per distinct form name and bill number, numbered from 1.
                        detail.FMessage = $"{row["FBILLNAME"].ToString()}中单据{row["FBILLNO"].ToString()}未审核，请处理！";
                        details.Add(detail);
                        seq++;
                    }
                    result.FDetails = details;
                }
                IxbeNo.SCM.App.Core.CommonService.DropTmpTable(ctx, bizTable);
                #endregion
            }
            return result;
        }

        /// <summary>
        /// 取操作日期
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgIds"></param>
        /// <returns></returns>
        private List<OrgDate> GetPreCloseDateInfo(Context ctx, IEnumerable<long> orgIds)
        {
            // For each org, the begin date is the latest STK close date when the grouped query
            // returns exactly one row, otherwise the day before the stock start date, which the
            // inline note ties to an inclusive range. Orgs with neither date are left out.
            // Example: a start date on the 1st gives a begin on the last day of the previous
            // month.
            List<OrgDate> orgDates = new List<OrgDate>();
            StringBuilder sbRsql = new StringBuilder();
            sbRsql.AppendLine("SELECT FORGID,MAX(FCLOSEDATE) AS FCLOSEDATE ");
            sbRsql.AppendLine("FROM T_STK_CLOSEPROFILE ");
            sbRsql.AppendFormat(" WHERE FCATEGORY = 'STK' AND FORGID IN ({0}) ", string.Join<long>(",", orgIds.ToArray()));
            sbRsql.AppendLine(" GROUP BY FORGID ");
            DataTable dtSource = DBUtils.ExecuteDataSet(ctx, sbRsql.ToString()).Tables[0];

            var startService = new StartStockService();
            Dictionary<string,object> stockInitDates= startService.GetBatchStockDate(ctx,orgIds.ToList());

            DateTime minDt = new DateTime(1753, 1, 1);
            DataRow[] rows;
            foreach (long id in orgIds)
            {
                rows = dtSource.Select(string.Format("FORGID = {0} ", id));
                if (rows.Count() == 1)
                {
                    //库存组织日结信息
                    orgDates.Add(new OrgDate()
                    {
                        OrgId = Convert.ToInt64(id),
                        BeginDate = Convert.ToDateTime(rows[0]["FCLOSEDATE"])
                    });
                }
                else if(stockInitDates != null && stockInitDates.Keys.Contains(id.ToString()))
                {
                    DateTime.TryParse(stockInitDates[id.ToString()].ToString(), out minDt);
                    orgDates.Add(new OrgDate()
                    {
                        OrgId = Convert.ToInt64(id),
                        BeginDate = minDt.AddDays(-1)//-1天，查时是闭区间
                    });
                }

            }
            return orgDates;
        }

        /// <summary>
        /// 取库存组织的日期
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        private OrgDate GetStockOrgDate(Context ctx, long orgId, DateTime endDate)
        {
            // Unlike GetDate, the range starts the day after the close date, or on the start date
            // itself; e.g. a close on the 31st gives a begin on the 1st. With neither date,
            // BeginDate keeps its default and OrgId stays 0. EndDate is always the given date, and
            // a new object is always returned.
            List<long> orgIds = new List<long>();
            orgIds.Add(orgId);
            Dictionary<long, DateTime> closeDates = IxbeNo.SCM.App.Core.CommonService.GetStkCloseDate(ctx, orgIds);
            var startService = new StartStockService();
            Dictionary<string,object> stockInitDates= startService.GetBatchStockDate(ctx,orgIds);
            Dictionary<long, DateTime> stockDates = new Dictionary<long, DateTime>();
            foreach (var item in stockInitDates)
            {
                if (!closeDates.ContainsKey(Convert.ToInt64(item.Key)) && !stockDates.ContainsKey(Convert.ToInt64(item.Key))) {
                    stockDates.Add(Convert.ToInt64(item.Key), Convert.ToDateTime(item.Value.ToString()));
                }
            }
            OrgDate orgDateInfo = new OrgDate();
            //月结日期
            if (closeDates.ContainsKey(orgId))
            {
                //从结账日期的次日开始
                orgDateInfo.BeginDate = closeDates[orgId].AddDays(1);
                orgDateInfo.OrgId = orgId;
            }
            else if (stockDates.ContainsKey(orgId))
            {
                //按启用日期开始取
                orgDateInfo.BeginDate = stockDates[orgId];
                orgDateInfo.OrgId = orgId;
            }
            orgDateInfo.EndDate = endDate;

            return orgDateInfo;
        }

        /// <summary>
        /// 取方案与业务单据的过滤条件
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="source">盘点作业来源</param>
        /// <param name="scheme">盘点方案</param>
        /// <param name="isFilterBill">默认为是，需要过滤掉暂存单据，采购入库生成表的</param>
        /// <param name="orgDate">单据日期范围</param>
        public string GetSchemeFilter(Context ctx, string source, DynamicObject scheme, bool isFilterBill = true, OrgDate orgDate = null)
        {
            // Public variant used for document filters. The org comes from StockOrgId_Id for count
            // schemes and from UseOrgId_Id for templates. isFilterBill leaves out documents in
            // status Z or C, cancelled status B and STK_InvInit. orgDate adds an inclusive
            // FBillDate BETWEEN built from the two DateTime ToString values. The remaining
            // conditions match the private overload.
            StringBuilder contactConditions = new StringBuilder();
            if (source == IxbeNo.Core.SCM.CountSource.COUNTSCHEME)
            {
                contactConditions.AppendFormat(" ISNULL(FStockOrgID,0) = {0} ", scheme["StockOrgId_Id"]);
            }
            else
            {
                contactConditions.AppendFormat(" ISNULL(FStockOrgID,0) = {0} ", scheme["UseOrgId_Id"]);
            }

            if (isFilterBill)
            {
                contactConditions.Append(" AND ISNULL(FBillStatus,' ') <> 'Z' AND ISNULL(FBillStatus,' ') <> 'C' AND ISNULL(FBillCancelStatus,' ') <> 'B' AND FFormId <> 'STK_InvInit' ");
            }
            if (orgDate != null)
            {
                contactConditions.AppendFormat(" AND FBillDate BETWEEN '{0}' AND '{1}' ", orgDate.BeginDate.ToString(), orgDate.EndDate.ToString());
            }
            //取外键>存货带入，若外键为空，则不参与条件过滤
            if (scheme["OwnerTypeId"] != null && !string.IsNullOrWhiteSpace(scheme["OwnerTypeId"].ToString()))
            {
                contactConditions.AppendFormat(" AND FOwnerTypeId = '{0}' ", scheme["OwnerTypeId"]);
            }
            if (scheme["OwnerId"] != null && Convert.ToInt64(scheme["OwnerId_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FOwnerId.FNumber = '{0}' ", ((DynamicObject)scheme["OwnerId"])["Number"]);
            }
            if (scheme["KeeperTypeId"] != null && !string.IsNullOrWhiteSpace(scheme["KeeperTypeId"].ToString()))
            {
                contactConditions.AppendFormat(" AND FKeeperTypeId = '{0}' ", scheme["KeeperTypeId"]);
            }
            if (scheme["KeeperId"] != null && Convert.ToInt64(scheme["KeeperId_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FKeeperID.FNumber = '{0}' ", ((DynamicObject)scheme["KeeperId"])["Number"]);
            }
            if (scheme["StockId"] != null && Convert.ToInt64(scheme["StockId_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FStockID.FNumber >= '{0}' ", ((DynamicObject)scheme["StockId"])["Number"]);
            }
            if (scheme["StockIdTo"] != null && Convert.ToInt64(scheme["StockIdTo_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FStockID.FNumber <= '{0}' ", ((DynamicObject)scheme["StockIdTo"])["Number"]);
            }
            if (scheme["MaterialId"] != null && Convert.ToInt64(scheme["MaterialId_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FMaterialID.FNumber >= '{0}' ", ((DynamicObject)scheme["MaterialId"])["Number"]);
            }
            if (scheme["MaterialIdTo"] != null && Convert.ToInt64(scheme["MaterialIdTo_Id"]) > 0)
            {
                contactConditions.AppendFormat(" AND FMaterialID.FNumber <= '{0}' ", ((DynamicObject)scheme["MaterialIdTo"])["Number"]);
            }
            var tempCond = contactConditions.ToString();
            contactConditions.Clear();
            contactConditions.AppendFormat(" ({0}) ", tempCond);
            if (scheme["FilterString"] != null && !string.IsNullOrWhiteSpace(scheme["FilterString"].ToString()))
            {
                contactConditions.AppendFormat(" AND ( {0} ) ", scheme["FilterString"].ToString());
            }
            return contactConditions.ToString();
        }

        /// <summary>
        ///  取数SQL语句
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="id"></param>
        /// <param name="info"></param>
        /// <param name="filter"></param>
        /// <param name="tmpTableName"></param>
        /// <returns></returns>
        private string GetBillSelectString(Context ctx, long id, BusinessInfo info, string filter, string tmpTableName)
        {
            // Builds the STK_StkCountSchemeFilterFileds query (bill number, form id, bill id,
            // material) under the filter, points its base table T_STK_STKCNTSCHEMEFIELDS at
            // tmpTableName, and keeps only rows whose material is in an entry of job bill id. The
            // localized form name comes from a LEFT JOIN on the user's locale, and DISTINCT leaves
            // one row per form name and bill number.
            string strRet = string.Empty;
            List<SelectorItemInfo> selectFields = new List<SelectorItemInfo>();
            selectFields.Add(new SelectorItemInfo("FBillNo"));
            selectFields.Add(new SelectorItemInfo("FFormId"));
            selectFields.Add(new SelectorItemInfo("FBillId"));
            selectFields.Add(new SelectorItemInfo("FMATERIALID"));
            DynamicSqlBuilder sqlBuilder = new DynamicSqlBuilder(ctx, info.GetQueryInfo(), filter, "", selectFields);
            

            strRet = sqlBuilder.BuildSqlForQuery();
        
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SELECT DISTINCT B.FNAME AS FBILLNAME,A.FBILLNO from ( {0} ) A ", strRet.Replace("T_STK_STKCNTSCHEMEFIELDS", tmpTableName));

            sb.AppendLine(" inner join T_STK_STKCOUNTINPUTENTRY C on C.FMATERIALID=A.FMATERIALID ");

            sb.AppendFormat(" inner join T_STK_STKCOUNTINPUT D on C.FID=D.FID and D.FID = {0} ", id);
            sb.AppendFormat("LEFT JOIN T_META_OBJECTTYPE_L B  ON A.FFORMID=B.FID AND B.FLOCALEID={0}", ctx.UserLocale.LCID);
            return sb.ToString();
        }

        /// <summary>
        /// 根据表队象及其取数规则，获取单据漏生成情况
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        public List<CheckItemResult> GetCheckItemResult(Context ctx, DynamicObject dataObject)
        {
            // Turns the enabled check items into results. Type 1 items run one count query per day
            // and report each day whose count is 0; type 2 items run one list query per day and
            // report each bill returned. Only items with at least one message become results. The
            // date range follows the same rules as in CheckBillAudit.
            List<CheckItemResult> results = new List<CheckItemResult>();

            OrgDate orgDate = GetStockOrgDate(ctx, Convert.ToInt64(dataObject["StockOrgId_Id"]), Convert.ToDateTime(dataObject["BackUpDate"]));
            if (orgDate == null)
            {
                return null;
            }
            DateTime cntDate = GetStockCountDate(ctx, Convert.ToInt64(dataObject["StockOrgId_Id"]));
            if (cntDate.ToShortDateString() != "1900-01-01" && cntDate > orgDate.BeginDate)
            {
                orgDate.BeginDate = cntDate;
            }

            //3、校验自动生成的盘点作业表的对应的审核日前的日结下推的各种单据生成是否完整
            //按日期拿出生成相应单据漏生成的待执行SQL，逐日检查

            List<CheckItem> checkBills = GetCheckBill(ctx, orgDate);
            if (checkBills != null && checkBills.Count > 0)
            {
                List<CheckItemDetail> items;
                List<CheckItemResultDetail> details;
                int seq;
                CheckItemResultDetail detail;
                foreach (CheckItem item in checkBills)
                {
                    items = item.FItemDetials;
                    details = new List<CheckItemResultDetail>();
                    seq = 1;
                    foreach (CheckItemDetail util in items)
                    {
                        //不是食品材料类
                        if (item.FItemType == 1)
                        {
                            // A count of 0 means no audited document of that kind exists for the
                            // org on that date.
                            if (DBUtils.ExecuteScalar<int>(ctx, util.FSql, 0) == 0)
                            {
                                detail = new CheckItemResultDetail();
                                detail.FSeq = seq;
                                detail.FMessage = $"{util.FDate}的{item.FBillName}未生成，请处理！";
                                details.Add(detail);
                                seq++;
                            }
                        }
                        else
                        {
                            // Each returned row is an open bill, reported as not pushed to a
                            // consumption document.
                            DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, util.FSql);
                            if (rows != null && rows.Count > 0)
                            {
                                foreach (DynamicObject row in rows)
                                {
                                    detail = new CheckItemResultDetail();
                                    detail.FSeq = seq;
                                    detail.FMessage = $"{item.FBillName}[{row["FBillNo"].ToString()}]未下推食品材料耗用单，请处理！";
                                    details.Add(detail);
                                    seq++;
                                }
                            }
                        }
                    }
                    if (details.Count > 0)
                    {
                        CheckItemResult result = new CheckItemResult();
                        result.FCheckItem = item.FCheckItem;
                        result.FCheckItemName = item.FCheckItemName;
                        // Check type 2 gives FCheckResult 1 and check type 3 gives 2;
                        // GetStockParameter only creates items of these two types.
                        result.FCheckResult = item.FCheckType == 2 ? 1 : 2;//1、检测失败允许盘点；2、检测失败不允许盘点
                        result.FDetails = details;
                        results.Add(result);
                    }
                }
            }
            return results;
        }

        private DateTime GetStockCountDate(Context ctx, long orgId)
        {
            // Latest recorded count date for the org. 1900-01-01 is passed as the fallback for an
            // empty result, and the callers treat it as no date.
            string sql = $"select max(FStockCountDate) FStockCountDate from T_TALNOVEL_StockCountDate where FStockOrgId = {orgId}";
            DateTime date = DBUtils.ExecuteScalar<DateTime>(ctx, sql, Convert.ToDateTime("1900-01-01"));
            return date;
        }

        /// <summary>
        /// 取漏生成的单据名称
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgDate"></param>
        /// <returns></returns>
        protected List<CheckItem> GetCheckBill(Context ctx, OrgDate orgDate)
        {
            // Collects the enabled checks: seven type-1 items that count audited documents of one
            // kind for the org and day, and two type-2 items that list the day's open bills. In
            // every SQL, {0} is the org id and {1} the date as yyyy-MM-dd, both filled by
            // GetStockParameter.
            List<CheckItem> checkBills = new List<CheckItem>();
            CheckItem checkBill = null;
            checkBill = GetStockParameter(ctx, orgDate, 1, "FchkAllotReceipt", "FcbAllotReceipt", "SCMS_ALLOTRECEIPT", "门店收货单",
                " select count(*) from T_SCMS_ALLOTRECEIPT where FDocumentStatus='C' and FStockOrgId={0} and FDate='{1}' ");
            if (checkBill != null)
            {
                checkBills.Add(checkBill);
            }
            // Direct transfers are matched on the out org (FStockOutOrgId); the other type-1
            // checks use FStockOrgId or FOrgId.
            checkBill = GetStockParameter(ctx, orgDate, 1, "FChkTransferDirect", "FcbTransferDirect", "STK_TransferDirect", "直接调拨单",
                @" select count(*) from T_STK_STKTRANSFERIN where FDocumentStatus='C' and FObjectTypeID='STK_TransferDirect' and FStockOutOrgId={0} and FDate='{1}' ");
            if (checkBill != null)
            {
                checkBills.Add(checkBill);
            }
            checkBill = GetStockParameter(ctx, orgDate, 1, "FchkTransFerin", "FcbTransFerin", "STK_TRANSFERIN", "分步式调入单",
                " select count(*) from T_STK_STKTRANSFERIN where FDocumentStatus='C' and FObjectTypeID='STK_TRANSFERIN' and FStockOrgId={0} and FDate='{1}' ");
            if (checkBill != null)
            {
                checkBills.Add(checkBill);
            }
            checkBill = GetStockParameter(ctx, orgDate, 1, "FchkTransFerout", "FcbTransFerout", "STK_TRANSFEROUT", "分步式调出单",
                " select count(*) from T_STK_STKTRANSFEROUT where FDocumentStatus='C'" +
                " and FObjectTypeID='STK_TRANSFEROUT' and FStockOrgId={0} and FDate='{1}' ");
            if (checkBill != null)
            {
                checkBills.Add(checkBill);
            }
            checkBill = GetStockParameter(ctx, orgDate, 1, "FchkDamageOutStock", "FcbDamageOutStock", "SCMH_DamageOutStock", "报损出库单",
                " select count(*) from T_SCMH_DamageOutStock where FDocumentStatus='C' and FStockOrgId={0} and FDate='{1}' ");
            if (checkBill != null)
            {
                checkBills.Add(checkBill);
            }
            checkBill = GetStockParameter(ctx, orgDate, 1, "FchkFoodDamage", "FcbFoodDamage", "TALNOVEL_FOODDAMAGE", "食品报损单",
                " select count(*) from T_TALNOVEL_FOODDAMAGE where FDocumentStatus='C' and FOrgId={0} and FDate='{1}' ");
            if (checkBill != null)
            {
                checkBills.Add(checkBill);
            }            
            // POS sales bills are dated by FBusinessDate rather than FDate.
            checkBill = GetStockParameter(ctx, orgDate, 1, "FchkPOSSalesBill", "FcbPOSSalesBill", "TALNOVEL_POSSalesBill", "食品销售清单",
                " select count(*) from T_TALNOVEL_POSSalesBill where FDocumentStatus='C' and FOrgId={0} and FBusinessDate='{1}' ");
            if (checkBill != null)
            {
                checkBills.Add(checkBill);
            }
           
            // Type 2 checks list the day's bills with FCLOSESTATUS 'A', and each one is reported
            // as not pushed.
            checkBill = GetStockParameter(ctx, orgDate, 2, "IsPushSPMATCUST", "FcbSalesBillPushSPMATCUST", "SalesBillPushSPMATCUST", "食品销售清单",
               " select FBILLNO from T_TALNOVEL_POSSalesBill WHERE FCLOSESTATUS = 'A' and  FOrgId = {0} and FBusinessDate='{1}' ");
            if (checkBill != null)
            {
                checkBills.Add(checkBill);
            }

            checkBill = GetStockParameter(ctx, orgDate, 2, "FIsFoodDamagePush", "FcbFoodDamagePushSPMATCUST", "FoodDamagePushSPMATCUST", "食品报损单",
               " select FBILLNO from T_TALNOVEL_FOODDAMAGE WHERE FCLOSESTATUS = 'A' and  FOrgId = {0} and FDATE='{1}' ");
            if (checkBill != null)
            {
                checkBills.Add(checkBill);
            }

            return checkBills;
        }
        
        /// <summary>
        /// 取检查条件
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgDate"></param>
        /// <param name="itemType"></param>
        /// <param name="chkKey"></param>
        /// <param name="cbKey"></param>
        /// <param name="ItemNum"></param>
        /// <param name="ItemName"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        private CheckItem GetStockParameter(Context ctx, OrgDate orgDate, int itemType, string chkKey,
            string cbKey, string ItemNum, string ItemName, string sql)
        {
            // An item is created only when chkKey reads "true" (case-insensitive) in
            // JALMEREN_StockParameter for the org and cbKey is "2" or "3"; the default "1" and any
            // other value leave it out. The numeric value becomes FCheckType. There is one detail
            // per day from BeginDate to EndDate inclusive, each holding the SQL formatted for that
            // day.
            CheckItem checkBill = null;
            string isCheck = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemProfile(ctx,
               orgDate.OrgId, "JALMEREN_StockParameter", chkKey, false).ToString();
            if (StringUtils.EqualsIgnoreCase(isCheck, "true"))
            {
                string cbVal = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetSystemProfile(ctx,
                    orgDate.OrgId, "JALMEREN_StockParameter", cbKey, "1").ToString();
                //枚数值表
                if (cbVal == "2" || cbVal== "3")
                {
                    checkBill = new CheckItem();
                    checkBill.FCheckItem = ItemNum;
                    if (itemType == 1)
                    {
                        checkBill.FCheckItemName = string.Format("{0}已生成--{1}", ItemName, GetEnumName(ctx, cbVal));
                    }
                    else
                    {
                        checkBill.FCheckItemName = string.Format("{0}已生成食品材料耗用单", ItemName);
                    }
                    checkBill.FBillName = ItemName;
                    checkBill.FCheckType = Convert.ToInt32(cbVal);
                    checkBill.FItemType = itemType;
                    List<CheckItemDetail> details = new List<CheckItemDetail>();
                    CheckItemDetail detail;
                    // Days counts whole days only. Example: a begin on the 3rd at 00:00 and an end
                    // on the 5th at 10:00 give 2, so details are made for the 3rd, 4th and 5th.
                    int days = (orgDate.EndDate - orgDate.BeginDate).Days;
                    for (int i = 0; i <= days; i++)
                    {
                        detail = new CheckItemDetail();
                        detail.FDate = orgDate.BeginDate.AddDays(i).ToString("yyyy-MM-dd");
                        detail.FSql = string.Format(sql, orgDate.OrgId, orgDate.BeginDate.AddDays(i).ToString("yyyy-MM-dd"));
                        details.Add(detail);
                    }
                    checkBill.FItemDetials = details;
                }
            }
            return checkBill;
        }

        /// <summary>
        /// 取枚举名称
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetEnumName(Context ctx, string value)
        {
            // Caption of the given value within one fixed enum, used in the type-1 item names;
            // returns an empty string when none is found.
            string sql = string.Format(@"select a.FCAPTION from T_META_FORMENUMITEM_L a 
            inner join T_META_FORMENUMITEM b on a.FENUMID=b.FENUMID
            inner join T_META_FORMENUM c on b.FID=c.FID
            where c.FID='623d0380-b54e-4269-8698-3e864feab248' and b.FVALUE = '{0}'", value);
            return DBUtils.ExecuteScalar<string>(ctx, sql, "");
        }

    
        #region 门店定制

        /// <summary>
        /// 查询有那些盘点方案已经生成了盘点作业表单
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="schemeTempletIds">盘点方案模板Id</param>
        /// <param name="countSource">盘点作业来源</param>
        /// <returns>已经生成的盘点作业表单的盘点方案Id</returns>
        public List<long> HasStockCountInput(Context ctx, List<long> schemeTempletIds, string countSource)
        {
            // Throws for a null or empty id list. Otherwise returns the distinct scheme ids that
            // have any job bill with the given source, or an empty list.
            List<long> result = new List<long>();
            if (schemeTempletIds == null || schemeTempletIds.Count <= 0)
            {
                throw new KDException("ParameterIsNull", "输入参数schemeTempletId不合法！");
            }
            string sql = $"SELECT DISTINCT FSCHEMEID FROM T_STK_STKCOUNTINPUT " +
                $" WHERE FSCHEMEID in ({string.Join<long>(",", schemeTempletIds)}) AND FSOURCE=@Source ";
            DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                new SqlParam("@Source", KDDbType.String, countSource));
            if (rows != null && rows.Count > 0)
            {
                result = rows.Select(p => Convert.ToInt64(p["FSCHEMEID"])).ToList();
            }
            return result;
        }

        /// <summary>
        /// 查询有那些盘点方案已按当前备份日期生成了盘点作业表单
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="schemeTempletIds">盘点方案模板Id</param>
        /// <param name="countSource">盘点作业来源</param>
        /// <returns>已经生成的盘点作业表单的盘点方案Id</returns>
        public List<long> HasStockCountInputForTELDANO(Context ctx, List<long> schemeTempletIds, string countSource)
        {
            // Like HasStockCountInput, but a job bill only counts when its FBACKUPDATE equals the
            // template's FBACKUPDATE in T_TALNOVEL_StkCountTemplet, so a template whose backup
            // date has changed counts as not yet generated.
            List<long> result = new List<long>();
            if (schemeTempletIds == null || schemeTempletIds.Count <= 0)
            {
                throw new KDException("ParameterIsNull", "输入参数schemeTempletId不合法！");
            }

            //盘点方案已经生成了盘点作业表单，并且盘点作业的备份日期与方案的备份日期相同，才视为已生成。
            string sql = $"SELECT DISTINCT a.FSCHEMEID FROM T_STK_STKCOUNTINPUT  a"+
            @"
            INNER JOIN T_TALNOVEL_StkCountTemplet b ON a.FSCHEMEID=b.FID AND a.FBACKUPDATE=b.FBACKUPDATE " +
            $" WHERE a.FSCHEMEID in ({string.Join<long>(",", schemeTempletIds)}) AND FSOURCE=@Source ";



            DynamicObjectCollection rows = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text,
                new SqlParam("@Source", KDDbType.String, countSource));
            if (rows != null && rows.Count > 0)
            {
                result = rows.Select(p => Convert.ToInt64(p["FSCHEMEID"])).ToList();
            }
            return result;
        }
        /// <summary>
        /// 根据盘点方案删除自动生成的盘点作业表
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="inputBillIds"></param>
        public void DelRelateCountBill(Context ctx, List<long> inputBillIds, string countSource)
        {
            // The ids are matched against FSCHEMEID, so they are scheme ids. All job bills of
            // these schemes with the given source are read first. If any has a status that
            // CanDelete rejects, nothing is deleted and one KDException lists every blocked bill.
            // Otherwise all are deleted in one call, and a failure there is rethrown as a
            // KDException with its message.
            if (inputBillIds == null || inputBillIds.Count <= 0)
            {
                throw new KDException("ParameterIsNull", "删除关联盘点作业表失败，输入参数inputBillIds不合法！");
            }
            string sInputBillIds = string.Join<long>(",", inputBillIds);

            StringBuilder sbSql = new StringBuilder();
            List<object> deleteBills = new List<object>();
            StringBuilder sbmsg = new StringBuilder();
            var statusServ = Kingdee.BOS.App.ServiceHelper.GetService<ISetStatusService>();
            var deleteSev = Kingdee.BOS.App.ServiceHelper.GetService<IDeleteService>();
            var dataSev = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            sbSql.AppendFormat("SELECT FSCHEMENO,FID,FDOCUMENTSTATUS,FBILLNO FROM {0} WHERE FSCHEMEID IN ({1}) AND FSOURCE=@Source",
                "T_STK_STKCOUNTINPUT", sInputBillIds);
            using (IDataReader reader = DBUtils.ExecuteReader(ctx, sbSql.ToString(), new SqlParam("@Source", KDDbType.String, countSource)))
            {
                while (reader.Read())
                {
                    // Every bill is collected, blocked ones included, but the throw below stops
                    // before any deletion takes place.
                    deleteBills.Add(reader["FID"]);
                    if (!CanDelete(reader["FDOCUMENTSTATUS"].ToString().ToUpper()))
                    {
                        sbmsg.AppendFormat("{0}：{1} 下游物料盘点作业{2}单据状态不允许删除。",
                            "盘点方案模板", reader["FSCHEMENO"].ToString(), reader["FBILLNO"].ToString());
                        sbmsg.AppendLine();
                    }
                }
            }
            if (!string.IsNullOrWhiteSpace(sbmsg.ToString()))
            {
                throw new KDException("", string.Format("盘点方案模板反审核失败！{0}", sbmsg.ToString()));
            }
            FormMetadata countInputFormMeta = null;
            if (deleteBills.Count > 0)
            {

                countInputFormMeta = dataSev.Load(ctx, "STK_StockCountInput", true) as FormMetadata;

                try
                {
                    deleteSev.Delete(ctx, deleteBills.ToArray(), countInputFormMeta.BusinessInfo.GetDynamicObjectType());
                }
                catch (Exception err)
                {
                    throw new KDException("", string.Format("关联的物料盘点作业删除失败，原因:{0}", err.Message));
                }
            }
        }

        /// <summary>
        /// 判断单据的状态是否允许删除
        /// </summary>
        /// <param name="billstatus"></param>
        private bool CanDelete(string billstatus)
        {
            // Only statuses Z, A and D allow deletion; B, C and any other value block it. The
            // caller upper-cases the status first.
            bool result = false;
            if (billstatus == "Z")//暂存
            {
                return true;
            }
            if (billstatus == "A")//创建
            {
                return true;
            }
            if (billstatus == "D")//重新审核
            {
                return true;
            }
            return result;
        }
        #endregion

        #region 是否启用转换检查参数 FMultiUnitCheck
        /// <summary>
        /// Reads FMultiUnitCheck from JALMEREN_StockParameter for the org, with default false;
        /// PushStockCountInput calls it once per bill.
        /// </summary>
        private bool GetMultiUnitCheckParam(Context ctx, long orgId)
        {
            IxbeNo.SCM.Contracts.ICommonService comService = IxbeNo.DE.SCM.Contracts.ServiceFactory.GetService<IxbeNo.SCM.Contracts.ICommonService>(ctx);
            object amount = comService.GetSystemProfile(ctx, orgId, "JALMEREN_StockParameter", "FMultiUnitCheck", false);
            return Convert.ToBoolean(amount);
        }
        #endregion
        #endregion private

    }

}
