/*
 * Converts store requisition apply bills into requisition summary bills. Before grouping, it
 * rejects any selection that mixes payment states. When the selected rows are all of state "1",
 * each source bill is kept as its own target bill. After conversion, each target head first gets a
 * summary entry from the summary service, with totals written back onto the detail rows. The
 * detail rows then get their purchase, process and plan organizations and processing plant.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.DE.Common;
using CommonServiceHelper = IxbeNo.DE.ServiceHelper.CommonServiceHelper;
using DistributionSumServiceHelper = IxbeNo.DE.CentralDistribution.ServiceHelper.DistributionSumServiceHelper;
using OrganizationServiceHelper = Kingdee.BOS.ServiceHelper.OrganizationServiceHelper;
using UnitConvertServiceHelper = IxbeNo.BD.ServiceHelper.UnitConvertServiceHelper;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
	[Description("门店要货申请单下推门店要货申请汇总单据转化物料汇总插件")]
	public class ApplyGoodsToAskGoodsSum : AbstractConvertPlugIn
	{
		/// <summary>
		/// ToLookup groups the source rows by FPAYSTATE text. More than one key, for example "0"
		/// and "1", means paid and unpaid bills are mixed, so the push throws. Null or empty source
		/// data passes.
		/// </summary>
		public override void OnGetSourceData(GetSourceDataEventArgs e)
		{
			base.OnGetSourceData(e);
			if (e.SourceData == null || e.SourceData.Count == 0)
			{
				return;
			}
			if (e.SourceData.ToLookup((DynamicObject p) => p["FPAYSTATE"].ToString()).Count > 1)
			{
				throw new KDException("", "不能同时选择已支付和未支付状态的单据下推！");
			}
		}

		/// <summary>
		/// Applies the same check on the draw path, where target bills pull source rows, so both
		/// routes reject mixed payment states.
		/// </summary>
		public override void OnGetDrawSourceData(GetDrawSourceDataEventArgs e)
		{
			base.OnGetDrawSourceData(e);
			if (e.SourceData == null || e.SourceData.Count == 0)
			{
				return;
			}
			if (e.SourceData.ToLookup((DynamicObject p) => p["FPAYSTATE"].ToString()).Count > 1)
			{
				throw new KDException("", "不能同时选择已支付和未支付状态的单据下推！");
			}
		}

		public override void OnBeforeGroupBy(BeforeGroupByEventArgs e)
		{
			base.OnBeforeGroupBy(e);
			if (e.SourceData == null || e.SourceData.Count == 0)
			{
				return;
			}
			// The checks above leave a single payment state, so the first row stands for all. When
			// that state is "1" and the mode is All, FBILLNO joins the head key. An empty key
			// becomes "FBILLNO" and a key "FA" becomes "FA,FBILLNO", so each source bill yields
			// its own target bill.
			if (e.SourceData.FirstOrDefault<DynamicObject>()["FPAYSTATE"].ToString() == "1" && e.GroupByMode == GroupByMode.All)
			{
				e.HeadGroupKey = (string.IsNullOrWhiteSpace(e.HeadGroupKey) ? "FBILLNO" : string.Format("{0},FBILLNO", e.HeadGroupKey));
			}
		}

		public override void AfterConvert(AfterConvertEventArgs e)
		{
			// For every generated head, the summary is built before the organizations are set;
			// both steps work on the same FEntity rows.
			ExtendedDataEntity[] billHeads = e.Result.FindByEntityKey("FBillHead");
			foreach (ExtendedDataEntity extendedDataEntity in billHeads)
			{
				this.GetSummaryList(extendedDataEntity, e.Context, e.TargetBusinessInfo);
				this.SetRelationOrg(extendedDataEntity, e.Context, e.TargetBusinessInfo);
			}
		}

		/// <summary>
		/// Only the first detail row is checked for the purchase and process organizations. If its
		/// id is 0, every row is overwritten with the first organization related to the
		/// distribution organization, or with the distribution organization itself when the
		/// relationship returns nothing. The plan organization is always set to the distribution
		/// organization.
		/// </summary>
		private void SetRelationOrg(ExtendedDataEntity billHeadData, Context ctx, BusinessInfo businessInfo)
		{
			long distributionOrgId = Convert.ToInt64(billHeadData["FDistributionOrgId_Id"]);
			DynamicObjectCollection entryRows = billHeadData["FEntity"] as DynamicObjectCollection;
			long purchaseOrgId = CommonExpand.GetDynamicValue<long>(entryRows.First<DynamicObject>(), "FPurchaseOrgId_Id", 0L);
			DynamicObject purchaseOrg = null;
			DynamicObject processOrg = null;
			bool setPurchaseOrg = false;
			bool setProcessOrg = false;
			if (purchaseOrgId == 0L)
			{
				setPurchaseOrg = true;
				object[] purchaseOrgIds = OrganizationServiceHelper.GetOrgByBizRelationship(ctx, distributionOrgId, 104L, true, false);
				// For example, with distribution organization 100 and no related organization
				// found, the purchase organization also becomes 100.
				purchaseOrgId = ((purchaseOrgIds != null && purchaseOrgIds.Length > 0) ? Convert.ToInt64(purchaseOrgIds[0]) : distributionOrgId);
				purchaseOrg = CommonServiceHelper.GetDynamicObjectValue(ctx, "FPurchaseOrgId", purchaseOrgId.ToString(), businessInfo);
			}
			long processOrgId = CommonExpand.GetDynamicValue<long>(entryRows.First<DynamicObject>(), "FProcessOrgId_Id", 0L);
			if (processOrgId == 0L)
			{
				setProcessOrg = true;
				object[] processOrgIds = OrganizationServiceHelper.GetOrgByBizRelationship(ctx, distributionOrgId, 109L, true, false);
				processOrgId = ((processOrgIds != null && processOrgIds.Length > 0) ? Convert.ToInt64(processOrgIds[0]) : distributionOrgId);
				processOrg = CommonServiceHelper.GetDynamicObjectValue(ctx, "FProcessOrgId", processOrgId.ToString(), businessInfo);
			}
			DynamicObject planOrg = CommonServiceHelper.GetDynamicObjectValue(ctx, "FPlanOrgId", distributionOrgId.ToString(), businessInfo);
			// The distinct material master ids of all rows feed a single workshop query in the
			// process organization, instead of one query per row.
			List<long> masterIds = entryRows.Select((DynamicObject p) => CommonExpand.GetDynamicValue<long>(CommonExpand.GetDynamicValue<DynamicObject>(p, "materialId", null), "msterId", 0L)).Distinct<long>().ToList<long>();
			DynamicObjectCollection fdeptIdByMaterialMasterId = this.GetFDeptIdByMaterialMasterId(ctx, processOrgId, masterIds);
			Dictionary<long, long> workshopByMasterId = new Dictionary<long, long>();
			if (fdeptIdByMaterialMasterId.Count > 0)
			{
				// ToDictionary throws on a repeated FMASTERID, so the query may return at most one
				// workshop per master id for this organization.
				workshopByMasterId = fdeptIdByMaterialMasterId.ToDictionary((DynamicObject p) => CommonExpand.GetDynamicValue<long>(p, "FMASTERID", 0L), (DynamicObject p) => CommonExpand.GetDynamicValue<long>(p, "FWORKSHOPID", 0L));
			}
			foreach (DynamicObject entryRow in entryRows)
			{
				if (setPurchaseOrg)
				{
					entryRow["FPurchaseOrgId_Id"] = purchaseOrgId;
					entryRow["FPurchaseOrgId"] = purchaseOrg;
				}
				if (setProcessOrg)
				{
					entryRow["FProcessOrgId_Id"] = processOrgId;
					entryRow["FProcessOrgId"] = processOrg;
				}
				entryRow["FPlanOrgId_Id"] = distributionOrgId;
				entryRow["FPlanOrgId"] = planOrg;
				long masterId = CommonExpand.GetDynamicValue<long>(CommonExpand.GetDynamicValue<DynamicObject>(entryRow, "materialId", null), "msterId", 0L);
				// Rows whose master id has no workshop, or workshop 0, keep their existing
				// processing plant.
				long workshopId = workshopByMasterId.ContainsKey(masterId) ? workshopByMasterId[masterId] : 0L;
				if (workshopId != 0L)
				{
					entryRow["FProcessingPlant_Id"] = workshopId;
					entryRow["FProcessingPlant"] = CommonServiceHelper.GetDynamicObjectValue(ctx, "FProcessingPlant", workshopId.ToString(), businessInfo);
				}
			}
		}

		/// <summary>
		/// Passes the FSGROUPBY grouping setting, the distribution organization id and the detail
		/// rows to the summary service. The returned table is then written out by SetSumEntry.
		/// </summary>
		private void GetSummaryList(ExtendedDataEntity billHeadData, Context ctx, BusinessInfo businessInfo)
		{
			string groupBy = billHeadData["FSGROUPBY"].ToString();
			global::System.Data.DataTable summaryTable = new global::System.Data.DataTable();
			DynamicObject distributionOrg = (DynamicObject)billHeadData["FDistributionOrgId"];
			// Convert.ToInt32 narrows the id; an id above int.MaxValue throws OverflowException.
			int distributionOrgId = Convert.ToInt32(distributionOrg["ID"]);
			DynamicObjectCollection entryRows = billHeadData["FEntity"] as DynamicObjectCollection;
			summaryTable = DistributionSumServiceHelper.GetSummaryList(ctx, distributionOrgId, groupBy, entryRows);
			this.SetSumEntry(billHeadData, summaryTable, ctx, businessInfo);
		}

		/// <summary>
		/// Appends one FEntity1 row per summary table row, with SEQ numbered from 1. The base and
		/// stock units come from the first MaterialBase and MaterialStock rows of the material, and
		/// the auxiliary unit comes from the table. The four base-unit quantities are stored as
		/// they are and also converted to the stock unit. Auxiliary quantities are copied without
		/// conversion.
		/// </summary>
		private void SetSumEntry(ExtendedDataEntity billHeadData, System.Data.DataTable dtSummary, Context ctx, BusinessInfo businessInfo)
		{
			DynamicObjectCollection sumRows = billHeadData["FEntity1"] as DynamicObjectCollection;
			for (int i = 0; i < dtSummary.Rows.Count; i++)
			{
				DynamicObject sumRow = new DynamicObject(sumRows.DynamicCollectionItemPropertyType);
				long materialId = Convert.ToInt64(dtSummary.Rows[i]["FMaterialId_id"]);
				DynamicObject material = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FMaterialId", materialId.ToString(), businessInfo);
				long baseUnitId = Convert.ToInt64((material["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);
				long stockUnitId = Convert.ToInt64((material["MaterialStock"] as DynamicObjectCollection)[0]["StoreUnitId_id"]);
				long auxUnitId = Convert.ToInt64(dtSummary.Rows[i]["FAUXUnitId_id"]);
				DynamicObject baseUnit = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FSumBaseUnitID", baseUnitId.ToString(), businessInfo);
				DynamicObject stockUnit = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FSumUnitID", stockUnitId.ToString(), businessInfo);
				DynamicObject auxUnit = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FSumAuxUnitID", auxUnitId.ToString(), businessInfo);
				sumRow["SEQ"] = i + 1;
				sumRow["FSumMaterialId_Id"] = materialId;
				sumRow["FSumMaterialId"] = material;
				sumRow["FSumBaseUnitID_id"] = baseUnitId;
				sumRow["FSumBaseUnitID"] = baseUnit;
				sumRow["FSumUnitID_id"] = stockUnitId;
				sumRow["FSumUnitID"] = stockUnit;
				sumRow["SumAuxUnitID_id"] = auxUnitId;
				sumRow["SumAuxUnitID"] = auxUnit;
				sumRow["FSumArrivalDate"] = Convert.ToDateTime(dtSummary.Rows[i]["FArrivalDate"].ToString());
				decimal applyBaseQty = Convert.ToDecimal(dtSummary.Rows[i]["FApplyBaseQty"]);
				decimal approveBaseQty = Convert.ToDecimal(dtSummary.Rows[i]["FBaseUnitQty"]);
				decimal leaveStockBaseQty = Convert.ToDecimal(dtSummary.Rows[i]["FLeaveStockQty"]);
				decimal shortBaseQty = Convert.ToDecimal(dtSummary.Rows[i]["FShortQty"]);
				sumRow["SumReqBaseQty"] = applyBaseQty;
				sumRow["SumApproveBaseQty"] = approveBaseQty;
				sumRow["FLeaveStockBaseQty"] = leaveStockBaseQty;
				sumRow["FShortBaseQty"] = shortBaseQty;
				// One base-to-stock rate is fetched per summary row and reused for all four
				// quantities of that row.
				UnitConvert unitConvertRate = UnitConvertServiceHelper.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs
				{
					MaterialId = materialId,
					SourceUnitId = baseUnitId,
					DestUnitId = stockUnitId
				});
				sumRow["FSumReqQty"] = unitConvertRate.ConvertQty(applyBaseQty, "");
				sumRow["FSumApproveQty"] = unitConvertRate.ConvertQty(approveBaseQty, "");
				sumRow["FLeaveStockQty"] = unitConvertRate.ConvertQty(leaveStockBaseQty, "");
				sumRow["FShortQty"] = unitConvertRate.ConvertQty(shortBaseQty, "");
				sumRow["SumAuxQty"] = Convert.ToDecimal(dtSummary.Rows[i]["FAUXQTY"]);
				sumRow["SumAuxStockQty"] = Convert.ToDecimal(dtSummary.Rows[i]["FLeaveSECQty"]);
				sumRow["FAuxLeaveQty"] = Convert.ToDecimal(dtSummary.Rows[i]["FAUXShortQty"]);
				sumRows.Add(sumRow);
				// After the row is added, its material totals are copied back onto every detail
				// row of the same material. The approve and apply totals passed here come from the
				// FSUM columns, not from the columns stored on the summary row.
				this.SetDetailSumField(billHeadData, baseUnitId, Convert.ToInt32(dtSummary.Rows[i]["FMaterialId_id"]), Convert.ToDecimal(dtSummary.Rows[i]["FLeaveStockQty"]), Convert.ToDecimal(dtSummary.Rows[i]["FShortQty"]), Convert.ToDecimal(dtSummary.Rows[i]["FSUMBaseUnitQty"]), Convert.ToDecimal(dtSummary.Rows[i]["FSUMApplyBaseQty"]), Convert.ToDecimal(dtSummary.Rows[i]["FAUXQTY"]), Convert.ToDecimal(dtSummary.Rows[i]["FLeaveSECQty"]), Convert.ToDecimal(dtSummary.Rows[i]["FAUXShortQty"]), ctx);
			}
		}

		/// <summary>
		/// Detail rows with a null MaterialId are skipped, and the rest are matched on material Id.
		/// Every match gets the same base-unit totals, converted into that row's own
		/// SumStockUnitID. Two rows of one material with different stock units therefore share base
		/// totals but can show different converted totals.
		/// </summary>
		private void SetDetailSumField(ExtendedDataEntity billHeadData, long baseUnitId, int materialID, decimal sumStockBaseQty, decimal sumShortBaseQty, decimal sumBaseUnitQty, decimal sumApplyBaseQty, decimal sumAuxQty, decimal SumAuxStockQty, decimal AuxLeaveQty, Context ctx)
		{
			DynamicObjectCollection entryRows = billHeadData["FEntity"] as DynamicObjectCollection;
			foreach (DynamicObject entryRow in entryRows)
			{
				if (entryRow["MaterialId"] != null)
				{
					if (Convert.ToInt32((entryRow["MaterialId"] as DynamicObject)["Id"]) == materialID)
					{
						long sumStockUnitId = Convert.ToInt64(entryRow["SumStockUnitID_Id"]);
						UnitConvert unitConvertRate = UnitConvertServiceHelper.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs
						{
							MaterialId = (long)materialID,
							SourceUnitId = baseUnitId,
							DestUnitId = sumStockUnitId
						});
						entryRow["FSumStockBaseQty"] = sumStockBaseQty;
						entryRow["FSumShortBaseQty"] = sumShortBaseQty;
						entryRow["DSumApproveBaseQty"] = sumBaseUnitQty;
						entryRow["DSUMApplyBaseQty"] = sumApplyBaseQty;
						entryRow["FSumStockQty"] = unitConvertRate.ConvertQty(sumStockBaseQty, "");
						entryRow["FSumShortQty"] = unitConvertRate.ConvertQty(sumShortBaseQty, "");
						entryRow["FDSumApproveQty"] = unitConvertRate.ConvertQty(sumBaseUnitQty, "");
						entryRow["DSumApplyQty"] = unitConvertRate.ConvertQty(sumApplyBaseQty, "");
						entryRow["DSumAuxQty"] = sumAuxQty;
						entryRow["DSumAuxStockQty"] = SumAuxStockQty;
						entryRow["DAuxLeaveQty"] = AuxLeaveQty;
					}
				}
			}
		}

		/// <summary>
		/// Returns the quantity unchanged when both units are the same, without looking up a rate.
		/// Otherwise it converts through the material's rate from the source unit to the
		/// destination unit.
		/// </summary>
		private decimal UnitConvertQty(Context ctx, long materialId, long sourceUnitId, decimal sourceUnitQty, long destUnitId)
		{
			if (sourceUnitId == destUnitId)
			{
				return sourceUnitQty;
			}
			UnitConvert unitConvertRate = UnitConvertServiceHelper.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs
			{
				MaterialId = materialId,
				SourceUnitId = sourceUnitId,
				DestUnitId = destUnitId
			});
			return unitConvertRate.ConvertQty(sourceUnitQty, "");
		}

		private DynamicObjectCollection GetFDeptIdByMaterialMasterId(Context ctx, long orgId, List<long> masterIdList)
		{
			List<SqlParam> sqlParams = new List<SqlParam>();
			string sql = string.Format("SELECT TBM.FMASTERID,TBMP.FWORKSHOPID \r\n                FROM t_BD_Material TBM\r\n                INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T ON T.FId = TBM.FMASTERID\r\n                INNER JOIN t_BD_MaterialProduce TBMP ON TBMP.FMATERIALID = TBM.FMATERIALID \r\n                WHERE TBM.FUSEORGID = {0} ", orgId);
			sqlParams.Add(new SqlParam("@FID", KDDbType.udt_inttable, masterIdList.ToArray()));
			return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, sqlParams.ToArray());
		}

		private List<long> srcIds = new List<long>();
	}
}
