/*
 * Drives the filter form of the cashier detail report on top of DiningFilterCommon, whose
 * inherited state (selOrgId, dctSelOrg, dctAllOrg, lstOrg) it reads and updates. Choosing
 * organisations in FOrgIdMul records them in selOrgId and mirrors their ids into FOrgId as a comma
 * list. Until selOrgId is non-empty, the date, floor, room and food range fields can be neither
 * opened with F7 nor filled by typed number. Typed numbers for those fields also get the base
 * organisation filter added. Clicking OK runs OkValidate, which can refill the organisation state
 * from FOrgId and checks the grade-summary and date-range rules before the query goes ahead.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("收银员明细报表过滤客户端插件")]
    public class CashierDetailFilter : DiningFilterCommon
    {
        /// <summary>
        /// 视图加载事件
        /// </summary>
        /// <param name="e">EventArgs对象</param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 数据改变事件（Model.SetValue触发）
        /// </summary>
        /// <param name="e">DataChangedEventArgs对象</param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                #region 组织

                case "FORGIDMUL":
                    // A null value clears the selection to an empty string. A string array is
                    // joined with commas, for example {"100","101"} gives "100,101". Any other
                    // value uses its ToString.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[]) e.NewValue) : e.NewValue.ToString());
                    // The base helper runs only after selOrgId holds the new selection.
                    base.SetDctSelOrgId();
                    DynamicObjectCollection str = this.View.Model.GetValue("FOrgIdMul") as DynamicObjectCollection;
                    // Each selected row's FOrgIdMul_Id is joined into FOrgId. For example, two
                    // rows with ids 100 and 101 give "100,101", which OkValidate later reads back.
                    this.View.Model.SetValue("FOrgId", string.Join(",", str.Select(x => x["FOrgIdMul_Id"])));

                    break;

                #endregion
            }
        }

        /// <summary>
        /// 绑定数据后事件
        /// </summary>
        /// <param name="e">EventArgs对象</param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // For a context without multiple organisations, the organisation field is disabled so
            // the user cannot change it.
            if (!base.Context.IsMultiOrg)//非多账套时固定为默认账套
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);//组织要改为字段FOrgIdMul
        }

        /// <summary>
        /// 过滤树双击事件
        /// </summary>
        /// <param name="e">TreeNodeArgs对象</param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);

            // After the base tree handling, the base InitMultOrgId is called with true.
            InitMultOrgId(true);
        }

        /// <summary>
        /// F7选择前事件
        /// </summary>
        /// <param name="e">BeforeF7SelectEventArgs对象</param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                #region 组织

                case "FORGIDMUL":
                    // An existing list filter is kept and the organisation condition is ANDed onto
                    // it instead of replacing it.
                    if (!String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        e.ListFilterParameter.Filter += " AND ";

                    // Limits the organisation picker to lstOrg. For example, ids 1 and 2 produce "
                    // FORGID IN (1,2)".
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                #endregion
                #region 日期,楼层,房台,菜系,菜品类别,菜品
                case "FBEGINDATE":
                case "FENDDATE":
                case "FBEGINFLOORID":
                case "FENDFLOORID":
                case "FBEGINROOMID":
                case "FENDROOMID":
                case "FBEGINFOODDEPTID":
                case "FENDFOODDEPTID":
                case "FBEGINFOODKINDID":
                case "FENDFOODKINGID":
                case "FBEGINFOODGROUPID":
                case "FENDFOODGROUPID":
                    // Each of these range fields depends on an organisation, so with none selected
                    // the F7 is cancelled after an advisory message.
                    if (selOrgId.Length == 0)
                    {
                        base.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.BOS), MessageBoxType.Advise);
                        e.Cancel = true;
                        return;
                    }
                    break;
                #endregion
            }
        }

        /// <summary>
        /// 编码带出名称前事件
        /// </summary>
        /// <param name="e">BeforeSetItemValueByNumberArgs对象</param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            // Only base-data fields are handled here. Other field kinds pass through with the
            // filter untouched.
            if (e.BaseDataField is BaseDataField)
            {
                string authFilterString = String.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    #region 日期,楼层,房台,菜系,菜品类别,菜品
                    case "FBEGINDATE":
                    case "FENDDATE":
                    case "FBEGINFLOORID":
                    case "FENDFLOORID":
                    case "FBEGINROOMID":
                    case "FENDROOMID":
                    case "FBEGINFOODDEPTID":
                    case "FENDFOODDEPTID":
                    case "FBEGINFOODKINDID":
                    case "FENDFOODKINGID":
                    case "FBEGINFOODGROUPID":
                    case "FENDFOODGROUPID":
                        // As on the F7 path, with no organisation the message is shown and the typed
                        // number is cancelled.
                        if (selOrgId.Length == 0)
                        {
                            base.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.BOS), MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        // The base organisation filter is taken only for the listed keys. For any
                        // other key authFilterString stays empty and e.Filter is left as it was.
                        authFilterString = base.GetOrgFilter();
                        break;
                        #endregion

                }

                // An empty filter is replaced outright, and a non-empty one gets the organisation
                // condition joined with AND.
                if (!String.IsNullOrWhiteSpace(authFilterString))
                {
                    if (String.IsNullOrWhiteSpace(e.Filter))
                        e.Filter = authFilterString;
                    else
                        e.Filter = e.Filter + " AND " + authFilterString;
                }
            }
        }

        /// <summary>
        /// 按钮单击事件
        /// </summary>
        /// <param name="e">ButtonClickEventArgs对象</param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            switch (e.Key.ToUpperInvariant())
            {
                #region 开始查询
                // A failed validation shows every collected message under the report's title and
                // cancels the click, so no query is started.
                case "FBTNOK":
                    string errmsg = string.Empty;
                    if (!OkValidate(out errmsg))
                    {
                        this.View.ShowMessage(errmsg, MessageBoxOptions.OK, ResManager.LoadKDString("收银员明细报表", "", SubSystemType.BOS), MessageBoxType.Advise);
                        e.Cancel = true;
                        return;
                    }
                    break;
                #endregion
            }
        }

        /// <summary>
        /// 点击[确认]按钮
        /// </summary>
        /// <param name="errMsg">错误信息</param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            // Errors accumulate in the builder, one line each, so several failed checks are
            // reported together in one message.
            bool isValid = true;
            StringBuilder builder = new StringBuilder();

            //检查：组织必填
            if (selOrgId.Length == 0 && this.View.Model.GetValue("FOrgId") != null && this.View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
            {
                selOrgId = this.View.Model.GetValue("FOrgId").ToString();
                List<string> orgs = selOrgId.Split(',').ToList();
                foreach (var item in orgs)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(item)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(item), dctAllOrg[Convert.ToInt64(item)]);
                    }
                }
            }

            //检查：分级汇总开启，则要求选择汇总维度
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) == true
                && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                // Grade summary needs a summary basis. A null FSummaryBasis counts as empty.
                builder.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.MF));
                isValid = false;
            }

            //检查：日期截止日不早于起始日
            DateTime dtStart = DateTime.Today;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                dtStart = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }

            DateTime dtEnd = DateTime.Today;
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                dtEnd = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            if (DateTime.Compare(dtStart, dtEnd) > 0)
            {
                // The message puts the end date first and the start date second, matching the
                // placeholder order in the resource text.
                builder.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434", SubSystemType.MF), dtEnd.ToShortDateString(), dtStart.ToShortDateString()));
                isValid = false;
            }

            // errMsg is assigned on every path and is an empty string when every check passes.
            errMsg = builder.ToString();

            return isValid;
        }
    }
}
