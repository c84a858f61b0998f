/*
 * Shows a QR code holding a WeChat OAuth authorization link that redirects to the member system's
 * coupon-claim action for the coupon rule open in the parent view. OnInitialize reads the rule id
 * from the parent and the service base address from the FOutUrl system parameter, then fills
 * dicCompany with public account names and app ids. That is either the account bound to the rule
 * or all accounts with status 'C' in T_CRM_PublicApp. AfterBindData loads those accounts into the
 * FAppName combo, selects the first, and fires the F_JALMEREN_Button click, whose handler builds
 * the link and binds it to FCouponBarcode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.Wechat;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.CRM.Business.PlugIn.DynamicForm
{
    /// <summary>
    /// 领券二维码插件
    /// </summary>
    [Description("领券二维码插件")]
    public class CreateCouponRuleQRCode : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Maps public account name to app id; because it uses Dictionary.Add, a repeated name
        /// throws ArgumentException.
        /// </summary>
        private Dictionary<string, string> dicCompany = new Dictionary<string, string>();
        private string couponRuleId = "";
        /// <summary>
        /// 会员系统的接口服务地址
        /// </summary>
        private string server = "http://vip.example/vipcloud/";
        private string currentAppId = "";
        private string urlString = "";


        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);

            couponRuleId = View.ParentFormView.Model.DataObject["Id"].ToString();
            //会员系统的接口服务地址
            server = WechatManager.GetSysParam(this.Context, "FOutUrl");
            // An empty FOutUrl stops initialization with an exception, before any account is
            // loaded.
            if(string.IsNullOrEmpty(server))
            {
                throw new Exception("线上会员参数配置接口地址未设置!");
            }

            //判断会员发放券规则是否绑定了公众号
            //不绑定，则按全局里的公众号；绑定了，则只取该公众号的信息
            string selectWechatInfo = string.Format(@"/*dialect*/ select FPUBLICAPPID,FPUBLICNAME from T_CRM_CouponBatchCreate where FID={0}  and FDOCUMENTSTATUS='C'", couponRuleId);
            DynamicObjectCollection appIdOjc = DBUtils.ExecuteDynamicObject(this.Context, selectWechatInfo, null, null, CommandType.Text, new SqlParam[0]);
            // There are three outcomes: the rule has a bound app id, giving one entry and an early
            // return; the rule row has a blank app id; or no row matches the rule with status 'C'.
            // The last two both load every account.
            if (appIdOjc != null && appIdOjc.Count > 0)
            {
                // Trim makes an app id of only whitespace count as unbound.
                string FPUBLICAPPID = appIdOjc[0]["FPUBLICAPPID"].ToString().Trim();
                string FPUBLICNAME = appIdOjc[0]["FPUBLICNAME"].ToString();

                if (!string.IsNullOrEmpty(FPUBLICAPPID))
                {
                    dicCompany.Add(FPUBLICNAME, FPUBLICAPPID);
                    return;
                }
                else
                {
                    string sqlWechat = string.Format(@"/*dialect*/ select * from T_CRM_PublicApp where FDOCUMENTSTATUS='C' ");
                    DynamicObjectCollection wes = DBUtils.ExecuteDynamicObject(this.Context, sqlWechat, null, null, CommandType.Text, new SqlParam[0]);

                    foreach (DynamicObject we in wes)
                    {
                        dicCompany.Add(we["FPUBLICAPPNAME"].ToString(), we["FPUBLICAPPID"].ToString());
                    }
                }

            }
            else
            {
                string sqlWechat = string.Format(@"/*dialect*/ select * from T_CRM_PublicApp where FDOCUMENTSTATUS='C' ");
                DynamicObjectCollection wec = DBUtils.ExecuteDynamicObject(this.Context, sqlWechat, null, null, CommandType.Text, new SqlParam[0]);


                foreach (DynamicObject we in wec)
                {
                    dicCompany.Add(we["FPUBLICAPPNAME"].ToString(), we["FPUBLICAPPID"].ToString());
                }
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // With no accounts, a warning is shown, the combo stays empty and no QR code is
            // generated.
            if (dicCompany.Count < 1)
            {
                this.View.ShowWarnningMessage(
                    string.Format(ResManager.LoadKDString("公众号未设置,请先添加公众号!", "016029000000001", SubSystemType.CRM, new object[0]), new object[0]), "",
                                  MessageBoxOptions.OK, null, MessageBoxType.Advise);
                return;
            }
            ComboFieldEditor accountCombo = View.GetFieldEditor<ComboFieldEditor>("FAppName", 0);
            EnumItem item;
            List<EnumItem> entity = new List<EnumItem>();
            foreach (KeyValuePair<string, string> o in dicCompany)
            {
                
                item = new EnumItem();
                item.Value = o.Value;
                item.Caption = new LocaleValue(o.Key.ToString());
                entity.Add(item);
            }
            accountCombo.SetComboItems(entity);
            // The first enumerated dictionary entry is selected. The button click that follows
            // then builds the code as soon as the form opens, without any user action.
            View.Model.SetValue("FAppName", entity[0].Value.ToString());
            this.View.UpdateView("FAppName");

            ((IDynamicFormViewService)this.View).ButtonClick("F_JALMEREN_Button", "");

        }

        /// <summary>
        /// Only calls the base, so a new FAppName choice takes effect only when F_JALMEREN_Button
        /// is clicked.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // The key is upper-cased, so the match against the button key ignores case.
            switch (e.Key.ToUpper())
            {
                case "F_JALMEREN_BUTTON":
                    currentAppId = View.Model.GetValue("FAppName").ToString();
                    string urlHeader = string.Format("https://open.weixin.qq.com/connect/oauth2/authorize?appid={0}&redirect_uri=", this.currentAppId);
                    // The redirect target is the server address followed directly by the
                    // controller path, so FOutUrl must end with a slash. For example, server "S/",
                    // app "A" and rule 5 give
                    // "S/WeChatController/getCoupon.action?appid=A&couponid=5".
                    string url = string.Format("{0}WeChatController/getCoupon.action?appid={1}&couponid={2}",
                        this.server, this.currentAppId, this.couponRuleId);
                    // The target is UTF-8 URL-encoded as redirect_uri and requests the snsapi_base
                    // scope with state 1.
                    urlString = urlHeader + System.Web.HttpUtility.UrlEncode(url, System.Text.Encoding.UTF8)
                        + "&response_type=code&scope=snsapi_base&state=1#wechat_redirect";

                    Logger.Info("CY_QR", url + "---" + urlString);

                    BarcodeAppearance barcode = View.LayoutInfo.GetAppearance("FCouponBarcode") as BarcodeAppearance;
                    // The barcode's bound data is the "[Customer]" prefix followed by the full
                    // link, and UpdateView redraws the control.
                    barcode.DataBound = @"[Customer]" + urlString;
                    this.View.UpdateView("FCouponBarcode");
                    break;
            }

        }

    }



}
