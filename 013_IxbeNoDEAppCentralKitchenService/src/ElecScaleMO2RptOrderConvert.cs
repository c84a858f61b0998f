/*
 * After field mapping, rewrites production report entries generated from production orders using
 * electronic-scale data, but only when the FMORptAduitToInSpectAndPrdIn parameter is on. Each
 * generated FEntity row is matched to a scale row by comparing FSrcEntryID with MoEntryId. Matched
 * rows take the scale quantity and bill number, and unmatched rows are dropped from the bill. Any
 * error, including those raised here, is rethrown as a KDException carrying the original message.
 */
using System.ComponentModel;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using Kingdee.BOS;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;
using System;
using Kingdee.BOS.Core;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    /// <summary>
    /// 电子秤数据生产订单下推生产汇报单数量转换插件
    /// </summary>
	[Description("电子秤数据生产订单下推生产汇报单数量转换插件")]
    public class ElecScaleMO2RptOrderConvert : AbstractConvertPlugIn
    {
        public override void OnAfterFieldMapping(AfterFieldMappingEventArgs e)
        {
            base.OnAfterFieldMapping(e);

            try
            {
                 var yesorno = ElecScaleDataServiceHelper.GetElecScaleParameter(this.Context, "FMORptAduitToInSpectAndPrdIn");
                // With the parameter off, the mapped quantities are kept unchanged.
                if (yesorno == false)
                    return;
                var ELSCdata = ElecScaleDataServiceHelper.GetElecScaleDataDetail(this.Context, "PRD_MO", "PRD_MORPT");
                // With the parameter on, a push with no scale data for this path is refused
                // instead of falling back to the mapped quantities.
                if (ELSCdata == null || ELSCdata.Count == 0)
                {
                    throw new KDException("", "当前设置了【电子秤数据生成单据（加工订单下推加工汇报单）】参数，加工订单不能下推生成加工汇报单，请检查!");
                }
                var rrows = e.TargetExtendDataEntitySet.FindByEntityKey("FEntity");
                if (rrows == null || rrows.Length == 0)
                {
                    throw new KDException("", "未找到生成的汇报单据,不能生成汇报单!");
                }
                foreach (var entryRow in rrows)
                {
                    // If several scale rows share a source entry ID, only the first one is used.
                    var data2 = ELSCdata.Where(p => Convert.ToInt64(p["FSrcEntryID"]) == Convert.ToInt64(entryRow.DataEntity["MoEntryId"])).FirstOrDefault();
                    if (data2 != null)
                    {
                        // Finished and qualified base quantities both take the same scale base
                        // quantity.
                        entryRow.DataEntity["BaseFinishQty"] = Convert.ToDecimal(data2["FBaseQty"]);
                        entryRow.DataEntity["BaseQuaQty"] = Convert.ToDecimal(data2["FBaseQty"]);
                        entryRow.DataEntity["ReqBillNo"] = data2["FBillNo"].ToString();
                    }
                    else
                    {
                        //生产订单下推生产汇报单【子弹性域 FSubHeadEntity】单据转换规则,这里将FSubHeadEntity移动到FEntity中,需移除掉子弹性域数据
                        var parentObj = entryRow.DataEntity.Parent as DynamicObject;
                        // Unmatched rows are removed from both the PRD_MORPTENTRY data collection
                        // and the extended entity set, so neither view of the bill keeps them.
                        var objectCollection = parentObj["PRD_MORPTENTRY"] as DynamicObjectCollection;
                        objectCollection.Remove(entryRow.DataEntity);
                        e.TargetExtendDataEntitySet.RemoveExtendedDataEntity("FEntity", entryRow);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new KDException("", string.Format("电子秤数据生产订单下推生产汇报单单据转换报错，原因：{0}!", ex.Message));
            }
        }
    }
}
