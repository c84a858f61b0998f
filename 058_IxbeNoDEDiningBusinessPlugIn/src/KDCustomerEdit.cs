/*
 * Checks the merchant code on the bill before saving. It compares the code with the one stored in
 * T_DE_KDCustomer and, when the code is new or changed, registers it with a remote service.
 * BeforeSave decides whether the remote call is needed, and RemoteValidate returns true to cancel
 * the save. The request carries the code and an HMAC-SHA1 signature built by SignatureEncrypt.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.QueryElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Newtonsoft.Json;
using IxbeNo.DE.Core.O2O;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("金蝶食神商户单据维护")]
    public class KDCustomerEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Used as the hashed message in SignatureEncrypt, with the customer code forming the key.
        /// </summary>
        const string SECRET = "<CLOUD_REG_SECRET>";

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            string sql = @"SELECT * FROM T_DE_KDCustomer";
            var kdCustomerList = DBUtils.ExecuteDynamicObject(Context, sql);
            string KDCustomerID = View.Model.GetValue("FKDCustomerID") == null ? "" : View.Model.GetValue("FKDCustomerID").ToString();
            // Only the first stored row is compared. With a stored code, an empty field is filled
            // from it without a remote call, a different code goes to RemoteValidate, and an equal
            // one saves as is. Without a stored code, a non-empty field goes to RemoteValidate and
            // an empty one saves as is.
            if (kdCustomerList != null && kdCustomerList.Count > 0)
            {
                if (String.IsNullOrEmpty(KDCustomerID))
                {
                    View.Model.SetValue("FKDCustomerID", kdCustomerList[0]["FKDCUSTOMERID"]);
                }
                else if (kdCustomerList[0]["FKDCUSTOMERID"].ToString() != View.Model.GetValue("FKDCustomerID").ToString())
                {
                    e.Cancel = RemoteValidate();
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(KDCustomerID))
                {
                    e.Cancel = RemoteValidate();
                }    
            }
        }

        /// <summary>
        /// Returns true to cancel the save. A response code other than 10200, an unreadable JSON
        /// reply or any other exception shows a message and blocks the save; only 10200 lets it go
        /// on.
        /// </summary>
        private bool RemoteValidate()
        {
            try
            {
                string requestUrl = "http://regservice.example/bossreport/User/ErpRegInfo/AddCloudRegFlag";
                String json = JsonConvert.SerializeObject(new
                {
                    customerCode = View.Model.GetValue("FKDCustomerID").ToString(),
                    signature = SignatureEncrypt(View.Model.GetValue("FKDCustomerID").ToString(), SECRET)
                });
                string result = HttpHelper.PostGetString(requestUrl, json);
                RemoteObject regInfo = JsonConvert.DeserializeObject<RemoteObject>(result);

                if (regInfo.Code != "10200")
                {
                    View.ShowWarnningMessage(regInfo.Msg);
                    return true;
                }

                return false;
            }
            catch (JsonReaderException)
            {
                View.ShowErrMessage("注册商户编码服务异常", "", MessageBoxType.Error);
                return true;
            }
            catch (Exception ex)
            {
                View.ShowErrMessage("请求服务异常：" + ex.Message);
                return true;
            }
        }

        private static string SignatureEncrypt(string value, string secret)
        {
            //set hmac key
            var hmac = new System.Security.Cryptography.HMACSHA1();
            // The key is the UTF-8 bytes of the code followed by "&" and the message is the
            // secret; the 20-byte SHA-1 MAC comes back as a 28-character Base64 string.
            hmac.Key = System.Text.Encoding.UTF8.GetBytes(value + "&");
            byte[] dataBuffer = System.Text.Encoding.UTF8.GetBytes(secret);
            byte[] hashBytes = hmac.ComputeHash(dataBuffer);
            return Convert.ToBase64String(hashBytes);
        }
    }
}
