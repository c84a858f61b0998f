/*
 * Filters the source rows and fills in net demand quantities when estimated demand plan lines are
 * converted into a target bill. OnInSelectedRow keeps the distinct bill type IDs of the selected
 * rows, and OnBeforeGetSourceData turns them into the source query's WHERE clause. AfterConvert
 * then visits every converted header. It reads the requiring organization's parameters, in-transit
 * quantities and material plan rows once per header. For each goods entry it picks a purchase
 * organization and possibly a default vendor, then derives net demand from the estimate, stock
 * figures and rounding rules. The result is written back in entry, base and auxiliary units.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.ServiceHelper.Stock;
using IxbeNo.SCM.Common.BusinessEntity.STK;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    public class CDApplyConvertEstimate : Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.AbstractConvertPlugIn
    {
        /// <summary>
        /// Holds the distinct bill type IDs of the selected rows, set by OnInSelectedRow.
        /// OnBeforeGetSourceData reads it, and when it is empty the source query keeps its own
        /// WHERE clause.
        /// </summary>
        List<string> BillTypeIDList = new List<string>();
        public override void OnInSelectedRow(Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args.InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);           
            BillTypeIDList = e.SelectedRows.Select(t => t.BillTypeID).Distinct().ToList();

        }

        /// <summary>
        /// Replaces the source query's whole WHERE clause, not appends to it, so only rows of the
        /// selected bill types that also match the fixed status values are fetched.
        /// </summary>
        public override void OnBeforeGetSourceData(Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args.BeforeGetSourceDataEventArgs e)
        {
            base.OnBeforeGetSourceData(e);
            #region 预估需求计划单生成下端单据时取数错误
            if(BillTypeIDList.Count>0)
            {
                string sIDList = "";
                foreach (string BillTypeID in BillTypeIDList)
                {
                    // Null IDs become empty strings, and single quotes are doubled so each ID
                    // stays one SQL string literal, e.g. ids A and B build 'A','B', with a
                    // trailing comma.
                    sIDList += "'"+(BillTypeID ?? "").Replace("'", "''")+ "',";
                }
                // Drops the trailing comma; the Count check above ensures the string is not empty
                // here.
                sIDList = sIDList.Substring(0, sIDList.Length - 1);
                e.QueryObject.SQLWhere = string.Format("((t0.FBILLTYPEID IN({0}) AND (t0.FDOCUMENTSTATUS = 'C' AND t0.FCANCELSTATUS = 'A')))", sIDList);
            }
            #endregion
        }

        public override void AfterConvert(Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args.AfterConvertEventArgs e)
        {
            base.AfterConvert(e);      
            ExtendedDataEntity[] extendedDataEntities = e.Result.FindByEntityKey("FBillHead");
            foreach (ExtendedDataEntity extendedDataEntity in extendedDataEntities)
            {
                #region 基础信息
                //需求组织Id
                long requireOrgId = Convert.ToInt64(extendedDataEntity["RequireOrgId"] != null ? Convert.ToInt64(((DynamicObject)extendedDataEntity["RequireOrgId"])["Id"]) : 0);

                ICommonService commonService = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<ICommonService>();

                // Profile values are turned into strings and later compared to "true" ignoring
                // case, because a boolean's ToString gives "True". The defaults are false for the
                // four stock switches and true for rounding.
                string FIsInInvStock = commonService.GetSystemProfile(Context, requireOrgId, "DE_CD_SystemParameter", "FIsInInvStock", false).ToString();
                string FIsInMinStock = commonService.GetSystemProfile(Context, requireOrgId, "DE_CD_SystemParameter", "FIsInMinStock", false).ToString();
                string FIsInWayQty = commonService.GetSystemProfile(Context, requireOrgId, "DE_CD_SystemParameter", "FIsInWayQty", false).ToString();
                string FIsInSafeStock = commonService.GetSystemProfile(Context, requireOrgId, "DE_CD_SystemParameter", "FIsInSafeStock", false).ToString();
                //是否取整
                string FIsPickUp = commonService.GetSystemProfile(Context, requireOrgId, "DE_CD_SystemParameter", "FIsPickUp", true).ToString();
                string FPickUpType = commonService.GetSystemProfile(Context, requireOrgId, "DE_CD_SystemParameter", "FPickUpType", "2").ToString();

                DynamicObjectCollection estimateGoods = (DynamicObjectCollection)extendedDataEntity["DE_EstimateGoodsEntry"];
                Dictionary<long, decimal> lstinWayQty = new Dictionary<long, decimal>();
                List<long> lstmaterialId = estimateGoods.Select(p => Convert.ToInt64(p["materialId_Id"])).Distinct().ToList();
                //当天
                DateTime currentDate = TimeServiceHelper.GetSystemDateTime(Context);
                // Passing the date through ToShortDateString and back drops the time of day, so
                // the in-transit lookup gets the current date at midnight.
                lstinWayQty = GetStockQtyServiceHelper.GetInwayQty(Context, requireOrgId, Convert.ToDateTime(currentDate.ToShortDateString()), lstmaterialId);
                DynamicObjectCollection lstIncrease = GetMaterialIncreaseQty(lstmaterialId);
                
                object[] objarr = OrganizationServiceHelper.GetOrgByBizRelationship(this.Context, requireOrgId, 104L, true, false);
                // Takes the first organization returned for the requiring organization and
                // relationship type 104, or 0 when none is found.
                long varStockOrgId = objarr != null && objarr.Length > 0 ? Convert.ToInt64(objarr[0]) : 0;
                #endregion

                #region 物料数据
                foreach (DynamicObject item in estimateGoods)
                {

                    STK_Inventory inventoryQuery = new STK_Inventory();
                    DynamicObject materialObj = item["materialId"] as DynamicObject;
                    long FMaterialId = Convert.ToInt64(materialObj["Id"]);
                    long MasterID = Convert.ToInt64(materialObj["MSTERID"]);

                    //默认采购组织
                    long DefaultPurchaseOrgId = 0;
                    DefaultPurchaseOrgId = Convert.ToInt64(CommonExpand.GetDynamicValue<long>(((DynamicObjectCollection)materialObj["MaterialPurchase"])[0], "PurchaseOrgId_Id", 0));
                    if (DefaultPurchaseOrgId == 0 && varStockOrgId != 0)
                    {
                        DefaultPurchaseOrgId = varStockOrgId;
                    }
                    if (DefaultPurchaseOrgId == 0)
                    {
                        DefaultPurchaseOrgId = requireOrgId;
                    }

                    item["DefaultPurchaseOrgId_Id"] = DefaultPurchaseOrgId;
                    item["DefaultPurchaseOrgId"] = CommonServiceHelper.GetDynamicObjectValue(Context, "FDefaultPurchaseOrgId", DefaultPurchaseOrgId.ToString(), e.TargetBusinessInfo);

                    //代配需求计划单 => 到货场景 = 货告知协同供应商，默认供应商为货方物料下默认供应商
                    string VendorIdOrg = commonService.GetSystemProfile(Context, requireOrgId, "DE_CD_SystemParameter", "FVendorIdOrg", "0").ToString();
                    if (VendorIdOrg.EqualsIgnoreCase("0") && DefaultPurchaseOrgId != requireOrgId)
                    {
                        var sqlText = $@"SELECT TBMP.FDEFAULTVENDORID
                        FROM T_BD_MATERIAL TBM
                        INNER JOIN t_bd_MaterialPurchase TBMP ON TBMP.FMATERIALID = TBM.FMATERIALID 
                        WHERE TBM.FUSEORGID = {DefaultPurchaseOrgId} AND TBM.FMASTERID = {MasterID}";
                        // ExecuteScalar returns 0 when no row matches, and the vendor reference is
                        // then cleared.
                        long FDefaultVendorId = DBUtils.ExecuteScalar<long>(this.Context, sqlText, 0);
                        item["DefaultVendor_Id"] = FDefaultVendorId;
                        if (FDefaultVendorId != 0)
                        {
                            item["DefaultVendor"] = CommonServiceHelper.GetDynamicObjectValue(Context, "FDefaultVendor", FDefaultVendorId.ToString(), e.TargetBusinessInfo);
                        }
                        else
                        {
                            item["DefaultVendor"] = null;
                        } 
                    }
                    //单位Id
                    long UnitId = Convert.ToInt64(item["UnitID_Id"]);
                    //库存单位
                    long StockUnitId = Convert.ToInt64(item["StockUnitID_Id"]);
                    //基本单位
                    long BaseUnitId = Convert.ToInt64(item["FBaseUnitID_Id"]);
                    //辅单位
                    long ExtAuxUnitId = Convert.ToInt64(item["ExtAuxUnitID_Id"]);

                    inventoryQuery.StockOrgId = Convert.ToInt64(((DynamicObject)extendedDataEntity["RequireOrgId"])["Id"]);
                    inventoryQuery.MaterialId = FMaterialId;
                    inventoryQuery.BaseUnitID = BaseUnitId;
                    inventoryQuery.StockUnitId = StockUnitId;
                    inventoryQuery.ProduceDate = Convert.ToDateTime("1900/01/01");
                    inventoryQuery.ExpiryDate = Convert.ToDateTime("1900/01/01");
                    commonService.GetInventoryData(Context, inventoryQuery);
                
                    // Three converters for the master material: stock unit and entry unit for
                    // minimum and safety stock, base unit and entry unit for on-hand and
                    // in-transit quantities, and entry unit to base unit for the final base
                    // quantity.
                    IxbeNo.Core.BD.UnitConvert unitConvert_StockUnit = UnitsApplyGoodsServiceHelper.getUnitConvert(Context, MasterID, StockUnitId, UnitId);
                    IxbeNo.Core.BD.UnitConvert unitConvert_BaseStockUnit = UnitsApplyGoodsServiceHelper.getUnitConvert(Context, MasterID, BaseUnitId, UnitId);
                    IxbeNo.Core.BD.UnitConvert unitConvert_UnitBase = UnitsApplyGoodsServiceHelper.getUnitConvert(Context, MasterID, UnitId, BaseUnitId);                 

                    #region 数量计算
                    //预估需求数量
                    decimal EstimateQty = Convert.ToDecimal(item["EstimateQty"]);

                    decimal InvStockQty = unitConvert_BaseStockUnit.ConvertQty(inventoryQuery.BaseQty, "");
                    // Minimum and safety stock come from the material's first stock row, so that
                    // row has to exist.
                    decimal FMinStockQty = unitConvert_StockUnit.ConvertQty(Convert.ToDecimal((((DynamicObjectCollection)materialObj["MaterialStock"])[0])["MinStock"]), "");

                    decimal InWayQty = 0;
                    // Materials with no in-transit entry count as 0.
                    if (lstinWayQty.Keys.Contains(FMaterialId))
                    {
                        InWayQty = unitConvert_BaseStockUnit.ConvertQty(lstinWayQty[FMaterialId], "");
                    }

                    decimal FSafeStockQty = unitConvert_StockUnit.ConvertQty(Convert.ToDecimal((((DynamicObjectCollection)materialObj["MaterialStock"])[0])["SafeStock"]), "");
                    // Each enabled parameter adjusts the estimate. With all four on, estimate 100,
                    // stock 30, minimum 10, in transit 20 and safety 5 give 100 - 30 + 10 - 20 + 5
                    // = 65.
                    decimal FNetDemandQty = EstimateQty;

                    //开启抬头参数【是否参与库存需求】
                    if (FIsInInvStock.EqualsIgnoreCase("true"))
                    {
                        FNetDemandQty -= InvStockQty;
                    }
                    //开启抬头参数【是否参与最低库存】
                    if (FIsInMinStock.EqualsIgnoreCase("true"))
                    {
                        FNetDemandQty += FMinStockQty;
                    }
                    //开启抬头参数【是否参加在途计算】
                    if (FIsInWayQty.EqualsIgnoreCase("true"))
                    {
                        FNetDemandQty -= InWayQty;
                    }
                    //开启抬头参数【是否加参加安全库存】
                    if (FIsInSafeStock.EqualsIgnoreCase("true"))
                    {
                        FNetDemandQty += FSafeStockQty;
                    }

                    //物料基础数据中的最小采购量
                    var lstfirst = lstIncrease.Where(p => Convert.ToInt64(CommonExpand.GetDynamicValue<long>(p, "fmaterialId", 0)) == FMaterialId).First();
                    decimal FMINPOQTY = CommonExpand.GetDynamicValue<decimal>(lstfirst, "FMINPOQTY", 0);
                    //增量计算 预估采购机会数 ，不足最小采购量，则补足，超出增量数取整倍数
                    decimal FINCREASEQTY = CommonExpand.GetDynamicValue<decimal>(lstfirst, "FINCREASEQTY", 0);
                    // The minimum order quantity and increment from the plan row go to
                    // SchemeServiceHelper, and its result replaces the net demand.
                    FNetDemandQty = SchemeServiceHelper.setToMinPoQTY(Context, FNetDemandQty, FMaterialId, FMINPOQTY, FINCREASEQTY);

                    //开启了取整参数
                    if (FIsPickUp.EqualsIgnoreCase("true"))
                    {
                        // The stored rounding type is parsed as an integer and cast to the
                        // platform's rounding enum. Rounding to 0 decimals gives a whole quantity.
                        Kingdee.BOS.Core.Enums.BOSEnums.Enu_RoundType roundType = (Kingdee.BOS.Core.Enums.BOSEnums.Enu_RoundType)Convert.ToInt32(FPickUpType);
                        FNetDemandQty = FieldFormatterUtil.MathRound(FNetDemandQty, roundType, 0);
                    }
                    //需求量小于0时 ，则补充需求为0
                    if (FNetDemandQty < 0)
                    {
                        FNetDemandQty = 0;
                        item["MRPCloseStatus"] = "B";
                    }
                    

                    // Net demand is written to both the net demand and need fields, next to the
                    // stock figures used to derive it, all in the entry's unit.
                    item["FNetDemandQty"] = FNetDemandQty;
                    item["NeedQty"] = FNetDemandQty;
                    item["FInvStockQty"] = InvStockQty;
                    item["FSafeStockQty"] = FSafeStockQty;
                    item["FMinStockQty"] = FMinStockQty;
                    item["InWayQty"] = InWayQty;
                    //NetDemandBaseQty
                    decimal NetDemandBaseQty = unitConvert_UnitBase.ConvertQty(FNetDemandQty, "");
                    item["NeedBaseQty"] = NetDemandBaseQty;
                    item["NetDemandBaseQty"] = NetDemandBaseQty;
                    // The auxiliary quantity is filled only when the entry has an auxiliary unit;
                    // otherwise the field keeps its converted value.
                    if (ExtAuxUnitId != 0 && !ObjectUtils.IsNullOrEmpty(ExtAuxUnitId))
                    {
                        IxbeNo.Core.BD.UnitConvert unitConvert_Unit_ExtAuxUnit = UnitsApplyGoodsServiceHelper.getUnitConvert(Context, Convert.ToInt64(materialObj["MSTERID"]), UnitId, ExtAuxUnitId);
                        item["FNetDemandExtAuxQty"] = unitConvert_Unit_ExtAuxUnit.ConvertQty(FNetDemandQty, "");
                    }
                    #endregion



                }
                #endregion
            }
        }

        /// <summary>
        /// Builds one IN list from numeric IDs, e.g. 5 and 7 give "in (5,7)", and returns each
        /// material's minimum order and increment quantities.
        /// </summary>
        private DynamicObjectCollection GetMaterialIncreaseQty(List<long> lstmaterialId)
        {
            string sqlText = string.Format("SELECT fmaterialId,FMINPOQTY,FINCREASEQTY FROM T_BD_MATERIALPLAN WHERE fmaterialId in ({0});", string.Join(",", lstmaterialId));
            return DBUtils.ExecuteDynamicObject(Context, sqlText);
        }
    }
}
