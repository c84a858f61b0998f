/*
 * Checks, for a batch of sale requests, whether each requested quantity still fits within the
 * marketing scheme it names, and returns one allow-or-refuse result per request. ExecuteService
 * deserializes the JSON list and hands it to ValiMarketSaleQty. ValiMarketSaleQty first loads the
 * matching active scheme rows with GetBusiScheme. It then builds the order query in GetApplyGoods
 * from those rows, so the scheme query must run first. It also loads name tables used only in
 * refusal messages, evaluates every request against every scheme row and order row, and serializes
 * the results through GetResponseResult. No state is kept between calls: every call runs its
 * queries afresh, and the class shares only the table-name constants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Common.BusinessEntity.SCMS;
using IxbeNo.DE.SCM.App.Core.Common;


namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 营销政策可售数量控制
    /// </summary>
    public class MarketSaleQtyControlService
    {
        /// <summary>
        /// Table names spliced into the SQL below. Each scheme kind has a header table, a range
        /// table joined on FID that carries the applying org and dept, and an entry table that
        /// carries material, unit and quantities.
        /// </summary>
        private const string TABLE_BUYFEESCHEME = "T_SCMS_BuyFreeScheme";   //买赠方案
        private const string TABLE_BUYFEESCHEMERANGE = "T_SCMS_BuyFreeSchemeRange";
        private const string TABLE_BUYFEESCHEMEENTRY = "T_SCMS_BuyFreeSchemeEntry";
        private const string TABLE_SETMEALSCHEME = "T_SCMS_SetMealScheme";  //套餐方案
        private const string TABLE_SETMEALSCHEMERANGE = "T_SCMS_SetMealSchemeRange";
        private const string TABLE_SETMEALSCHEMEENTRY = "T_SCMS_SetMealSchemeEntry";
        private const string TABLE_SETMEALSCHEMEDETAIL = "T_SCMS_SetMealSchemeDetail";
        private const string TABLE_PURLIMITSCHEME = "T_SCMS_PurLimitSchem";               //限购方案
        private const string TABLE_PURLIMITSCHEMERANGE = "T_SCMS_PurLimitSchemRange";
        private const string TABLE_PURLIMITSCHEMEENTRY = "T_SCMS_PurLimitSchemEntry";
        private const string TABLE_PRESELLSCHEME = "T_SCMS_PreSellScheme";            //预售方案
        private const string TABLE_PRESELLSCHEMERANGE = "T_SCMS_PreSellSchemeRange";
        private const string TABLE_PRESELLSCHEMEENTRY = "T_SCMS_PreSellSchemeEntry";
        private const string TABLE_DISCOUNTSCHEME = "T_SCMS_DiscountScheme";          //折扣方案
        private const string TABLE_DISCOUNTSCHEMERANGE = "T_SCMS_DiscountSchemeRange";
        private const string TABLE_DISCOUNTSCHEMEENTRY = "T_SCMS_DiscountSchemeEntry";
        /// <summary>
        /// Header, line and scheme-link tables of the application orders, read only by
        /// GetApplyGoods to sum what has already been ordered under a scheme.
        /// </summary>
        private const string TABLE_APPLYGOOLS = "T_SCMS_ApplyGools";        //申请单
        private const string TABLE_APPLYGOOLSENTRY = "T_SCMS_ApplyGoolsEntry";
        private const string TABLE_APPLYGOOLSOPERENTRY = "T_SCMS_ApplyGoolsDiscEntry";
        /// <summary>
        /// 非典云执行逻辑
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            JSONObject responseResult = new JSONObject();

            try
            {
                // Any failure here or inside the validation, whether bad JSON or a database error,
                // falls through to the catch below, so callers always get a response object rather
                // than an exception.
                List<MarketSaleQtyControlArg> posSendArg = KDObjectConverter.DeserializeObject<List<MarketSaleQtyControlArg>>(parameter);
                responseResult = ValiMarketSaleQty(ctx, posSendArg);

            }
            catch (Exception ex)
            {
                // The error response carries an empty data array and the exception message and
                // stack trace joined by a comma.
                responseResult = BaseFunc.GetCommonResponse(ResponseCode.CommonError, new JSONArray(), ResponseMessage.CommonError, string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }
            return responseResult;
        }

        /// <summary>
        /// 校验数据主体
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstArg"></param>
        /// <returns></returns>
        private JSONObject ValiMarketSaleQty(Context ctx, List<MarketSaleQtyControlArg> lstArg)
        {
            // An empty or whitespace result from the org helper rejects the whole batch with
            // InvalidParam before any scheme query runs.
            string strWhere = BaseFunc.GetOrgWhereValue<MarketSaleQtyControlArg>(lstArg);
            JSONObject responseResult = new JSONObject();
            if (strWhere.Trim() == "")
            {
                responseResult = BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format("FOrgId不允许为空或者零"));
                return responseResult;
            }
            // One query returns scheme rows for all requests together. If none match, the whole
            // batch gets DataNotFound and no per-request results are produced.
            DynamicObjectCollection dycBusiScheme = GetBusiScheme(ctx, lstArg); //获取方案
            if (dycBusiScheme.Count <= 0)
            {
                responseResult = BaseFunc.GetCommonResponse(ResponseCode.DataNotFound, new JSONArray(), ResponseMessage.DataNotFound, string.Format("找不到对应的营销政策方案，请检查是否存在正确的营销政策方案！"));
                return responseResult;
            }
            // Built from the scheme rows just read. The order query is not narrowed by org or
            // dept, so orders from every store come back, and the split by store happens further
            // down.
            DynamicObjectCollection dycApplyGoods = GetApplyGoods(ctx, dycBusiScheme);  //查询申请单销售出库品数量，品数量作为是否已销售
            // The four tables below only supply display names for FForbidReason. A missing key
            // puts an empty string into the message instead of failing.
            Hashtable htBusiSchemeType = GetSchemeTypeCollection();
            Hashtable htMasterial = GetMasterCollection(ctx, lstArg);
            Hashtable htUnit = GetUnitCollection(ctx, lstArg);
            Hashtable htSetMealName = GetSetMealNameCollection(ctx, lstArg);
            List<MarketSaleQtyControlResult> lstResult = new List<MarketSaleQtyControlResult>();
            foreach (MarketSaleQtyControlArg pItem in lstArg)
            {
                // Every result starts as refused with zero quantities. Only the checks below can
                // set FIsAllow to true.
                MarketSaleQtyControlResult entity = new MarketSaleQtyControlResult();
                entity.FOrgId = pItem.FOrgId;
                entity.FDeptId = pItem.FDeptId;
                entity.FBusiSchemeId = pItem.FBusiSchemeId;
                entity.FBusiSchemeEntryId = pItem.FBusiSchemeEntryId;
                entity.FBusiSchemeTypeId = pItem.FBusiSchemeTypeId;
                entity.FMasterId = pItem.FMasterId;
                entity.FUnitId = pItem.FUnitId;
                entity.FQty = pItem.FQty;
                entity.FIsAllow = false;
                entity.FTotalQty = 0;
                entity.FStoreQty = 0;

                // These accumulators sum over every scheme row that matches this request, not just
                // the first one.
                decimal totalSaleRelQty = 0;    //销售的真实数量数量
                decimal totalSaleQty = 0;    //销售的数量
                decimal totalSetQty = 0;    //套餐的数量
                bool blAllowSubscibe = true;    //允许订购
                bool blBusiSchemeExist = false;    //用限购的判断是否存在门店的限购活动
                // Rows for all requests arrive in one set, so each request is compared with every
                // scheme row and must pick out its own.
                foreach (DynamicObject dyBusiScheme in dycBusiScheme)
                {
                    bool blIsSchemeMaterial = false;
                    // Set-meal rows (type 2) come back with 0 as FMASTERID, so they are matched on
                    // the scheme entry id. All other types are matched on the master id.
                    if (pItem.FBusiSchemeTypeId == 2)
                    {
                        if (pItem.FBusiSchemeTypeId == (int)dyBusiScheme["FBUSISCHEMETYPEID"] &&
                            pItem.FBusiSchemeId == (int)dyBusiScheme["FBUSISCHEMEID"] &&
                            pItem.FBusiSchemeEntryId == (int)dyBusiScheme["FENTRYID"])
                        {
                            blIsSchemeMaterial = true;
                        }
                    }
                    else
                    {
                        if (pItem.FBusiSchemeTypeId == (int)dyBusiScheme["FBUSISCHEMETYPEID"] &&
                            pItem.FBusiSchemeId == (int)dyBusiScheme["FBUSISCHEMEID"] &&
                            pItem.FMasterId == (int)dyBusiScheme["FMASTERID"])
                        {
                            blIsSchemeMaterial = true;
                        }
                    }

                    // Besides the scheme match, the row's range must name the same org and dept as
                    // the request.
                    if (blIsSchemeMaterial && pItem.FOrgId == (int)dyBusiScheme["FAPPLYORGID"] && pItem.FDeptId == (int)dyBusiScheme["FAPPLYDEPID"])
                    {
                        bool blIsSchemeDept = false; //申请单的申请部门是否为营销活动的指定部门
                        if (pItem.FOrgId == (int)dyBusiScheme["FAPPLYORGID"] && pItem.FDeptId == (int)dyBusiScheme["FAPPLYDEPID"])
                        {
                            blBusiSchemeExist = true;
                            blIsSchemeDept = true;
                        }
                        // FTOTALSALEQTY is in the scheme's own sale unit. FPURLIMITQTY is non-zero
                        // only on limit-scheme rows, because the other queries select 0 for it.
                        decimal totalQty = Convert.ToDecimal(dyBusiScheme["FTOTALSALEQTY"]);    //销售数量
                        decimal strictQty = Convert.ToDecimal(dyBusiScheme["FPURLIMITQTY"]);    //限购数量
                        int matrialId = Convert.ToInt32(dyBusiScheme["FMASTERID"]); //该产品的存货ID
                        int baseUnitId = Convert.ToInt32(dyBusiScheme["FUNITID"]);  //销售单位基础ID
                        int needUnitId = pItem.FUnitId; //所需的单位ID
                        // Set-meal totals are summed as stored. Other types are converted from the
                        // scheme unit to the requested unit; for example, 5 cases at 12 pieces per
                        // case become 60 when pieces are requested.
                        if (pItem.FBusiSchemeTypeId == 2)
                        {
                            totalSaleQty += totalQty;
                        }
                        else
                        {
                            totalSaleQty += BaseFunc.UnitConvertQty(ctx, matrialId, baseUnitId, totalQty, needUnitId);
                        }
                        //换算成所需单位的量
                        decimal totalstrictQty = BaseFunc.UnitConvertQty(ctx, matrialId, baseUnitId, strictQty, needUnitId);
                        #region 从申请单订购数量或者主材扣减数量（套餐方案的商品）

                        // Orders are paired with this scheme row on type, scheme id and entry id.
                        // The comparison uses text forms, so the values match even if the columns
                        // come back with different numeric types.
                        IEnumerable<DynamicObject> lstApply = dycApplyGoods.Where(s => s["FSCHEMETYPE"].ToString() == dyBusiScheme["FBUSISCHEMETYPEID"].ToString()
                                         && s["FSCHEMEID"].ToString() == dyBusiScheme["FBUSISCHEMEID"].ToString()
                                          && s["FSCHEMEENTRYID"].ToString() == dyBusiScheme["FENTRYID"].ToString());
                        decimal subscribedQty = 0;
                        foreach (DynamicObject dyGoods in lstApply)
                        {
                            int basicUnitId = Convert.ToInt32(dyGoods["FBASEUNITID"]);
                            decimal basicQty = Convert.ToDecimal(dyGoods["FBASEUNITQTY"]);
                            decimal setmenuReqQty = Convert.ToDecimal(dyGoods["FSETMENUREQQTY"]);
                            // The order quantity is held in the order's base unit. It is converted
                            // to the requested unit using the scheme row's master id, so it can be
                            // compared with the converted totals.
                            decimal convertSubscribedQty = BaseFunc.UnitConvertQty(ctx, matrialId, basicUnitId, basicQty, needUnitId);
                            // totalSaleRelQty and totalSetQty count orders from every org and
                            // dept. subscribedQty counts only orders placed by the scheme row's
                            // own org and dept.
                            totalSaleRelQty += convertSubscribedQty;
                            totalSetQty += setmenuReqQty;
                            if (blIsSchemeDept && (int)dyGoods["FAPPLICATIONORGID"] == (int)dyBusiScheme["FAPPLYORGID"] && (int)dyGoods["FAPPLICATIONDEPTID"] == (int)dyBusiScheme["FAPPLYDEPID"])
                            {
                                subscribedQty += convertSubscribedQty;
                            }
                        }

                        #endregion

                        #region 如果是限购活动，则判断是否可以订购,总可销售数=采购方案分录-本申请单数
                        // The per-store limit check applies only to limit schemes (type 3).
                        if (blIsSchemeDept && pItem.FBusiSchemeTypeId == 3)
                        {
                            // The remaining store allowance is the limit minus what this store has
                            // already ordered, floored at 0. For example, a limit of 10 with 7
                            // already ordered leaves 3, so a request for 5 is refused and
                            // FStoreQty reports 3.
                            decimal surplusSaleQty = totalstrictQty - subscribedQty;
                            if (surplusSaleQty < 0)
                            {
                                surplusSaleQty = 0;
                            }
                            entity.FStoreQty = surplusSaleQty;
                            // A limit of zero or less refuses any request, even one of quantity 0.
                            if (totalstrictQty <= 0 || surplusSaleQty.CompareTo(pItem.FQty) < 0)
                            {
                                // Clearing blAllowSubscibe makes the later activity-total check
                                // skip, so this limit message stays as the reason.
                                blAllowSubscibe = false;
                                entity.FIsAllow = false;
                                entity.FForbidReason = string.Format("{0}中，{1}数量{2}{3}大于该门店限购数量的剩余可售数量{4}{3}", htBusiSchemeType.ContainsKey(pItem.FBusiSchemeTypeId) ? htBusiSchemeType[pItem.FBusiSchemeTypeId].ToString() : "", htMasterial.ContainsKey(pItem.FMasterId) ? htMasterial[pItem.FMasterId].ToString() : "", pItem.FQty, htUnit.ContainsKey(pItem.FUnitId) ? htUnit[pItem.FUnitId].ToString() : "", Math.Round(surplusSaleQty, 2));
                            }
                            else
                            {
                                entity.FIsAllow = true;
                            }
                        }
                        #endregion
                    }
                } 
                // For a limit scheme, having no scheme row for the request's org and dept is a
                // refusal in its own right, with a message saying no single-store limit is set.
                if (pItem.FBusiSchemeTypeId == 3 && !blBusiSchemeExist)
                {
                    blAllowSubscibe = false;
                    entity.FIsAllow = false;
                    entity.FForbidReason = string.Format("{0}中，不存在{1}的单店限购数量，请检查设置", htBusiSchemeType.ContainsKey(pItem.FBusiSchemeTypeId) ? htBusiSchemeType[pItem.FBusiSchemeTypeId] : "", htMasterial.ContainsKey(pItem.FMasterId) ? htMasterial[pItem.FMasterId] : "");
                }

                #region 如果是套餐活动，则判断是否可以订购
                // Every scheme type also passes through this activity-wide remaining-quantity
                // check, unless a limit check above already refused.
                decimal totalSurplusQty = 0;    //套餐剩余可售数量
                string thisMaterialID = string.Empty;    //套餐剩余可售数量的商品ID
                string thisMaterialUnit = string.Empty;    //套餐剩余可售数量的商品单位
                if (pItem.FBusiSchemeTypeId == 2)
                {
                    // For a set meal, the remainder is the scheme's total sale quantity minus the
                    // set-menu quantities already ordered. For example, 50 minus 48 leaves 2.
                    totalSurplusQty = totalSaleQty - totalSetQty;
                    // Set-meal messages use the set-meal name and unit from the entry table in
                    // place of the material and unit names.
                    if (htSetMealName.ContainsKey(pItem.FBusiSchemeEntryId))
                    {
                        Tuple<string, string> tupMaterialInfo = (Tuple<string, string>)htSetMealName[pItem.FBusiSchemeEntryId];
                        thisMaterialID = tupMaterialInfo.Item1;
                        thisMaterialUnit = tupMaterialInfo.Item2;
                    }
                    else
                    {
                        thisMaterialID = "";
                        thisMaterialUnit = "";
                    }
                }
                else
                {
                    // For other types, the remainder is the converted scheme total minus the
                    // converted quantities ordered by all stores. For example, 100 minus 95 leaves
                    // 5, so a request for 10 is refused.
                    totalSurplusQty = totalSaleQty - totalSaleRelQty;
                    thisMaterialID = htMasterial.ContainsKey(pItem.FMasterId) ? htMasterial[pItem.FMasterId].ToString() : "";
                    thisMaterialUnit = htUnit.ContainsKey(pItem.FUnitId) ? htUnit[pItem.FUnitId].ToString() : "";
                }
                // The remainder is floored at 0, so over-ordered schemes report 0 remaining rather
                // than a negative number.
                if (totalSurplusQty < 0)
                {
                    totalSurplusQty = 0;
                }
                entity.FTotalQty = totalSurplusQty;
                if (blAllowSubscibe)
                {
                    // A scheme total of zero or less refuses the request. A limit scheme therefore
                    // also needs a positive FTOTALSALEQTY to pass.
                    if (totalSaleQty <= 0 || totalSurplusQty.CompareTo(pItem.FQty) < 0)
                    {
                        entity.FIsAllow = false;
                        entity.FForbidReason = string.Format("{0}中，{1}数量{2}{3}大于该活动的剩余可售数量{4}{5}", htBusiSchemeType.ContainsKey(pItem.FBusiSchemeTypeId) ? htBusiSchemeType[pItem.FBusiSchemeTypeId].ToString() : "", thisMaterialID, pItem.FQty, thisMaterialUnit, Math.Round(totalSurplusQty, 2), thisMaterialUnit);
                    }
                    else
                    {
                        entity.FIsAllow = true;
                    }
                }
                #endregion
                lstResult.Add(entity);
            }

            #region 结果组装并处理
            // Each request yields exactly one result, so the array has as many elements as the
            // input list.
            JSONArray lsArr = GetResponseResult(lstResult);
            // An empty result set is still reported with the Success code, paired with the
            // DataNotFound message.
            if (lsArr.Count <= 0)
            {
                responseResult = BaseFunc.GetCommonResponse(ResponseCode.Success, new JSONArray(), ResponseMessage.DataNotFound, "");
            }
            else
            {
                responseResult = BaseFunc.GetCommonResponse(ResponseCode.Success, lsArr, ResponseMessage.Success, "");
            }
            #endregion

            return responseResult;
        }
        /// <summary>
        /// 根据结果集，组装成Json结果返回Json数组
        /// </summary>
        /// <param name="lstResult">结果集</param>
        /// <returns></returns>
        private JSONArray GetResponseResult(List<MarketSaleQtyControlResult> lstResult)
        {
            // A null list yields an empty array.
            JSONArray lsArray = new JSONArray();
            if (lstResult != null)
            {
                foreach (MarketSaleQtyControlResult rItem in lstResult)
                {
                    JSONObject resultObj = new JSONObject();
                    // The JSON keys match the result's property names. FBusiSchemeEntryId is not
                    // written out.
                    resultObj.Add("FOrgId", rItem.FOrgId);   //申请组织ID
                    resultObj.Add("FDeptId", rItem.FDeptId);   //申请部门ID
                    resultObj.Add("FBusiSchemeId", rItem.FBusiSchemeId);  //营销政策方案ID
                    resultObj.Add("FBusiSchemeTypeId", rItem.FBusiSchemeTypeId);    //营销政策方案类型，1：买赠活动 2：套餐活动 3：限购活动 4：预售活动 5：折扣活动
                    resultObj.Add("FMaterialId", rItem.FMaterialId);  //物料ID
                    resultObj.Add("FMasterId", rItem.FMasterId);  //存货ID
                    resultObj.Add("FUnitId", rItem.FUnitId);  //单位ID
                    resultObj.Add("FQty", rItem.FQty);  //数量
                    resultObj.Add("FIsAllow", rItem.FIsAllow);  //是否允许销售 
                    resultObj.Add("FForbidReason", rItem.FForbidReason);    //不允许销售的原因
                    resultObj.Add("FTotalQty", rItem.FTotalQty);    //剩余可售数量
                    resultObj.Add("FStoreQty", rItem.FStoreQty);    //门店可售数量
                    lsArray.Add(resultObj);
                }
            }
            return lsArray;
        }
        /// <summary>
        /// 通过传进来的Arg，
        /// </summary>
        /// <param name="htMasterialID">key:tuple(orgID,masterID),value:materialID</param>
        /// <param name="lstArg">入参，</param>
        private void UpdateFMaterialIdArg(Hashtable htMasterialID, ref List<MarketSaleQtyControlArg> lstArg)
        {
            foreach (MarketSaleQtyControlArg pItem in lstArg)
            {
                if (pItem.FMaterialId == 0)
                {
                    //通过组织ID和存货ID获取产品ID
                    Tuple<int, int> orgMasterTuple = Tuple.Create<int, int>(pItem.FOrgId, pItem.FMasterId);
                    pItem.FMaterialId = htMasterialID.ContainsKey(orgMasterTuple) ? Convert.ToInt32(htMasterialID[orgMasterTuple]) : 0;
                }
            }
        }
        /// <summary>
        /// 获取与营销政策类型的Hash结果集
        /// </summary>
        /// <returns></returns>
        private Hashtable GetSchemeTypeCollection()
        {
            // A new table is built on every call. Its keys are boxed ints, so lookups with an int
            // scheme type find them.
            return new Hashtable(){
                {1,"买赠活动" },
                {2,"套餐活动" },
                {3,"限购活动" },
                {4,"预售活动" },
                {5,"折扣活动" }
            };
        }

        /// <summary>
        /// 根据产品ID，获取产品名称的hashTable集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstArg"></param>
        /// <returns>key:materialID,value:materialName</returns>
        private Hashtable GetMaterialCollection(Context ctx, List<MarketSaleQtyControlArg> lstArg)
        {
            Hashtable htResult = new Hashtable();
            List<int> lstMaterialId = new List<int>();
            foreach (MarketSaleQtyControlArg pItem in lstArg)
            {
                if (pItem.FMaterialId != 0 && !lstMaterialId.Contains(pItem.FMaterialId))
                {
                    lstMaterialId.Add(pItem.FMaterialId);
                }
            }
            //通过传进来的信息，查询出产品名称
            if (lstMaterialId.Count() > 0)
            {
                StringBuilder strWhere = new StringBuilder();
                int locale_id = ctx.UserLocale.LCID;
                strWhere.AppendFormat(@"/*dialect*/SELECT FMATERIALID,FNAME FROM T_BD_MATERIAL_L WITH (NOLOCK) WHERE FMATERIALID in ({0}) AND FLocaleID={1}"
                                                                            , string.Join(",", lstMaterialId), locale_id);
                DynamicObjectCollection dyCollection = DBUtils.ExecuteDynamicObject(ctx, strWhere.ToString());
                #region 将信息hash结果
                foreach (DynamicObject dItem in dyCollection)
                {
                    if (!htResult.ContainsKey((int)dItem["FMATERIALID"]))
                    {
                        htResult.Add((int)dItem["FMATERIALID"], (string)dItem["FNAME"]);
                    }
                }
                #endregion
            }
            return htResult;
        }

        /// <summary>
        /// 根据传进来的存货ID，返回存货名称集合
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstArg"></param>
        /// <returns>key:masterID,value:materialName</returns>
        private Hashtable GetMasterCollection(Context ctx, List<MarketSaleQtyControlArg> lstArg)
        {
            // Distinct non-zero master ids are collected, so a batch of only zero ids skips the
            // query and returns an empty table.
            Hashtable htResult = new Hashtable();
            List<int> lstMaterialId = new List<int>();
            foreach (MarketSaleQtyControlArg pItem in lstArg)
            {
                if (pItem.FMasterId != 0 && !lstMaterialId.Contains(pItem.FMasterId))
                {
                    lstMaterialId.Add(pItem.FMasterId);
                }
            }
            //通过传进来的信息，查询出存货名称
            if (lstMaterialId.Count() > 0)
            {
                StringBuilder strWhere = new StringBuilder();
                int locale_id = ctx.UserLocale.LCID;
                // Names come from the material name table in the user's locale (LCID), joined to
                // material rows by material id. One master id can join to several material rows.
                strWhere.AppendFormat(@"/*dialect*/SELECT M.FMATERIALID,M.FMASTERID,ML.FNAME 
                                        FROM T_BD_MATERIAL_L ML WITH (NOLOCK) 
                                        LEFT JOIN T_BD_MATERIAL M WITH (NOLOCK) ON ML.FMATERIALID=M.FMATERIALID  
                                        WHERE M.FMASTERID in ({0}) AND ML.FLocaleID={1}", string.Join(",", lstMaterialId), locale_id);
                DynamicObjectCollection dyCollection = DBUtils.ExecuteDynamicObject(ctx, strWhere.ToString());
                #region 将信息hash结果
                foreach (DynamicObject dItem in dyCollection)
                {
                    // Only the first row per master id is kept. The query has no ORDER BY, so
                    // which of several names wins is not fixed.
                    if (!htResult.ContainsKey((int)dItem["FMASTERID"]))
                    {
                        htResult.Add((int)dItem["FMASTERID"], (string)dItem["FNAME"]);
                    }
                }
                #endregion
            }
            return htResult;
        }
        /// <summary>
        /// 根据传进来的数据根据单位ID查询单位名称
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstArg"></param>
        /// <returns>key:unitID,value:unitName</returns>
        private Hashtable GetUnitCollection(Context ctx, List<MarketSaleQtyControlArg> lstArg)
        {
            Hashtable htResult = new Hashtable();
            List<int> lstUnit = new List<int>();
            foreach (MarketSaleQtyControlArg pItem in lstArg)
            {
                // Distinct non-zero unit ids are collected, so the query runs once for the whole
                // batch and is skipped if there are none.
                if (pItem.FUnitId != 0 && !lstUnit.Contains(pItem.FUnitId))
                {
                    lstUnit.Add(pItem.FUnitId);
                }
            }
            //通过传进来的信息，查询出单位名称
            if (lstUnit.Count() > 0)
            {
                StringBuilder strWhere = new StringBuilder();
                int locale_id = ctx.UserLocale.LCID;
                // WITH (NOLOCK) reads without taking shared locks, so names being changed
                // concurrently may be read uncommitted.
                strWhere.AppendFormat(@"/*dialect*/SELECT FUNITID,FNAME FROM T_BD_UNIT_L WITH (NOLOCK) WHERE FUNITID in ({0}) AND FLocaleID={1}"
                                                                            , string.Join(",", lstUnit), locale_id);
                DynamicObjectCollection dyCollection = DBUtils.ExecuteDynamicObject(ctx, strWhere.ToString());
                #region 将信息hash结果
                foreach (DynamicObject dItem in dyCollection)
                {
                    // Duplicate unit ids in the result keep the first name read.
                    if (!htResult.ContainsKey((int)dItem["FUNITID"]))
                    {
                        htResult.Add((int)dItem["FUNITID"], (string)dItem["FNAME"]);
                    }
                }
                #endregion
            }
            return htResult;
        }
        /// <summary>
        /// 根据已存货ID，组织ID查询产品ID
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstArg"></param>
        /// <returns>key:Tuple(orgID,masterID),value:materilaID</returns>
        private Hashtable GetMaterialIDCollection(Context ctx, List<MarketSaleQtyControlArg> lstArg)
        {
            Hashtable htResult = new Hashtable();
            StringBuilder strWhere = new StringBuilder();
            foreach (MarketSaleQtyControlArg pItem in lstArg)
            {
                if (strWhere.Length > 0)
                {
                    strWhere.AppendLine(" UNION ALL ");
                }
                strWhere.AppendFormat("SELECT FUSEORGID,FMASTERID,FMATERIALID FROM T_BD_MATERIAL WITH (NOLOCK) WHERE FMASTERID = {0} AND FUSEORGID={1}", pItem.FMasterId, pItem.FOrgId);
            }
            if (strWhere.Length > 0)
            {
                DynamicObjectCollection dyColMaterial = DBUtils.ExecuteDynamicObject(ctx, strWhere.ToString());
                foreach (DynamicObject dyMaterial in dyColMaterial)
                {

                    Tuple<int, int> tupOrgMasterID = Tuple.Create<int, int>((int)dyMaterial["FUSEORGID"], (int)dyMaterial["FMASTERID"]);
                    if (!htResult.ContainsKey(tupOrgMasterID))
                    {
                        htResult.Add(tupOrgMasterID, (int)dyMaterial["FMATERIALID"]);
                    }
                }
            }
            return htResult;
        }

        /// <summary>
        /// entryID下的套餐名称及单位名称
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstArg"></param>
        /// <returns>key:entryID,value:Tuple(套餐名,单位名)</returns>
        private Hashtable GetSetMealNameCollection(Context ctx, List<MarketSaleQtyControlArg> lstArg)
        {
            Hashtable htResult = new Hashtable();
            List<int> lstEntryId = new List<int>();
            foreach (MarketSaleQtyControlArg pItem in lstArg)
            {
                // Keys are the requests' scheme entry ids, whatever the scheme type. Only set-meal
                // requests read this table.
                if (pItem.FBusiSchemeEntryId != 0 && !lstEntryId.Contains(pItem.FBusiSchemeEntryId))
                {
                    lstEntryId.Add(pItem.FBusiSchemeEntryId);
                }
            }
            if (lstEntryId.Count() > 0)
            {
                StringBuilder strWhere = new StringBuilder();
                int locale_id = ctx.UserLocale.LCID;
                //dialect数据库方言
                strWhere.AppendFormat(@"/*dialect*/SELECT TE.FENTRYID,TE.FSETMEALNAME,UN.FNAME AS FUNITNAME FROM {0} TE WITH (NOLOCK) LEFT JOIN T_BD_UNIT_L UN ON UN.FUNITID=TE.FUNITID AND UN.FLocaleID={1} WHERE TE.FENTRYID in ({2}) ", TABLE_SETMEALSCHEMEENTRY, locale_id, string.Join(",", lstEntryId));
                DynamicObjectCollection dyColSETMEALNAME = DBUtils.ExecuteDynamicObject(ctx, strWhere.ToString());
                foreach (DynamicObject dyUnitMaster in dyColSETMEALNAME)
                {

                    // The value is a Tuple of set-meal name and unit name. ValiMarketSaleQty reads
                    // Item1 as the name and Item2 as the unit.
                    if (!htResult.ContainsKey((int)dyUnitMaster["FENTRYID"]))
                    {
                        htResult.Add((int)dyUnitMaster["FENTRYID"], Tuple.Create<string, string>((string)dyUnitMaster["FSETMEALNAME"], (string)dyUnitMaster["FUNITNAME"]));
                    }
                }
            }
            return htResult;
        }
        /// <summary>
        /// 查询营销政策的方案
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lstArg"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetBusiScheme(Context ctx, List<MarketSaleQtyControlArg> lstArg)
        {
            // Today's date with the time removed is taken once and used for every request. It must
            // fall within each scheme's effective and expiration dates, both ends inclusive.
            DateTime dtToday = DateTime.Now.Date;
            StringBuilder strWhereBuy = new StringBuilder();
            foreach (MarketSaleQtyControlArg pItem in lstArg)
            {
                // A separator is added only when text already exists and this request has a
                // non-zero type. That way, leading type 0 requests add neither a separator nor a
                // query.
                if (strWhereBuy.Length > 0 && pItem.FBusiSchemeTypeId != 0)
                {
                    strWhereBuy.AppendLine(" UNION ALL ");
                }
                #region 生成墙倒数据集合
                // Every branch selects the same nine columns in the same order, so the UNION ALL
                // lines up. The literal type number tags each row with its scheme kind.
                if (pItem.FBusiSchemeTypeId == 1)
                {
                    // The TE subquery first keeps only entries whose material belongs to the
                    // requested master, then joins to the header. The WHERE clause requires the
                    // requested scheme id, the date window, the requested org and dept in the
                    // range table, and fixed document and forbid status values.
                    strWhereBuy.AppendLine(string.Format(@"SELECT T.FID AS FBUSISCHEMEID,1 AS FBUSISCHEMETYPEID,TR.FAPPLYORGID,TR.FAPPLYDEPID,TE.FENTRYID,TE.FMASTERID,TE.FSALUNITID AS FUNITID,TE.FTOTALSALEQTY,0 AS FPURLIMITQTY 
                                                        FROM {0} T 
                                                        LEFT JOIN {1} TR ON TR.FID=T.FID 
                                                        LEFT JOIN (SELECT A.FID,A.FENTRYID,B.FMASTERID,A.FSALUNITID,A.FTOTALSALEQTY FROM {2} A LEFT JOIN T_BD_MATERIAL B ON B.FMATERIALID=A.FMATERIALID WHERE B.FMASTERID={4}) TE ON TE.FID=T.FID
                                                        WHERE T.FID={3} AND T.FEFFECTIVEDATE<='{5}' AND T.FEXPIRATIONDATE>='{5}' AND TR.FAPPLYORGID={6} AND TR.FAPPLYDEPID={7} 
                                                            AND T.FDOCUMENTSTATUS='C' AND T.FFORBIDSTATUS='A' ", TABLE_BUYFEESCHEME, TABLE_BUYFEESCHEMERANGE, TABLE_BUYFEESCHEMEENTRY, pItem.FBusiSchemeId, pItem.FMasterId, dtToday, pItem.FOrgId, pItem.FDeptId));
                }
                else if (pItem.FBusiSchemeTypeId == 2)
                {
                    // Set-meal rows return every entry of the scheme with 0 as FMASTERID and the
                    // entry's own unit. Matching to a request therefore relies on FENTRYID.
                    strWhereBuy.AppendLine(string.Format(@"SELECT T.FID AS FBUSISCHEMEID,2 AS FBUSISCHEMETYPEID,TR.FAPPLYORGID,TR.FAPPLYDEPID,TE.FENTRYID,0 FMASTERID,TE.FUNITID,TE.FTOTALSALEQTY,0 AS FPURLIMITQTY 
                                                        FROM {0} T 
                                                        LEFT JOIN {1} TR ON TR.FID=T.FID 
                                                        LEFT JOIN {2} TE ON TE.FID=T.FID 
                                                        --LEFT JOIN (SELECT FENTRYID,FSALUNITID FROM {3}) TD ON TD.FENTRYID=TE.FENTRYID 
                                                        WHERE T.FID={4} AND T.FEFFECTIVEDATE<='{6}' AND T.FEXPIRATIONDATE>='{6}' AND TR.FAPPLYORGID={7} AND TR.FAPPLYDEPID={8}
                                                            AND T.FDOCUMENTSTATUS='C' AND T.FFORBIDSTATUS='A' ", TABLE_SETMEALSCHEME, TABLE_SETMEALSCHEMERANGE, TABLE_SETMEALSCHEMEENTRY, TABLE_SETMEALSCHEMEDETAIL, pItem.FBusiSchemeId, pItem.FMasterId, dtToday, pItem.FOrgId, pItem.FDeptId));
                }
                else if (pItem.FBusiSchemeTypeId == 3)
                {
                    // Only the limit branch selects the entry's real FPURLIMITQTY. The other
                    // branches select 0 in its place.
                    strWhereBuy.AppendLine(string.Format(@"SELECT T.FID AS FBUSISCHEMEID,3 AS FBUSISCHEMETYPEID,TR.FAPPLYORGID,TR.FAPPLYDEPID,TE.FENTRYID,TE.FMASTERID,TE.FSALUNITID AS FUNITID,TE.FTOTALSALEQTY,TE.FPURLIMITQTY 
                                                        FROM {0} T 
                                                        LEFT JOIN {1} TR ON TR.FID=T.FID 
                                                        LEFT JOIN (SELECT A.FID,A.FENTRYID,B.FMASTERID,A.FSALUNITID,A.FTOTALSALEQTY,FPURLIMITQTY FROM {2} A LEFT JOIN T_BD_MATERIAL B ON B.FMATERIALID=A.FMATERIALID WHERE B.FMASTERID={4}) TE ON TE.FID=T.FID
                                                        WHERE T.FID={3} AND T.FEFFECTIVEDATE<='{5}' AND T.FEXPIRATIONDATE>='{5}' AND TR.FAPPLYORGID={6} AND TR.FAPPLYDEPID={7}
                                                            AND T.FDOCUMENTSTATUS='C' AND T.FFORBIDSTATUS='A' ", TABLE_PURLIMITSCHEME, TABLE_PURLIMITSCHEMERANGE, TABLE_PURLIMITSCHEMEENTRY, pItem.FBusiSchemeId, pItem.FMasterId, dtToday, pItem.FOrgId, pItem.FDeptId));
                }
                else if (pItem.FBusiSchemeTypeId == 4)
                {
                    // The presale branch has the same shape as the buy-free branch and differs
                    // only in its tables and type number.
                    strWhereBuy.AppendLine(string.Format(@"SELECT T.FID AS FBUSISCHEMEID,4 AS FBUSISCHEMETYPEID,TR.FAPPLYORGID,TR.FAPPLYDEPID,TE.FENTRYID,TE.FMASTERID,TE.FSALUNITID AS FUNITID,TE.FTOTALSALEQTY,0 AS FPURLIMITQTY 
                                                        FROM {0} T 
                                                        LEFT JOIN {1} TR ON TR.FID=T.FID 
                                                        LEFT JOIN (SELECT A.FID,A.FENTRYID,B.FMASTERID,A.FSALUNITID,A.FTOTALSALEQTY FROM {2} A LEFT JOIN T_BD_MATERIAL B ON B.FMATERIALID=A.FMATERIALID WHERE B.FMASTERID={4}) TE ON TE.FID=T.FID
                                                        WHERE T.FID={3} AND T.FEFFECTIVEDATE<='{5}' AND T.FEXPIRATIONDATE>='{5}' AND TR.FAPPLYORGID={6} AND TR.FAPPLYDEPID={7}
                                                            AND T.FDOCUMENTSTATUS='C' AND T.FFORBIDSTATUS='A' ", TABLE_PRESELLSCHEME, TABLE_PRESELLSCHEMERANGE, TABLE_PRESELLSCHEMEENTRY, pItem.FBusiSchemeId, pItem.FMasterId, dtToday, pItem.FOrgId, pItem.FDeptId));
                }
                else if (pItem.FBusiSchemeTypeId == 5)
                {
                    // The discount branch has the same shape, reading FMASTERID, FSALUNITID and
                    // FTOTALSALEQTY unqualified from the subquery.
                    strWhereBuy.AppendLine(string.Format(@"SELECT T.FID AS FBUSISCHEMEID,5 AS FBUSISCHEMETYPEID,TR.FAPPLYORGID,TR.FAPPLYDEPID,TE.FENTRYID,TE.FMASTERID,TE.FSALUNITID AS FUNITID,TE.FTOTALSALEQTY,0 AS FPURLIMITQTY 
                                                        FROM {0} T 
                                                        LEFT JOIN {1} TR ON TR.FID=T.FID 
                                                        LEFT JOIN (SELECT A.FID,A.FENTRYID,FMASTERID,FSALUNITID,FTOTALSALEQTY FROM {2} A LEFT JOIN T_BD_MATERIAL B ON B.FMATERIALID=A.FMATERIALID WHERE B.FMASTERID={4}) TE ON TE.FID=T.FID
                                                        WHERE T.FID={3} AND T.FEFFECTIVEDATE<='{5}' AND T.FEXPIRATIONDATE>='{5}' AND TR.FAPPLYORGID={6} AND TR.FAPPLYDEPID={7}
                                                            AND T.FDOCUMENTSTATUS='C' AND T.FFORBIDSTATUS='A' ", TABLE_DISCOUNTSCHEME, TABLE_DISCOUNTSCHEMERANGE, TABLE_DISCOUNTSCHEMEENTRY, pItem.FBusiSchemeId, pItem.FMasterId, dtToday, pItem.FOrgId, pItem.FDeptId));
                }
                #endregion
            }
            // All requests are answered by this single database round trip.
            DynamicObjectCollection dycBusiScheme = DBUtils.ExecuteDynamicObject(ctx, strWhereBuy.ToString());
            return dycBusiScheme;
        }

        /// <summary>
        /// 查询申请单（有效状态的）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dycBusiScheme"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetApplyGoods(Context ctx, DynamicObjectCollection dycBusiScheme)
        {
            // One SELECT is built for each scheme row, so the caller's earlier empty-set return
            // guarantees this text is never empty.
            StringBuilder strOrgWhere = new StringBuilder();
            foreach (DynamicObject dyBusiScheme in dycBusiScheme)
            {
                if (strOrgWhere.Length > 0)
                {
                    // UNION removes identical rows across the per-scheme queries, so an order
                    // line returned by several of them counts once.
                    strOrgWhere.AppendLine(" UNION ");
                }
                // Set-meal rows are counted by set-menu quantity on the order's scheme link, not
                // by order-line quantities.
                if ((int)dyBusiScheme["FBUSISCHEMETYPEID"] == 2)
                {
                    // Entry id, base unit and base quantity are fixed at 0, and DISTINCT then
                    // collapses the lines of one order that share identical scheme-link values
                    // into a single row. The filter uses scheme id, type and entry id plus fixed
                    // status values, but not the scheme's org or dept.
                    strOrgWhere.AppendLine(string.Format(@"SELECT distinct T.FID,0 FENTRYID,T.FAPPLICATIONORGID,T.FAPPLICATIONDEPTID,0 FBASEUNITID,0 FBASEUNITQTY,TDE.FSCHEMEID,TDE.FSCHEMETYPE,TDE.FSCHEMEENTRYID,TDE.FSETMENUUNITID,TDE.FSETMENUREQQTY  
                                                    FROM {0} T 
                                                    LEFT JOIN {1} TE ON TE.FID=T.FID 
                                                    LEFT JOIN {2} TDE ON TDE.FENTRYID=TE.FENTRYID
                                                    WHERE TDE.FSCHEMEID={3} AND TDE.FSCHEMETYPE={4} AND TDE.FSCHEMEENTRYID={8}
                                                        AND T.FDOCUMENTSTATUS='C' AND T.FCANCELSTATUS='A' AND T.FPAYSTATE!='2' ", TABLE_APPLYGOOLS, TABLE_APPLYGOOLSENTRY, TABLE_APPLYGOOLSOPERENTRY, dyBusiScheme["FBUSISCHEMEID"], dyBusiScheme["FBUSISCHEMETYPEID"], dyBusiScheme["FAPPLYORGID"], dyBusiScheme["FAPPLYDEPID"], dyBusiScheme["FMASTERID"], dyBusiScheme["FENTRYID"]));
                }
                else
                {
                    // Other types return one row per order line whose material belongs to the
                    // scheme row's master, with the line's base unit and base quantity. Lines with
                    // a non-matching FISPRESENT value are excluded.
                    strOrgWhere.AppendLine(string.Format(@"SELECT T.FID,TE.FENTRYID,T.FAPPLICATIONORGID,T.FAPPLICATIONDEPTID,TE.FBASEUNITID,TE.FBASEUNITQTY,TDE.FSCHEMEID,TDE.FSCHEMETYPE,TDE.FSCHEMEENTRYID,TDE.FSETMENUUNITID,TDE.FSETMENUREQQTY  
                                                    FROM {0} T 
                                                    LEFT JOIN {1} TE ON TE.FID=T.FID 
                                                    LEFT JOIN {2} TDE ON TDE.FENTRYID=TE.FENTRYID
                                                    LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=TE.FMATERIALID 
                                                    WHERE M.FMASTERID={7} AND TDE.FSCHEMEID={3} AND TDE.FSCHEMETYPE={4} AND TDE.FSCHEMEENTRYID={8}
                                                        AND T.FDOCUMENTSTATUS='C' AND T.FCANCELSTATUS='A' AND T.FPAYSTATE!='2' AND TE.FISPRESENT='0' ", TABLE_APPLYGOOLS, TABLE_APPLYGOOLSENTRY, TABLE_APPLYGOOLSOPERENTRY, dyBusiScheme["FBUSISCHEMEID"], dyBusiScheme["FBUSISCHEMETYPEID"], dyBusiScheme["FAPPLYORGID"], dyBusiScheme["FAPPLYDEPID"], dyBusiScheme["FMASTERID"], dyBusiScheme["FENTRYID"]));
                }
            }
            // The returned rows are filtered again per scheme row in ValiMarketSaleQty, because
            // this combined set mixes orders of all schemes.
            DynamicObjectCollection dyGoodsApply = DBUtils.ExecuteDynamicObject(ctx, strOrgWhere.ToString());
            return dyGoodsApply;
        }
    }
}
