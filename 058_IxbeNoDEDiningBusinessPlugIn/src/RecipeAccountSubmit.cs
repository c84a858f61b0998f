/*
 * Checks, when a collection account is submitted, that its account identification and key work
 * against a remote bill-download service. OnPreparePropertys loads the fields that the validator
 * reads. OnAddValidators attaches RecipeAccountAbstractValidator to the header. For each saved
 * account, the validator asks a service-directory endpoint for the account's service URL and
 * writes any URL it gets into T_TALNOVEL_CollectionAccount. If no URL comes back, it falls back to
 * the URL stored earlier. It then calls validaterRecipe, which signs a one-page bill request with
 * the MD5 helper, and raises a warning when the URL is missing or the request fails.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [System.ComponentModel.Description("收款账户提交插件")]
    public class RecipeAccountSubmit : AbstractOperationServicePlugIn
    {
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {

            // AlwaysValidate is set and the validator is bound to the header entity, so it runs
            // once per bill, not per entry row.
            RecipeAccountAbstractValidator validator = new RecipeAccountAbstractValidator();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }
        /// <summary>
        /// 提交属性
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Without these keys, the validator's reads of AccountIdentification, AccountKey and
            // FSettleType would find nothing loaded for the operation.
            e.FieldKeys.Add("FAccountIdentification");
            e.FieldKeys.Add("FAccountKey");
            e.FieldKeys.Add("FSettleType");

        }
    }

    public class RecipeAccountAbstractValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity item in dataEntities)
            {
                // Skips new records (id null or "0") and accounts with no identification, so only
                // stored accounts are checked.
                if (item.DataEntity["id"] != null && item.DataEntity["id"].ToString() != "0" && item.DataEntity["AccountIdentification"] != null)
                {
					//获取账户标识、密钥、
                    string FAccountIdentification = item.DataEntity["AccountIdentification"].ToString();
                    string FAccountKey = item.DataEntity["AccountKey"].ToString();
                    int accountId = Convert.ToInt32(item.DataEntity["Id"]);
                    // The request type comes from the settlement type's name. A name containing 微信
                    // gives WeixinBill, one containing 支付宝 gives AliBill, and any other name
                    // leaves it empty. An empty type skips the signed check below, but the URL is
                    // still refreshed.
                    string settleName = ((DynamicObject)(item["FSettleType"]))["Name"].ToString();
                    var jsfslb = "";
                    if (settleName.Contains("微信"))
                    {
                        jsfslb = "WeixinBill";
                    }
                    else if (settleName.Contains("支付宝"))
                    {
                        jsfslb = "AliBill";
                    }
                    string FPayServiceOpenUrl = string.Empty;
                    try
                    {
                        // The timestamp is sent as nonce_str, and the account identification is
                        // sent as shopTag.
                        var uri = string.Format("http://service-directory.example/OpenApi/public/getServiceUrl.action?nonce_str={0}&shopTag={1}&serviceType=account", DateTime.Now.ToString("yyyyMMddHHmmss"), FAccountIdentification);
                        ApiPublicSerUrl apiPublicSerUrl = Kingdee.BOS.KDHttpUtility.Get.GetJson<ApiPublicSerUrl>(uri);
                        // Only code 1 yields a URL. Any other code, or an exception, is logged and
                        // leaves the URL empty, which triggers the database fallback below.
                        if (apiPublicSerUrl.code == 1)
                        {
                            FPayServiceOpenUrl = apiPublicSerUrl.serviceUrl;
                        }
                        else
                        {
                            Kingdee.BOS.Log.Logger.Error("访问O2O餐饮业务子系统服务域名接口", apiPublicSerUrl.message);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Kingdee.BOS.Log.Logger.Error("访问O2O餐饮业务子系统服务域名接口", ex.Message);
                    }
                    //根据提取的收款账户域名 保存到收款账户
                    if (!string.IsNullOrEmpty(FPayServiceOpenUrl))
                    {
                        // The URL goes in as a parameter, while the account id is formatted
                        // straight into the text. The stored value is what the fallback branch
                        // reads on later submits.
                        string sqlupdate = string.Format("UPDATE T_TALNOVEL_CollectionAccount SET FBILLSERVICEURL=@FUrl WHERE FID={0}", accountId);
                        DBUtils.Execute(base.Context, sqlupdate, new List<SqlParam> { new SqlParam("@FUrl", KDDbType.String, FPayServiceOpenUrl) });
                        // validaterRecipe returns true on failure, so true here adds the warning.
                        if (!string.IsNullOrEmpty(jsfslb) && validaterRecipe(jsfslb, FAccountIdentification, FAccountKey, FPayServiceOpenUrl))
                        {
                            ValidationErrorInfo errorInfo = SetErrorInfo(item, accountId);
                            validateContext.AddError(item.DataEntity, errorInfo);
                        }
                    }
                    else
                    {
                        // When the directory lookup failed, the URL saved on an earlier submit is
                        // used instead.
                        string sql = string.Format("SELECT FBILLSERVICEURL FROM T_TALNOVEL_CollectionAccount WHERE FID={0}", accountId);
                        DynamicObjectCollection dyobject = DBUtils.ExecuteDynamicObject(base.Context, sql);
                        // If the account row is not found, no warning is raised at all.
                        if (dyobject.Count() == 1)
                        {
                            FPayServiceOpenUrl = dyobject[0]["FBILLSERVICEURL"] == null ? string.Empty : dyobject[0]["FBILLSERVICEURL"].ToString();
                            // A stored URL that is null or empty also counts as a bad account.
                            if (string.IsNullOrEmpty(FPayServiceOpenUrl))
                            {
                                ValidationErrorInfo errorInfo = SetErrorInfo(item, accountId);
                                validateContext.AddError(item.DataEntity, errorInfo);
                            }
                            else if (!string.IsNullOrEmpty(jsfslb) && validaterRecipe(jsfslb, FAccountIdentification, FAccountKey, FPayServiceOpenUrl))
                            {
                                ValidationErrorInfo errorInfo = SetErrorInfo(item, accountId);
                                validateContext.AddError(item.DataEntity, errorInfo);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a SimpleWarning keyed by the bill number and account id, with a fixed message
        /// asking the user to check the identification and key.
        /// </summary>
        private static ValidationErrorInfo SetErrorInfo(ExtendedDataEntity obj, int aymentAccountId)
        {
            string message = string.Format("请确认收款账户的账户标识或账户密钥是否正确，或者联系实施人员进行处理");
            ValidationErrorInfo info = new ValidationErrorInfo(obj.BillNo.ToString(), aymentAccountId.ToString(), obj.DataEntityIndex, obj.RowIndex, aymentAccountId.ToString(), message, "数据合法性", ErrorLevel.SimpleWarning);
            return info;
        }
        /// <summary>
        /// 校验收款账户是否正确
        /// </summary>
        private bool validaterRecipe(string jsfslb, string jtzhbz, string jtzhmy, string fPayServiceOpenUrl)
        {
            // The result means "check failed": it becomes true when the service answers code
            // "9001" or when the call throws, and stays false otherwise.
            bool resukt = false;
            //结算方式类别 
            var reqType = jsfslb;
            //集团账户标志、 
            var deviceInfo = jtzhbz;
            //随机码、
            var nonce_str = Guid.NewGuid().ToString();
            //账单日期、 
            var billDate = TimeServiceHelper.GetUserDateTime(this.Context).ToShortDateString();
            //请求页码、 
            var pageNo = 1;
            //产品编码
            var productId = "2002";
            //集团账户秘钥、
            var shopTag = jtzhmy;
            //难点是MD5签名
            var MD5Code = this.MD5(string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}", jtzhbz, nonce_str, billDate, jtzhbz, nonce_str, pageNo, productId, reqType, shopTag));
            var uri = string.Empty;
            // Avoids a double slash when joining the base URL and the down/downBill.action path.
            if (fPayServiceOpenUrl.EndsWith("/"))
            {
                uri = string.Format("{7}down/downBill.action?reqType={0}&device_info={1}&nonce_str={2}&billDate={3}&pageno={4}&productid={5}&MD5Code={6}", reqType, deviceInfo, nonce_str, billDate, pageNo, productId, MD5Code, fPayServiceOpenUrl);
            }
            else
            {
                uri = string.Format("{7}/down/downBill.action?reqType={0}&device_info={1}&nonce_str={2}&billDate={3}&pageno={4}&productid={5}&MD5Code={6}", reqType, deviceInfo, nonce_str, billDate, pageNo, productId, MD5Code, fPayServiceOpenUrl);
            }
            try
            {
                // The request asks for page 1 of the user's current day's bill, with product id
                // 2002. The MD5Code is computed over the identification, nonce, date,
                // identification again, nonce again, page, product, request type and account key,
                // in that order.
                PayWaterEntity qrcodeInfo = Kingdee.BOS.KDHttpUtility.Get.GetJson<PayWaterEntity>(uri);
                if (qrcodeInfo.code == "9001")
                {
                    resukt = true;
                }
            }
            catch (Exception ex)
            {
                // A network or parse error counts as a failed check, so an unreachable service
                // also produces the warning.
                resukt = true;
                Kingdee.BOS.Log.Logger.Error("访问O2O餐饮业务子系统服务域名接口", ex.Message);
            }
            return resukt;
        }
        /// <summary>
        /// Hashes the ASCII bytes of the text and returns 32 uppercase hex characters. Characters
        /// outside ASCII are encoded by ASCII as '?' before hashing.
        /// </summary>
        private string MD5(string s)
        {
            char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

            System.Security.Cryptography.MD5 m = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] inputByteArray = System.Text.Encoding.ASCII.GetBytes(s);
            byte[] md = m.ComputeHash(inputByteArray);
            int j = md.Length;
            char[] str = new char[j * 2];
            int k = 0;

            for (int i = 0; i < j; i++)
            {
                byte b = md[i];
                // Each byte gives two characters, high nibble first; for example, byte 0x3C
                // becomes "3C".
                str[k++] = hexDigits[b >> 4 & 0xf];
                str[k++] = hexDigits[b & 0xf];
            }
            return new string(str);
        }
    }
}
