/*
 * After a document conversion, fills the currency, base currency and exchange-rate type on each
 * target bill head from the defaults of its application organisation, and sets the rate to 1.
 * AfterConvert walks the FBillHead entities. SetDefault does the lookup and writes both the ID
 * fields and the matching reference objects.
 */
using Kingdee.BOS;
using System;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.JSON;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Common;


namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
    /// <summary>
    /// 单据转换赋值币别、汇率
    /// </summary>
    [Description("单据转换赋值币别、汇率")]
    public class PPBOMToDE_ApplyGoodsSetCurrencyId : AbstractConvertPlugIn
    {
        /// <summary>
        /// 转换后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            var billHeadData = e.Result.FindByEntityKey("FBillHead");
            foreach (var billHead in billHeadData)
            {
                // The target business info is passed along because SetDefault needs it to load the
                // reference objects for each field.
                this.SetDefault(billHead, e.TargetBusinessInfo);
            }
        }

        /// <summary>
        /// 设置单据默认币别、汇率类型
        /// </summary>
        /// <param name="billHeadData"></param>
        private void SetDefault(ExtendedDataEntity billHeadData, BusinessInfo businessInfo)
        {
            // 从申请使用组织获取默认币别、汇率类型
            DynamicObject applyUseOrgInfo = (DynamicObject)billHeadData["ApplicationOrgId"];
            long applicationOrgId = CommonExpand.GetDynamicValue<long>(applyUseOrgInfo, "Id", 0);
            // The defaults are looked up by the application organisation's ID, so heads with
            // different organisations can get different currencies.
            JSONObject currAndExchInfo = DECommon.GetDefaultCurrencyAndExchangeTypeByOrgId(this.Context, applicationOrgId);
            long currencyId = 0;
            long exchangeTypeId = 0;
            // When no defaults come back, the head keeps whatever the conversion produced and
            // nothing is written.
            if (null != currAndExchInfo)
            {
                currencyId = Convert.ToInt64(currAndExchInfo["FCyForID"]);
                exchangeTypeId = Convert.ToInt64(currAndExchInfo["FRateType"]);
                // 获取各种动态对象
                DynamicObject currObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FCurrencyId", currencyId.ToString(), businessInfo);
                // Both currency fields get the same ID, for example 7 and 7, which matches the
                // exchange rate fixed at 1 below.
                DynamicObject currBaseObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FCurrencyIdBase", currencyId.ToString(), businessInfo);
                DynamicObject exchTypeObj = CommonServiceHelper.GetDynamicObjectValue(this.Context, "FExchangeTypeId", exchangeTypeId.ToString(), businessInfo);
                // Each field gets both its _Id key and its object key, so the stored ID and the
                // loaded reference agree.
                billHeadData["ExchangeTypeId_Id"] = exchangeTypeId;
                billHeadData["ExchangeTypeId"] = exchTypeObj;
                billHeadData["FCurrencyIdBase_Id"] = currencyId;
                billHeadData["FCurrencyIdBase"] = currBaseObj;
                billHeadData["CurrencyId_Id"] = currencyId;
                billHeadData["CurrencyId"] = currObj;
                billHeadData["FExchangeRate"] = 1;
            }
        }
    }
}
