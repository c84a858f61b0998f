/*
 * Computes a delivery fee for each organization and department in a request, using the delivery
 * calculation rules in effect today. ExecuteService deserializes DeliveryCalcRuleArg items and
 * wraps failures in a CommonError object response. GetDeliveryRuleCalc builds one SQL batch that
 * picks a calculation type and selects the rule detail rows, then pairs every row with every
 * matching request item. For each pair, the item's materials are converted into the rule's unit
 * through BaseFunc.UnitConvertQty and summed. The sum is priced with either a flat overflow fee or
 * a per-step add-on, and GetResponse shapes the result. DeliveryCalcRuleServiceForDev exposes the
 * same logic as a Web API service using the session context.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceFacade.KDServiceFx;
using Kingdee.BOS.Util;
using Kingdee.BOS.WebApi.ServicesStub;
using IxbeNo.DE.SCM.App.Core.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Web.Caching;

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 配送费计算规则
    /// </summary>
    public class DeliveryCalcRuleService
    {

        /// <summary>
        /// Any exception ends here, including a null FMaterial list or a zero continue count in the
        /// pricing loop. The response then carries null data instead of an array.
        /// </summary>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            JSONObject retVal = new JSONObject();
            try
            {
                List<DeliveryCalcRuleArg> lstArgs = KDObjectConverter.DeserializeObject<List<DeliveryCalcRuleArg>>(parameter);

                retVal = GetDeliveryRuleCalc(ctx, lstArgs);
            }
            catch (Exception ex)
            {
                retVal = BaseFunc.GetCommonObjResponse(ResponseCode.CommonError, null, ResponseMessage.CommonError, string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }
            return retVal;
        }
        /// <summary>
        /// 配送费计算规则获取
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="lst"></param>
        /// <returns></returns>
        private JSONObject GetDeliveryRuleCalc(Context ctx, List<DeliveryCalcRuleArg> lst)
        {
            // Today's date at midnight, turned into text by the current culture. It is compared as
            // a literal against the effective begin and end dates in the SQL, so only rules whose
            // range covers today count.
            string startDate = DateTime.Now.Date.ToString();//开始时间
            string strOrg = ServiceUtil.GetWhereValue(lst, "FOrgId");
            string strDelyOrg = string.Empty;
            // Department IDs are joined for every item, zeros included, so the FDEPT IN filter
            // applies whenever the list has items.
            string strDept = GetDeptWhereValue(lst);
            StringBuilder stbWhere = new StringBuilder();
            JSONObject retVal = new JSONObject();
            // A blank organization list returns InvalidParam with no data, before any SQL runs.
            if (strOrg.Trim() == "")
            {
                retVal = BaseFunc.GetCommonObjResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format("组织FOrgId不允许为空或者零", strOrg));
                return retVal;
            }
            if (strDept.Length > 0)
            {
                stbWhere.AppendLine(string.Format(" AND DCRR.FDEPT IN ({0}) ", strDept));
            }

            StringBuilder stbSql = new StringBuilder();

            // Picks the calculation type of the first rule in effect today; both branches below
            // apply the shop-level match per rule according to each rule's own type.
            stbSql.AppendLine(string.Format(
@"/*dialect*/DECLARE @TYPE int;
SELECT @TYPE = (SELECT TOP 1 FCALCTYPE FROM (SELECT DCR.FCALCTYPE
	,CASE WHEN DCRD.FBEGINDATED IS NULL THEN DCR.FBEGINDATE ELSE DCRD.FBEGINDATED END FBEGINDATE
	,CASE WHEN DCRD.FENDDATED IS NULL THEN DCR.FENDDATE ELSE DCRD.FENDDATED END FENDDATE
	FROM T_SCMS_DeliveryCalcRuleD DCRD
	LEFT JOIN T_SCMS_DELIVERYCALCRULE DCR on DCRD.FID =DCR.FID
	LEFT JOIN T_SCMS_DeliveryCalcRuleRge DCRR on DCRR.FID=DCR.FID
	WHERE DCRR.FORG IN ({1}) {2} AND DCR.FDOCUMENTSTATUS='C' AND DCR.FFORBIDSTATUS='A' 
    ) TMP WHERE FBEGINDATE<='{3}' AND FENDDATE>='{3}' )", strDelyOrg, strOrg, stbWhere.ToString(), startDate));

            // Detail begin and end dates override the header dates when they are set. Rows must
            // pass the document and forbid status filters. A type-1 rule row is kept only when the
            // organization has a sub-record with the row's shop level; other types need no such
            // match. Sorting by FID keeps the rows of one rule together.
            stbSql.AppendLine(string.Format(@"
IF(@TYPE=1)
BEGIN
    SELECT FID,FORG,FDEPT,FDELIVERYORG,FCALCTYPE,FSTANDARDNUM,FSTANDARDAMT,FCONTINUENUM,FADDCOST,FUNITID,FSHOPLEVEL,FOVERFEE,FBEGINDATE,FENDDATE FROM (
    SELECT DCR.FID,DCRR.FORG,DCRR.FDEPT,DCR.FDELIVERYORG,DCR.FCALCTYPE
    ,DCRD.FSTANDARDNUM,DCRD.FSTANDARDAMT,DCRD.FCONTINUENUM,DCRD.FADDCOST 
    ,DCRD.FUNITID 
    ,DOS.FSHOPLEVEL 
    ,DCRD.FOVERFEE 
    ,CASE WHEN DCRD.FBEGINDATED IS NULL THEN DCR.FBEGINDATE ELSE DCRD.FBEGINDATED END FBEGINDATE
    ,CASE WHEN DCRD.FENDDATED IS NULL THEN DCR.FENDDATE ELSE DCRD.FENDDATED END FENDDATE
    FROM T_SCMS_DeliveryCalcRuleD DCRD
    LEFT JOIN T_SCMS_DELIVERYCALCRULE DCR on DCRD.FID =DCR.FID
    LEFT JOIN T_SCMS_DeliveryCalcRuleRge DCRR on DCRR.FID=DCR.FID
    LEFT JOIN T_DEORG_Organizations_Sub DOS on DOS.FOrgID=DCRR.FORG and DOS.FSHOPLEVEL=DCRD.FSHOPLEVEL 
    WHERE DCRR.FORG IN ({1}) {2} AND DCR.FDOCUMENTSTATUS='C' AND DCR.FFORBIDSTATUS='A' AND (DCR.FCALCTYPE<>1 OR DOS.FOrgID IS NOT NULL) 
    ) TMP WHERE FBEGINDATE<='{3}' AND FENDDATE>='{3}'
    ORDER BY FID ASC
END
ELSE
BEGIN
    SELECT FID,FORG,FDEPT,FDELIVERYORG,FCALCTYPE,FSTANDARDNUM,FSTANDARDAMT,FCONTINUENUM,FADDCOST,FUNITID,FSHOPLEVEL,FOVERFEE,FBEGINDATE,FENDDATE FROM (
    SELECT DCR.FID,DCRR.FORG,DCRR.FDEPT,DCR.FDELIVERYORG,DCR.FCALCTYPE
    ,DCRD.FSTANDARDNUM,DCRD.FSTANDARDAMT,DCRD.FCONTINUENUM,DCRD.FADDCOST 
    ,DCRD.FUNITID 
    ,DOS.FSHOPLEVEL 
    ,DCRD.FOVERFEE 
    ,CASE WHEN DCRD.FBEGINDATED IS NULL THEN DCR.FBEGINDATE ELSE DCRD.FBEGINDATED END FBEGINDATE
    ,CASE WHEN DCRD.FENDDATED IS NULL THEN DCR.FENDDATE ELSE DCRD.FENDDATED END FENDDATE
    FROM T_SCMS_DeliveryCalcRuleD DCRD
    LEFT JOIN T_SCMS_DELIVERYCALCRULE DCR on DCRD.FID =DCR.FID
    LEFT JOIN T_SCMS_DeliveryCalcRuleRge DCRR on DCRR.FID=DCR.FID
    LEFT JOIN T_DEORG_Organizations_Sub DOS on DOS.FOrgID=DCRR.FORG and DOS.FSHOPLEVEL=DCRD.FSHOPLEVEL 
    WHERE DCRR.FORG IN ({1}) {2} AND DCR.FDOCUMENTSTATUS='C' AND DCR.FFORBIDSTATUS='A' AND (DCR.FCALCTYPE<>1 OR DOS.FOrgID IS NOT NULL) 
    ) TMP WHERE FBEGINDATE<='{3}' AND FENDDATE>='{3}'
    ORDER BY FID ASC
END
", strDelyOrg, strOrg, stbWhere.ToString(), startDate));


            // The batch runs the DECLARE, the type lookup and the chosen branch together. The
            // variable assignment returns no result set, so the rows read here are those of the
            // branch SELECT.
            DynamicObjectCollection dyn = DBUtils.ExecuteDynamicObject(ctx, stbSql.ToString());

            // No rule rows returns the Success code with null data and the DataNotFound message.
            if (dyn.Count == 0)//查询无数据
            {
                retVal = BaseFunc.GetCommonObjResponse(ResponseCode.Success, null, ResponseMessage.DataNotFound, "");
                return retVal;
            }

            JSONArray lstJSON = new JSONArray();
            // Rule rows form the outer loop and request items the inner one. Each row yields one
            // result per item with the same org and dept, so an item covered by several detail
            // rows appears several times. An item with no row is left out of the array.
            foreach (DynamicObject dr in dyn)
            {
                foreach(DeliveryCalcRuleArg calcRuleArg in lst)
                {
                    if(Convert.ToInt32(dr["FORG"]) == calcRuleArg.FOrgId 
                        && Convert.ToInt32(dr["FDEPT"]) == calcRuleArg.FDeptId
                        )
                    {
                        decimal deliveryAmt = 0;//配送费用
                        decimal skusum = 0;//SKU的数量
                        int iCalcType = Convert.ToInt32(dr["FCALCTYPE"]);
                        decimal decStandardNum = Convert.ToDecimal(dr["FSTANDARDNUM"]);
                        int iUnitId = Convert.ToInt32(dr["FUNITID"]);//单位
                        decimal decStandardAmt = Convert.ToDecimal(dr["FSTANDARDAMT"]);
                        
                        // Each material quantity is converted into the rule's unit and added up. A
                        // negative conversion result marks the whole order as unconvertible (-1)
                        // and stops the loop. An empty material list leaves skusum at 0, which is
                        // priced at the standard amount.
                        foreach (var material in calcRuleArg.FMaterial)//物料数量转换
                        {
                            int fMasterId = material.FMasterId;
                            int fUnitId = material.FUnitId;
                            decimal fCount = material.FCount;
                            decimal fCalCount = BaseFunc.UnitConvertQty(ctx, fMasterId, fUnitId, fCount, iUnitId);
                            if (fCalCount < 0)
                            {
                                skusum = -1;
                                break;
                            }
                            else
                            {
                                skusum += fCalCount;
                            }
                        }
                        // A -1 total becomes a -1 fee, which is returned without pricing.
                        if (skusum < 0)
                        {
                            deliveryAmt = -1;
                        }
                        else if (iCalcType == 1)//阶梯
                        {
                            // Tiered pricing (type 1): at or below the standard count the standard
                            // amount applies; above it, the flat overflow fee replaces it.
                            // Example: standard 10 units for 5 and an overflow fee of 8, so 12
                            // units cost 8.
                            int shoplevel = Convert.ToInt32(dr["FSHOPLEVEL"]);
                            decimal decOverFee = Convert.ToDecimal(dr["FOVERFEE"]);
                            if (skusum <= decStandardNum)//不大于基础标准数量
                            {
                                deliveryAmt = decStandardAmt;
                            }
                            else
                            {
                                deliveryAmt = decOverFee;
                            }
                        }
                        else
                        {
                            // Other types charge the standard amount plus a fee for each started
                            // step of FCONTINUENUM units past the standard count. A zero continue
                            // count throws on the division once the standard is exceeded.
                            decimal getContinueNum = Convert.ToDecimal(dr["FCONTINUENUM"]);//每类型续件数
                            decimal getAddCost = Convert.ToDecimal(dr["FADDCOST"]);//每类型数量的续件费
                            if (skusum <= decStandardNum)//不大于基础标准数量
                            {
                                deliveryAmt = decStandardAmt;
                            }
                            else
                            {
                                // Example: standard 10 units for 5, steps of 3 at 2 each, and 14.5
                                // units ordered. The excess 4.5 rounds up to 5, and 5/3 rounds up
                                // to 2 steps, so the fee is 5 + 2*2 = 9.
                                decimal decRemainNum = Math.Ceiling(skusum - decStandardNum);//该客户下单的SKU数量扣除起送数量（取整）
                                deliveryAmt = decStandardAmt + Math.Ceiling(decRemainNum / getContinueNum) * getAddCost;//配送费=基础金额+向上取整（剩余数量/每次续件数）*每次续件费
                            }
                        }
                        // FStandardUnitCount in each result is this converted total, or -1.
                        lstJSON.Add(GetResponse(calcRuleArg, iUnitId, skusum, deliveryAmt));
                    }
                }
            }
            // The success path uses the array builder, while the empty and error paths use the
            // object builder with null data.
            retVal = BaseFunc.GetCommonResponse(ResponseCode.Success, lstJSON, ResponseMessage.Success, "");

            return retVal;
        }

        /// <summary>
        /// The request IDs are echoed back; FDeliOrgId comes from the request item, not from the
        /// rule's FDELIVERYORG.
        /// </summary>
        private JSONObject GetResponse(DeliveryCalcRuleArg arg, int unitId, decimal diliStandNum, decimal deliveryAmt)
        {
            JSONObject para = new JSONObject();

            para.Add("FOrgId", arg.FOrgId);//组织
            para.Add("FDeliOrgId", arg.FDeliOrgId);//配送组织
            para.Add("FDeptId", arg.FDeptId);//客户
            para.Add("FStandardUnitId", unitId);//标准基础单位
            para.Add("FStandardUnitCount", diliStandNum);//标准基础数
            para.Add("FDeliveryAmt", deliveryAmt);//配送费用

            return para;
        }

        /// <summary>
        /// Returns a comma list of every item's FDeptId in request order. Duplicates are kept, and
        /// an empty list gives an empty string.
        /// </summary>
        private string GetDeptWhereValue(List<DeliveryCalcRuleArg> lst)
        {
            StringBuilder stbDept = new StringBuilder();
            foreach (var item in lst)
            {
                if (stbDept.Length > 0)
                {
                    stbDept.Append(",");
                }
                stbDept.Append(item.FDeptId);
            }
            return stbDept.ToString();
        }

        private JSONObject ConvertDynamicObject2Json(DynamicObject dynamicObject)
        {
            DynamicPropertyCollection dyn = dynamicObject.DynamicObjectType.Properties;

            JSONObject retVal = new JSONObject();
            foreach (DynamicProperty dPro in dyn)
                retVal.Put(dPro.Name, dynamicObject[dPro.Name]);
            return retVal;
        }
    }

    /// <summary>
    /// One fee request, matched to rule rows on FOrgId and FDeptId. FMaterial must be non-null for
    /// any matched item, since it is enumerated without a check.
    /// </summary>
    public class DeliveryCalcRuleArg
    {
        /// <summary>
        /// 组织
        /// </summary>
        public int FOrgId { get; set; }
        /// <summary>
        /// 配送组织
        /// </summary>
        public int FDeliOrgId { get; set; }
        /// <summary>
        /// 配送部门
        /// </summary>
        public int FDeptId { get; set; }
        /// <summary>
        /// 物料
        /// </summary>
        public List<MaterialDetail> FMaterial { get; set; }
    }

    public class MaterialDetail
    {
        /// <summary>
        /// Material key, passed with FUnitId and FCount to BaseFunc.UnitConvertQty. FCount is given
        /// in FUnitId units.
        /// </summary>
        public int FMasterId { get; set; }
        public int FUnitId { get; set; }
        public decimal FCount { get; set; }
    }
}

namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// Web API wrapper that takes its context from the current session and hands each call to a new
    /// DeliveryCalcRuleService.
    /// </summary>
    public class DeliveryCalcRuleServiceForDev : AbstractWebApiBusinessService
    {
        public DeliveryCalcRuleServiceForDev(KDServiceContext context) :
            base(context)
        {
        }

        public JSONObject ExecuteService(string parameter)
        {
            return new DeliveryCalcRuleService().ExecuteService(parameter, this.KDContext.Session.AppContext);
        }
    }

}
