/*
 * Customizes a coupon list in several ways. A ShowMenu open parameter can hide the toolbar, and
 * coupons on channel 7 are restricted to organizations returned by a WeChat permission call. A
 * validity status filter is rewritten into an FIsOutDated condition, and expiry is shown both as
 * text and as grey row shading, with each row checked through CouponService.IsOutDated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.Core.Wechat;
using IxbeNo.DE.Core.Wechat.Entity;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("优惠券列表插件")]
    public class CRMCouponList : AbstractListPlugIn
    {
        /// <summary>
        /// Defaults to "1". PreOpenForm overwrites it from the ShowMenu custom parameter, and
        /// AfterBindData hides the toolbar only when it is "0".
        /// </summary>
        private string showMenu = "1";
        //先记录菜单传入的参数showMenu
        Dictionary<string, object> customParams;
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            this.customParams = e.OpenParameter.GetCustomParameters();
            if (customParams.ContainsKey("ShowMenu"))
            {
                showMenu = customParams["ShowMenu"].ToString();
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (showMenu == "0")
            {
                //隐藏工具栏
                this.HideToolBar();
            }
        }
        //菜单入口门店档案过滤自建渠道，我要购券菜单入口显示自建渠道的优惠券
        public override void PrepareFilterParameter(FilterArgs e)
        {
            // The list starts with "0" so the IN clause is never empty. Distinct numeric siteId
            // values are added only from a response with code "200", and non-numeric values are
            // ignored.
            List<string> filterList = new List<string> { "0" };
            OrgIdInfoPermit info = WechatManager.Instance.GetOrgIdInfoPermit(this.Context, "WSCJC");
            if (info != null && info.code == "200")
            {
                List<string> listIds = info.data.Select(t => t.siteId).ToList();
                foreach (var id in listIds)
                {
                    var myId = 0l;
                    if (long.TryParse(id, out myId))
                    {
                        if (!filterList.Contains(id))
                        {
                            filterList.Add(id);
                        }
                    }
                }
            }
            var ids = string.Join(",", filterList);
            // Coupons on channel 7 stay visible only when their FUSEORGID is in that list, and all
            // other channels are unaffected.
            e.AppendQueryFilter($"  (FCOUPONUSECHANNEL<> '7' or (FCOUPONUSECHANNEL='7' and FUSEORGID in ({ids}))) ");
            var statusfilters = ListModel.FilterParameter.StatusFilterString;
            //优惠关系平台优惠券的查询条件处理
            if (!string.IsNullOrEmpty(statusfilters) && statusfilters.IndexOf("FVALIDSTATUS") != -1)
            {
                // Expects FVALIDSTATUS followed by a quoted one-character value, 16 characters in
                // all, for example FVALIDSTATUS='A'. The character before the closing quote
                // decides the result: A becomes FIsOutDated=0 and any other value becomes
                // FIsOutDated=1. Fewer than 16 characters from the match make Substring throw.
                var startIndex = statusfilters.IndexOf("FVALIDSTATUS");
                var sSql = statusfilters.Substring(startIndex, 16);
                var status = sSql.Substring(sSql.Length - 2, 1);
                var replaceSql = status == "A" ? $"FIsOutDated=0" : $"FIsOutDated=1";

                ListModel.FilterParameter.StatusFilterString = statusfilters.Replace(sSql, replaceSql);
            }
            base.PrepareFilterParameter(e);
        }

        public override void FormatCellValue(FormatCellValueArgs args)
        {
            base.FormatCellValue(args);
            //使用IsOutDated 字段在数据库中处理是否显示未过期
            if (args.Header.FieldName.Equals("FIsOutDatedVal", StringComparison.OrdinalIgnoreCase))
            {
                args.FormateValue = CouponService.IsOutDated(this.Context, Convert.ToInt32(args.DataRow["FID"]))
                ? "已过期"
                : "未过期";
            }
            else if (args.Header.FieldName.Equals("FEndTime", StringComparison.OrdinalIgnoreCase))
                if (Convert.ToInt16(args.DataRow["FENABLETYPE"]) == 2)
                {
                    // For enable type 2 and medium "1", the end date is the distribution date plus
                    // FDAYS days, shown only while FDISTRIBUTESTATUS is B and blank otherwise. For
                    // example, FDAYS 30 shows the date 30 days after distribution.
                    if (Convert.ToString(args.DataRow["FCOUPONMEDIUM"]) == "1")
                    {
                        args.FormateValue = args.DataRow["FDISTRIBUTESTATUS"].ToString() == "B" ? (Convert.ToDateTime(args.DataRow["FDISTRIBUTETIME"]).Date.AddDays(Convert.ToInt32(args.DataRow["FDAYS"]))).ToString("yyyy/MM/dd") : "";
                    }
                }
        }

        public override void OnFormatRowConditions(ListFormatConditionArgs args)
        {
            //将过期优惠券行设置为灰色
            FormatCondition formatCon = new FormatCondition();
            // A condition is added for every row, but only expired rows get a background colour.
            formatCon.ApplayRow = true;

            if (CouponService.IsOutDated(this.Context, System.Convert.ToInt32(args.DataRow["FID"])))
            {
                formatCon.BackColor = "#F0F0F0";
            }
            args.FormatConditions.Add(formatCon);

            base.OnFormatRowConditions(args);
        }
    }
}
