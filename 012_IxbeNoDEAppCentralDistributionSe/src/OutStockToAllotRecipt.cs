/*
 * After a conversion, sets the supplier on each target bill header. The supplier is the one
 * maintained for the stock organization under the delivery organization, found through
 * DEConvertServiceHelper.GetSupplierByOrgId. Both the id property and the loaded supplier object
 * are written.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    [Description("配送出库单下推门店收货单单据转化插件")]
    public class OutStockToAllotRecipt : AbstractConvertPlugIn
    {
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            // Header rows of the converted result; each one gets its own supplier lookup.
            ExtendedDataEntity[] headData = e.Result.FindByEntityKey("FBillHead");
            foreach (ExtendedDataEntity head in headData)
            {
                InitSetSuplier(head, e.TargetBusinessInfo, e.Context);
            }

        }
        /// <summary>
        /// 通过组织默认供应商、设置供应商信息
        /// </summary>
        /// <param name="billHeadData"></param>
        /// <param name="businessInfo"></param>
        /// <param name="cxt"></param>
        public void InitSetSuplier(ExtendedDataEntity billHeadData, BusinessInfo businessInfo, Context cxt)
        {
            DynamicObject deptOrg = billHeadData["StockOrgId"] as DynamicObject;
            DynamicObject sourceOrgId = billHeadData["DeliveryOrgId"] as DynamicObject;
            // The supplier is set only when both the stock org and the delivery org are present;
            // otherwise the header keeps its mapped value.
            if (deptOrg != null)
            {
                long deptId = Convert.ToInt32(deptOrg["id"]);
                if (sourceOrgId != null)
                {
                    long sourceId = Convert.ToInt32(sourceOrgId["id"]);
                    //通过审核组织查询发货方是否维护组织委托供应商关系  返回供应商内码
                    long orgSuppler = DEConvertServiceHelper.GetSupplierByOrgId(base.Context, sourceId, deptId);
                    //供应商对象
                    DynamicObject currValue = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FApplierID", orgSuppler.ToString(), businessInfo);
                    // The id and the supplier object are written together so the reference and its
                    // id stay consistent.
                    billHeadData["FApplierID_id"] = orgSuppler;
                    billHeadData["FApplierID"] = currValue;
                }
            }
        }
    }
}
