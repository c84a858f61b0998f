/*
 * Form plugin for a shop maintenance bill. It relabels two credential fields according to the
 * FThirdMall value, and on the tbButtonShopCK toolbar button it checks each row of the
 * FEntityYZShopInfo entry against a remote token endpoint. CaptionChange runs after data binding
 * and again whenever FThirdMall changes, so the labels follow the current selection. The check
 * path goes BarItemClick, then CheckError, then shopCk once per complete row, and the per-row
 * messages are collected into one string; an empty string is treated as success.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("有赞商城维护表单插件")]
    public class POSYZShopEdit : Kingdee.BOS.Core.Bill.PlugIn.AbstractBillPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbButtonShopCK"://点击了店铺校验按钮
                    // A null mall value short-circuits before ToString, so an unset mall shows
                    // this error instead of throwing; only the exact value "YZ" passes.
                    if (this.View.Model.GetValue("FThirdMall") == null || this.View.Model.GetValue("FThirdMall").ToString() != "YZ")
                    {
                        this.View.ShowErrMessage("对应商城为空或者不是有赞，请核查！");
                        return;
                    }
                    // CheckError returns text only for failures, so an entry with no rows also
                    // comes back empty and shows the completion message.
                    var errMsg = CheckError();
                    if (!string.IsNullOrEmpty(errMsg))
                    {
                        this.View.ShowErrMessage(errMsg, "", MessageBoxType.Error);
                    }
                    else
                    {
                        this.View.ShowMessage("店铺信息核对完成");
                    }
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // AfterBindData covers a freshly loaded record, while DataChanged covers user edits;
            // both route to CaptionChange so the labels never lag the mall value.
            CaptionChange();
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The key is upper-cased before matching, so the comparison with FTHIRDMALL ignores
            // case.
            switch (e.Field.Key.ToUpper())
            {
                case "FTHIRDMALL"://所属商城
                    CaptionChange();
                    break;
            }
        }
        //字段标签改变
        private void CaptionChange()
        {
            // Convert.ToString turns a null value into an empty string, so an unset mall takes the
            // else branch and gets the default labels.
            var shop = Convert.ToString(this.View.Model.GetValue("FThirdMall"));
            if (shop == "SH")
            {
                this.View.GetControl("FShopAppID").Text = "商城apiKEY";
                this.View.GetControl("FAppKey").Text = "商城secret";
            }
            else
            {
                this.View.GetControl("FShopAppID").Text = "店铺应用ID";
                this.View.GetControl("FAppKey").Text = "应用密钥";
            }
        }
        //验证店匹配情况
        private string CheckError()
        {
            // Rows are numbered from 1 in entry order; for example, if row 2 lacks AuthAddress and
            // row 3's request is rejected, the result holds two lines, row 2 incomplete and row 3
            // not passing.
            StringBuilder sb = new StringBuilder();
            var entry = this.View.BusinessInfo.GetEntryEntity("FEntityYZShopInfo");
            if (entry != null)
            {
                var rs = this.View.Model.GetEntityDataObject(entry);
                var rowNo = 0;
                foreach (var row in rs)
                {
                    rowNo++;
                    var shopId = Convert.ToString(row["ShopId"]);
                    var appId = Convert.ToString(row["ShopAppID"]);
                    var appKey = Convert.ToString(row["AppKey"]);
                    var addr = Convert.ToString(row["AuthAddress"]);
                    // All four fields must be non-empty before any request is sent; a row missing
                    // one is reported as incomplete and never contacts the endpoint.
                    if (!string.IsNullOrEmpty(shopId) && !string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(appKey) && !string.IsNullOrEmpty(addr))
                    {
                        bool isok;
                        try
                        {
                            // Only WebException is caught, so HTTP error statuses and timeouts
                            // mark this row as failed and the loop moves on; other exceptions,
                            // such as an unparsable URL or reply, leave the button handler.
                            isok = shopCk(appId, appKey, shopId, addr);
                        }
                        catch (WebException)
                        {
                            isok = false;
                        }
                        if (!isok)
                        {
                            sb.AppendLine(string.Format("第{0}行数据验证不通过", rowNo));
                        }
                    }
                    else
                    {
                        sb.AppendLine(string.Format("第{0}行数据未填充完整", rowNo));
                    }
                }
            }
            else
            {
                // A missing entry definition yields a failure line rather than an empty string,
                // which the caller would read as success.
                sb.AppendLine("验证不通过！");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 有赞店铺校验
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="clientSecret"></param>
        /// <param name="grantId"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool shopCk(string clientId, string clientSecret, string grantId, string url)
        {
            // Returns true only when the JSON reply has Success true and a non-empty
            // Data.Access_token; the token itself is discarded, so the call serves purely as a
            // credential check.
            var httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            // Timeout is in milliseconds, so 600000 allows up to ten minutes per row, and rows are
            // checked one after another.
            httpWebRequest.Timeout = 600000;
            using (var requestStream = httpWebRequest.GetRequestStream())
            {
                // The body maps the row's ShopAppID to client_id, AppKey to client_secret and
                // ShopId to grant_id, with authorize_type fixed to "silent".
                var jo = new Newtonsoft.Json.Linq.JObject();
                jo.Add("client_id", clientId);
                jo.Add("client_secret", clientSecret);
                jo.Add("authorize_type", "silent");
                jo.Add("grant_id", grantId);

                var postData = jo.ToString();
                var byteData = UTF8Encoding.UTF8.GetBytes(postData);
                requestStream.Write(byteData, 0, byteData.Length);
                // Disposing the request stream at the end of this block completes the body before
                // GetResponse sends the request.
                requestStream.Flush();
            }

            // GetResponse throws WebException for non-success HTTP statuses, which CheckError
            // turns into a failed row.
            using (var responseStream = httpWebRequest.GetResponse().GetResponseStream())
            {
                using (var reader = new StreamReader(responseStream))
                {
                    var TempSourcedata = reader.ReadToEnd();
                    var AccessToken = Newtonsoft.Json.JsonConvert.DeserializeObject<YouZanTokenResponse>(TempSourcedata);
                    return AccessToken.Success && AccessToken.Data != null && !string.IsNullOrEmpty(AccessToken.Data.Access_token);
                }
            }
        }
        //有赞返回信息实体定义
        public class YouZanTokenResponse
        {
            /// <summary>
            /// 返回成功的结果：true
            /// </summary>
            public bool Success
            {
                get;
                set;
            }

            /// <summary>
            /// 请求异常状态码
            /// </summary>
            public int Code
            {
                get;
                set;
            }

            /// <summary>
            /// 返回信息
            /// </summary>
            public TokenInfo Data
            {
                // Data is checked for null in shopCk before its token is read.
                get;
                set;
            }

            /// <summary>
            /// 请求异常信息
            /// </summary>
            public string Message
            {
                get;
                set;
            }

            public class TokenInfo
            {
                /// <summary>
                /// Token 失效截止时间
                /// </summary>
                public Int64 Expires
                {
                    get;
                    set;
                }

                /// <summary>
                /// 授权范围
                /// </summary>
                public string Scope
                {
                    get;
                    set;
                }

                /// <summary>
                /// 授权 token
                /// </summary>
                public string Access_token
                {
                    get;
                    set;
                }

                /// <summary>
                /// 商家在有赞商城的唯一标识
                /// </summary>
                public string Authority_id
                {
                    get;
                    set;
                }
            }
        }
    }
}
