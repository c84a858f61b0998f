/*
 * Client-side handler for a filter form that tracks the chosen organisations in the shared
 * selOrgId and dctSelOrg state and mirrors them into FOrgId. Date, floor and station lookups and
 * typed entries are blocked until an organisation is chosen. OK is checked by OkValidate, which
 * can rebuild the organisation state from FOrgId first. It has no report-type handling and leaves
 * FBeginMoreCont and FEndMoreCont alone.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;

using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("清机转更报表过滤客户端插件(静态报告)")]
    public class ClearMachineFilter_Static : DiningFilterCommon
    {
        /// <summary> 初始化 </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary> 数据更改后触发 </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // A string[] value is joined with commas; for example, {"100","101"} becomes
                    // "100,101". Any other non-null value uses ToString, and null gives an empty
                    // string, which the lookup handlers read as no organisation chosen.
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",", (string[])e.NewValue) : e.NewValue.ToString());
                    SetDctSelOrgId();
                    DynamicObjectCollection FOrgIdMul = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");

                    // FOrgId is rebuilt from the FOrgIdMul_Id of each row in the model. OkValidate
                    // later uses this text as a fallback source for selOrgId.
                    this.View.Model.SetValue("FOrgId", string.Join(",", FOrgIdMul.Select(x => x["FOrgIdMul_Id"])));
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 树选择事件后触发
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            InitMultOrgId(true);
        }

        /// <summary>
        /// 绑定数据后触发，做一些界面控件设置操作
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organisation context the multi-organisation picker is locked.
            if (!this.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }

        /// <summary>
        /// F7选择前，设置F7过滤条件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    // Any filter already on the lookup is kept and joined with AND. The
                    // organisation list from lstOrg becomes the IN list, so {1,2} gives " FORGID
                    // IN (1,2)".
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", lstOrg));
                    break;
                case "FBEGINDATE"://起始日期
                case "FENDDATE"://截止日期
                case "FBEGINFLOORID":// 起始楼层
                case "FENDFLOORID"://截止楼层 
                case "FBEGINSTATIONID"://起始档口
                case "FENDSTATIONID"://截止档口
                    // Cancelling here keeps the lookup dialog closed while selOrgId is empty.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", ""), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 根据编码设置值之前触发，按编码设置辅助资料时，使用此事件对数据进行过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            BaseDataField bdField = e.BaseDataField as BaseDataField;
            // Non-base-data fields skip the filtering below.
            if (bdField != null)//主字段是基础资料类型
            {
                string fieldFilter = string.Empty;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINDATE"://起始日期
                    case "FENDDATE"://截止日期
                    case "FBEGINFLOORID":// 起始楼层
                    case "FENDFLOORID"://截止楼层 
                    case "FBEGINSTATIONID"://起始档口
                    case "FENDSTATIONID"://截止档口
                        // With no organisation, a notice is shown and the typed value is cancelled.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", ""), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        // The organisation filter is added only for the listed keys. Other keys
                        // leave fieldFilter empty, so e.Filter stays as it is.
                        fieldFilter = GetOrgFilter();
                        break;
                    default:
                        break;
                }
                // A non-blank organisation filter either becomes e.Filter or is joined after the
                // existing filter with AND.
                if (!string.IsNullOrWhiteSpace(fieldFilter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = fieldFilter;
                    }
                    else
                    {
                        e.Filter = e.Filter + " AND " + fieldFilter;
                    }
                }
            }
        }

        /// <summary>
        /// 按钮点击事件，触发报表更新
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK": //确定按钮
                    string sError = string.Empty;
                    // Cancelling the click stops the OK action. All collected messages appear in
                    // one box.
                    if (!OkValidate(out sError)) //检查是否可以提交
                    {
                        this.View.ShowMessage(sError, MessageBoxOptions.OK, ResManager.LoadKDString("清机转更报表", ""));
                        e.Cancel = true;
                        return;
                    }

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 确定按钮检查
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            // The checks do not stop at the first failure. Each one adds its own line to sb and
            // clears bRet.
            bool bRet = true;
            StringBuilder sb = new StringBuilder();
            // This fallback is used only when selOrgId is still empty but FOrgId holds text. Each
            // id is converted to Int64 and added to dctSelOrg once, with its value from dctAllOrg.
            // For example, "100,101" adds keys 100 and 101.
            if (selOrgId.Length == 0 && this.View.Model.GetValue("FOrgId") != null && this.View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
            {
                selOrgId = this.View.Model.GetValue("FOrgId").ToString();
                List<string> lstSelOrgId = selOrgId.Split(Convert.ToChar(",")).ToList();
                foreach (string sOrgIdItem in lstSelOrgId)
                {
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(sOrgIdItem)))
                        dctSelOrg.Add(Convert.ToInt64(sOrgIdItem), dctAllOrg[Convert.ToInt64(sOrgIdItem)]);
                }
            }
            if (selOrgId.Length <= 0)
            {
                sb.AppendLine(ResManager.LoadKDString("请至少选择一个组织来进行报表查询。", ""));
                bRet = false;
            }

            // FSummaryBasis is read with Convert.ToString, so a null value counts as empty. The
            // check applies only when FGradeSummary is true.
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                sb.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433"));
                bRet = false;
            }

            // Missing dates default to today. For example, an empty begin date with an end date
            // two days ago is reported as out of order.
            DateTime DBeginDate = DateTime.Today;
            DateTime DEndDate = DateTime.Today;
            if (this.View.Model.GetValue("FBeginDate") != null && this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                DBeginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            if (this.View.Model.GetValue("FEndDate") != null && this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                DEndDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            // Equal begin and end dates pass. Only a begin date later than the end date adds a
            // message.
            if (DateTime.Compare(DBeginDate, DEndDate) > 0)
            {
                sb.AppendLine(string.Format(ResManager.LoadKDString("截止日期{0}必须大于等于起始日期{1}。", "016054000000434"),
                    DBeginDate.ToShortDateString(), DEndDate.ToShortDateString()));
                bRet = false;
            }

            // errMsg is always assigned, and it is empty when every check passes.
            errMsg = sb.ToString();
            return bRet;
        }
    }
}
