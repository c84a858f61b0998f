/*
 * Defaults the organization field to the current organization when the form is bound, and puts a
 * chain of checks in front of the OK button of a cash-deposit report filter. On OK it needs at
 * least one organization and the platform address, AppID and secret from IncomeSettings. It then
 * posts the joined organization IDs to the platform's checkBind endpoint and needs a code of 200
 * with a data object back. Shop IDs returned under data.shops are turned into organization names
 * and reported. Each failed check shows a message, cancels the click and returns.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    [Description("食神云现金存款单过滤框")]
    public class ShopCashPayOrderRptFilter : NewReportControlFilter
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            InitOrgId();
        }

        /// <summary>
        /// 赋值当前组织，默认自动带入
        /// </summary>
        private void InitOrgId()
        {
            try
            {
                // Wrapped so that a failure while setting the current organization is shown as a
                // message instead of breaking the form's binding.
                this.View.Model.SetValue("FOrgId", Context.CurrentOrganizationInfo.ID);
            }
            catch (Exception ex)
            {
                View.ShowErrMessage(string.Format("默认组织赋值出错,详情：{0}", ex.Message));
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            try
            {
                string buttonKey = e.Key.ToUpperInvariant();
                // Only the OK button is checked; any other key goes straight to base.ButtonClick.
                if (buttonKey != null && buttonKey == "FBTNOK")
                {
                    DynamicObjectCollection orgRows = base.View.Model.GetValue("FOrgid") as DynamicObjectCollection;
                    if (orgRows.Count == 0)
                    {
                        base.View.ShowMessage("组织过滤条件不能为空!", MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }

                    // Builds a comma list from each row's Orgid_id, e.g. rows 100 and 101 give
                    // "100,101,", and TrimEnd then leaves "100,101".
                    var ids = string.Empty;
                    foreach (var o in orgRows)
                    {
                        ids += o["Orgid_id"] + ",";
                    }
                    ids = ids.TrimEnd(',');

                    #region 校验在线平台参数
                    var s = new IncomeSettings(this.Context);
                    if (string.IsNullOrEmpty(s.FPlatformOpenUrl))
                    {
                        View.ShowMessage("【云枢食神开发者参数配置】的在线平台地址未配置!");
                        e.Cancel = true;
                        return;
                    }
                    if (string.IsNullOrEmpty(s.FPlatformAppID))
                    {
                        View.ShowMessage("【云枢食神开发者参数配置】的在线平台AppID未配置!");
                        e.Cancel = true;
                        return;
                    }
                    if (string.IsNullOrEmpty(s.FPlatformSecret))
                    {
                        View.ShowMessage("【云枢食神开发者参数配置】的在线平台秘钥未配置!");
                        e.Cancel = true;
                        return;
                    }

                    #region 访问商户平台
                    var hepler = new ShopIncomeApiHelper();
                    var paramsdic = new Dictionary<string, string>();
                    var path = "portal/out/cloud/common/checkBind.action";
                    var url = string.Empty;
                    // Joins the configured address and the path with exactly one slash, whether or
                    // not the address already ends in one.
                    if (s.FPlatformOpenUrl.EndsWith("/"))
                    {
                        url = string.Format("{0}{1}", s.FPlatformOpenUrl, path);
                    }
                    else
                    {
                        url = string.Format("{0}/{1}", s.FPlatformOpenUrl, path);
                    }
                    paramsdic["shopIds"] = ids;
                    paramsdic["appId"] = s.FPlatformAppID;
                    // A POST carrying the shop ID list and the AppID, with the secret handed to
                    // the helper separately.
                    var ret = hepler.GetOpenApiData(url, paramsdic, s.FPlatformSecret, OpenApiHttpMethod.POST);
                    // A reply that is not valid JSON throws JsonReaderException here and is
                    // handled by the first catch below.
                    JObject retObj = JsonConvert.DeserializeObject<JObject>(ret);
                    //获取报文内容
                    if (retObj["code"] == null || retObj["code"].ToString() != "200")
                    {
                        View.ShowMessage(string.Format("食神商户平台访问错误：{0}{1}请确认参数：【云枢食神开发者参数配置】的在线平台AppID、在线平台地址和在线平台秘钥", retObj["message"].ToString(), Environment.NewLine));
                        e.Cancel = true;
                        return;
                    }

                    //组织
                    string sqlw = string.Format(@"select a.FORGID,b.FNAME from T_ORG_Organizations a
LEFT JOIN T_ORG_ORGANIZATIONS_L b ON a.FORGID=b.FORGID
where a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A'", ids);
                    // Loads ID and name of organizations whose FDOCUMENTSTATUS is 'C' and
                    // FFORBIDSTATUS is 'A'. These rows turn the platform's shop IDs into names
                    // below.
                    var data = DBUtils.ExecuteDynamicObject(this.Context, sqlw);
                    if (data == null || data.Count == 0)
                    {
                        View.ShowMessage("门店信息有错，请核对！");
                        e.Cancel = true;
                        return;
                    }

                    var noCodeShopNames = string.Empty;
                    if (retObj["data"] == null)
                    {
                        View.ShowMessage("商户平台服务出错，请联系管理员！");
                        e.Cancel = true;
                        return;
                    }
                    // data.shops is read as a comma-separated string of organization IDs. For
                    // example, "100,102" is split, each ID is matched by FORGID to its FNAME, the
                    // message lists both names, and the click is cancelled.
                    if (retObj["data"]["shops"] != null && !string.IsNullOrEmpty(retObj["data"]["shops"].ToString()))
                    {
                        var noShopIds = retObj["data"]["shops"] == null ? null : retObj["data"]["shops"].ToString().Split(',');
                        if (noShopIds.Length > 0)
                        {
                            for (int i = 0; i < noShopIds.Count(); i++)
                            {
                                noCodeShopNames += data.FirstOrDefault(org => org["FORGID"].ToString() == noShopIds[i].ToString())["FNAME"] + ",";
                            }
                            this.View.ShowMessage(string.Format("门店：{0}没有在商户平台配置门店编码！", noCodeShopNames.TrimEnd(',')));
                            e.Cancel = true;
                            return;
                        }
                    }
                    #endregion
                    #endregion
                }
                // Reached only when no check above cancelled the click, or when the button was not
                // OK.
                base.ButtonClick(e);
            }
            catch (JsonReaderException ex)
            {
                View.ShowMessage("商户平台服务异常！" + ex.Message);
                e.Cancel = true;
            }
            catch (System.Exception ex)
            {
                // Any other exception raised during the checks is shown with its message and
                // cancels the click.
                this.View.ShowMessage("商户平台取未配置门店接口出错，详细信息：" + ex.Message);
                e.Cancel = true;
            }
        }
    }
}
