/*
 * Validates meal plans when they are saved, then expands each plan's meals into purchase
 * materials. Before the operation runs, the plug-in loads the cost and income index fields and
 * registers CateringMealPlanSaveValidators on the header. After the operation's transaction, each
 * selected plan whose status is neither C nor B is processed by CreateMaterials, one after
 * another. CreateMaterials queries the plan's food quantities, BOM material lists and current
 * purchase prices, and stops with an exception when nothing is found. Otherwise it deletes the
 * plan's old rows in T_GM_CateringMealPlanMaterial and bulk-inserts new rows, each with a
 * sequence-allocated entry ID and an amount converted into the price unit.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.SqlBuilder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.Core.SCM;
using IxbeNo.DE.App.GM.ServicePlugIn.Validators;
using Kingdee.BOS.App;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.BD.ServiceHelper;
using System.Data;

namespace IxbeNo.DE.App.GM.ServicePlugIn
{
    [Description("食堂网点报餐单保存时校验插件")]
    public class CateringMealPlanSave: AbstractOperationServicePlugIn
    {
        /// <summary>
        /// These are the cost and income index columns that CateringMealPlanSaveValidators reads
        /// row by row.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FCostIsControlRatio");
            e.FieldKeys.Add("FIndexItem");
            e.FieldKeys.Add("FStandardIndex");
            e.FieldKeys.Add("FActualIndex");
            e.FieldKeys.Add("FCostOverControlValue");
            e.FieldKeys.Add("FIncomeIsControlRatio");
            e.FieldKeys.Add("FIncomeIndexItem");
            e.FieldKeys.Add("FStandardDiners");
            e.FieldKeys.Add("FActualDiners");
            e.FieldKeys.Add("FIncomeOverControlValue");
            e.FieldKeys.Add("FStandardAmount");
            e.FieldKeys.Add("FActualAmount");
        }

        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            var validator = new CateringMealPlanSaveValidators();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            // Plans with status C or B keep their stored material rows untouched; every other
            // status has its rows rebuilt. For example, if plans with statuses A and C are saved
            // together, only the A plan is expanded.
            var needCreateRow = e.SelectedRows.Where(p => p.DataEntity["DocumentStatus"].ToString() != "C" && p.DataEntity["DocumentStatus"].ToString() != "B");
            if (needCreateRow.Count() == 0)
            {
                return;
            }
            List<int> list = needCreateRow.Select(p => Convert.ToInt32(p.DataEntity["Id"])).ToList();
            if (list.Count == 0)
            {
                return;
            }
            // Every qualifying plan is expanded when several rows were saved together.
            foreach (int id in list)
            {
                // An exception raised inside CreateMaterials leaves this loop at once, so plans
                // later in the list are not expanded.
                if (!CreateMaterials(id))
                {
                    throw new Exception("食品展开物料信息失败！");
                }
            }
            base.AfterExecuteOperationTransaction(e);
        }

        /// <summary>
        /// Removes every expansion row of one plan. Because it runs before the insert, saving a
        /// plan again replaces its rows instead of adding to them.
        /// </summary>
        private void DeleteMaterial(int fid)
        {
            var strSql = string.Format(" DELETE T_GM_CateringMealPlanMaterial WHERE FID in ({0})", fid);
            DBUtils.Execute(this.Context, strSql);
        }

        /// <summary>
        /// Builds one material row for each result row of the price query, then writes all of them
        /// with a single bulk insert. It returns true after the insert and throws before deleting
        /// anything when the query finds no rows, so a plan's existing rows survive a failed
        /// expansion.
        /// </summary>
        private bool CreateMaterials(int fid)
        {
            var result = false;
            // The server's date, not the client's, decides which price lists are in effect.
            DateTime serverDate = ServiceHelper.GetService<Kingdee.BOS.Contracts.ITimeService>().GetSystemDateTime(this.Context);
            // Subquery s adds up FMEALNUMBER per plan, food and food BOM across the five meal
            // entry tables; UNION ALL keeps duplicates, so the same food at breakfast and lunch is
            // summed. Only approved (C), unforbidden (A) BOMs that match both the food and the BOM
            // ID are used, together with their type '1' material list rows whose gross quantity is
            // above zero. FBASEQTY is gross quantity per meal times meals; for example, 0.2 × (30
            // + 50) = 16. Prices come from lists created by or issued to the plan's organization
            // that are valid on the server date, taking the latest effective date per material.
            // Tax-inclusive lists supply FTAXPRICE. Because this is a left join, materials with no
            // price still appear.
            string strQuery = string.Format(
@"/*dialect*/ SELECT  s.FID ,
        s.FOrgId,
        ml.FMATERIALID ,
        bl.FMASTERID,
        bl.FIDICATORPROJECT,
        ISNULL(ml.FBASEUNITID,0) AS FBASEUNITID,
        SUM(ISNULL(ML.FUNITWOOLQTY, 0) * ISNULL(s.FMEALNUMBER, 0))  AS FBASEQTY,
        CASE when pr.FISINCLUDEDTAX = '1' then pr.FTAXPRICE else pr.FPRICE end as FPrice,
        ISNULL(pr.FUNITID,0) AS FPRICEUNITID
        FROM  (SELECT t.fid,FOrgId,FFOODID,SUM(FMEALNUMBER) AS FMEALNUMBER,FFOODBOMID 
               FROM T_GM_CateringMealPlan t
			   INNER JOIN
						(SELECT fid,FFOODID,FMEALNUMBER,FFOODBOMID FROM T_GM_BreakFastMealEntry bf
						UNION ALL
						SELECT fid,FFOODID,FMEALNUMBER,FFOODBOMID FROM T_GM_LunchMealEntry lu
						UNION ALL
						SELECT fid,FFOODID,FMEALNUMBER,FFOODBOMID FROM T_GM_DinnerMealEntry dn
						UNION ALL
						SELECT fid,FFOODID,FMEALNUMBER,FFOODBOMID FROM T_GM_MidnightOneMealEntry md
						UNION ALL
						SELECT fid,FFOODID,FMEALNUMBER,FFOODBOMID FROM T_GM_MidnightTwoMealEntry sp)tr  ON t.FID=tr.fid
			   GROUP BY t.fid,FOrgId,FFOODID,FFOODBOMID) s
		 INNER JOIN POS_FoodMaterialDef M ON M.FFoodId = s.FFOODID  AND M.FDOCUMENTSTATUS = 'C' AND M.FFORBIDSTATUS = 'A' and M.fid= s.FFOODBOMID
         INNER JOIN t_TALNOVEL_MaterialList ML ON ML.FID = M.FID AND ML.FMATERIALTYPE = '1'
         INNER JOIN T_BD_MATERIAL bl ON ml.FMATERIALID=bl.FMATERIALID
         LEFT JOIN( SELECT   bbl.FMASTERID,pl.FCREATEORGID ,pl.FID ,pl.FISINCLUDEDTAX ,ple.FTAXPRICE ,ple.FMATERIALID ,ple.FPRICE ,ple.FUNITID,pl.FEffectiveDate
					FROM    t_PUR_PriceList pl
					INNER JOIN T_PUR_PRICELISTENTRY ple ON pl.FID = ple.FID
					INNER JOIN T_BD_MATERIAL bbl ON ple.FMATERIALID=bbl.FMATERIALID
					INNER JOIN (SELECT b.FMATERIALID,MAX(a.FEffectiveDate) FEffectiveDate from t_PUR_PriceList a inner join T_PUR_PRICELISTENTRY b on a.FID=b.FID
		                    AND a.FEffectiveDate <= '{1}' AND a.FDOCUMENTSTATUS = 'C' AND a.FFORBIDSTATUS = 'A'
		                    AND (a.FCREATEORGID = (select p.FOrgId from T_GM_CateringMealPlan p where p.FID = {0}) or Exists(select 1 from T_PUR_PRICELIST_ISSUE d2 where d2.FID=a.FID and d2.FISSUEORGID = (select p2.FOrgId from T_GM_CateringMealPlan p2 where p2.FID = {0})))
		                    where a.FEXPIRYDATE >= '{1}' 
		                    group by b.FMATERIALID		
	                    ) prr on prr.FEFFECTIVEDATE = pl.FEffectiveDate and prr.FMATERIALID=ple.FMATERIALID
					WHERE    pl.FDOCUMENTSTATUS = 'C' AND pl.FFORBIDSTATUS = 'A' ) pr ON (pr.FCREATEORGID = s.FOrgId or Exists(select 1 from T_PUR_PRICELIST_ISSUE d where d.FID=pr.FID and d.FISSUEORGID = s.FOrgId)) 
				    AND (pr.FMATERIALID=ml.FMATERIALID or Exists(select 1 from T_BD_MATERIAL c where pr.FMASTERID=c.FMASTERID and c.FMATERIALID = ml.FMATERIALID))
		 where s.fid = {0} 
               AND ML.FUNITWOOLQTY>0 --基本单位毛料数量大于0
               
         GROUP BY s.FID,s.FOrgId,ml.FMATERIALID,bl.FMASTERID,bl.FIdicatorProject,ml.FBASEUNITID,pr.FPRICE,pr.FUNITID,pr.FISINCLUDEDTAX,pr.FTAXPRICE",fid,serverDate.ToShortDateString());
            DynamicObjectCollection list = DBUtils.ExecuteDynamicObject(this.Context, strQuery);
            if (list == null || list.Count == 0)
            {
                throw new Exception("餐次信息中所有食品成本都为零，不允许保存！");
            }
            // Deletion happens only after the query has returned rows, so the old rows are not
            // lost when expansion fails.
            DeleteMaterial(fid);
            DataTable dt = CreateMaterialTable("T_GM_CateringMealPlanMaterial");
            Kingdee.BOS.Contracts.IDBService dbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<Kingdee.BOS.Contracts.IDBService>(this.Context);
            // One sequence value is reserved per result row, so seq[m] lines up with the m-th row
            // in the loop below.
            List<int> seq = dbService.GetSequenceInt32(this.Context, "T_GM_CateringMealPlanMaterial", list.Count).ToList();
            // A single args object is reused for every row; all three of its fields are
            // overwritten before each conversion.
            GetUnitConvertRateArgs args = new GetUnitConvertRateArgs();
            int m = 0;
            foreach (DynamicObject item in list)
            {
                DataRow dr = dt.NewRow();
                dr["FEntryID"] = seq[m];
                dr["FID"] = fid;
                // FSeq is 1-based, while m indexes the reserved IDs from zero.
                dr["FSeq"] = m + 1;
                dr["FMATERIALID"] = item["FMATERIALID"];
                dr["FIDICATORPROJECT"] = item["FIDICATORPROJECT"];
                dr["FBASEUNITID"] = item["FBASEUNITID"];
                dr["FBASEQTY"] = item["FBASEQTY"];
                dr["FPRICE"] = item["FPRICE"];
                dr["FPRICEUNITID"] = item["FPRICEUNITID"];
                decimal amount = new decimal(0);
                // The amount is computed only when there is a non-zero price and a price unit;
                // unpriced materials are stored with amount 0.
                if (Convert.ToDecimal(item["FPRICE"]) != new decimal(0) && Convert.ToInt64(item["FPRICEUNITID"]) != 0)
                {
                    args.MasterId = Convert.ToInt64(item["FMASTERID"]);
                    args.SourceUnitId = Convert.ToInt64(item["FBASEUNITID"]);
                    args.DestUnitId = Convert.ToInt64(item["FPRICEUNITID"]);
                    var unitConvertRate_source = UnitConvertServiceHelper.GetUnitConvertRate(this.Context, args);
                    // The base quantity is first converted into the price unit and then multiplied
                    // by the price. For example, 16 kg with a price unit of 10 kg at 50 per unit
                    // gives 1.6 × 50 = 80.00. Math.Round to two places rounds midpoints to even,
                    // so 12.345 becomes 12.34.
                    var baseAmount = unitConvertRate_source.ConvertQty(Convert.ToDecimal(item["FBASEQTY"]), "");
                    amount = Math.Round(baseAmount * Convert.ToDecimal(item["FPRICE"]),2);
                }
                else
                {
                    amount = new decimal(0);
                }
                dr["FAMOUNT"] = amount;
                dt.Rows.Add(dr);
                m++;
            }
            SaveData(this.Context, dt);
            result = true;
            return result;
    }

        /// <summary>
        /// Each table passed in is bulk-inserted separately; CreateMaterials passes only the one
        /// material table.
        /// </summary>
        private void SaveData(Context ctx, params DataTable[] dts)
        {
            foreach (var dt in dts)
            {
                DBUtils.BulkInserts(ctx, dt);
            }
        }

        /// <summary>
        /// The column names and types mirror the fields that CreateMaterials fills for each row.
        /// The table name it receives is the target of the bulk insert.
        /// </summary>
        private DataTable CreateMaterialTable(string tableName)
        {
            var dt = new DataTable(tableName);
            DataColumn FEntryID = new DataColumn("FEntryID", typeof (int));
            DataColumn FID = new DataColumn("FID", typeof (int));
            DataColumn FSeq = new DataColumn("FSeq", typeof (int));
            DataColumn FMATERIALID = new DataColumn("FMATERIALID", typeof (int));
            DataColumn FIDICATORPROJECT = new DataColumn("FIDICATORPROJECT", typeof(string));
            DataColumn FBASEUNITID = new DataColumn("FBASEUNITID", typeof(int));
            DataColumn FBASEQTY = new DataColumn("FBASEQTY", typeof(decimal));
            DataColumn FPRICE = new DataColumn("FPRICE", typeof(decimal));
            DataColumn FPRICEUNITID = new DataColumn("FPRICEUNITID", typeof (int));
            DataColumn FAMOUNT = new DataColumn("FAMOUNT", typeof (decimal));
            dt.Columns.Add(FEntryID);
            dt.Columns.Add(FID);
            dt.Columns.Add(FSeq);
            dt.Columns.Add(FMATERIALID);
            dt.Columns.Add(FIDICATORPROJECT);
            dt.Columns.Add(FBASEUNITID);
            dt.Columns.Add(FBASEQTY);
            dt.Columns.Add(FPRICE);
            dt.Columns.Add(FPRICEUNITID);
            dt.Columns.Add(FAMOUNT);
            return dt;
        }
    }
}
