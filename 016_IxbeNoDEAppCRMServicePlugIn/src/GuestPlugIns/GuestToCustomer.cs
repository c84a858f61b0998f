/*
 * Adjusts trading customers produced from restaurant customers. After links are created,
 * DEConvertServiceHelper sets currency and exchange type on the target heads, using the trading
 * and receiving currency fields and the use organisation. After conversion, each head's TEL is
 * decrypted when it holds an encrypted value.
 */
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.ServiceHelper;
using System.ComponentModel;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.GuestPlugIns
{
    /// <summary>
    /// 客户(餐饮)转交易客户单据转换插件
    /// </summary>
    [Description("客户(餐饮)转交易客户单据转换插件")]
    public class GuestToCustomer : AbstractConvertPlugIn
    {
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);

            var dataEntities = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(this.Context, dataEntities,
                e.TargetBusinessInfo, "FTRADINGCURRID", "RECEIVECURRID", "", "", "UseOrgId");
        }

        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            var dataEntities = e.Result.FindByEntityKey("FBillHead");
            foreach (var dataEntity in dataEntities)
            {
                SetMobile(dataEntity);
            }
        }

        /// <summary>
        /// 已加密的手机号解密后写回
        /// </summary>
        /// <param name="billHeadData"></param>
        private void SetMobile(ExtendedDataEntity billHeadData)
        {
            var mobile = billHeadData["TEL"] != null ? billHeadData["TEL"].ToString() : string.Empty;
            // Only a 20-character value is treated as encrypted; null, empty or other lengths are
            // kept as they are.
            if (!string.IsNullOrEmpty(mobile) && mobile.Length == 20)
            {
                billHeadData["TEL"] = CRMPhoneEncrypt.Decrypt(mobile);
            }
        }
    }
}
