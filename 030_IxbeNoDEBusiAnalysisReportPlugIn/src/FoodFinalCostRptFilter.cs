/*
 * Runs on the filter form of the food cost report and keeps the chosen organizations in step
 * across three places: the multi-select field FOrgIdMul, the comma list in FOrgId, and the base
 * class's selOrgId and dctSelOrg. Picking organizations in FOrgIdMul updates selOrgId and FOrgId.
 * The food, department, category, material and item range fields then refuse lookups until an
 * organization is chosen; otherwise they get the base class's GetOrgFilter clause ANDed onto their
 * filter. On OK, OkValidate rebuilds selOrgId from FOrgId when it is empty, then checks the
 * grade-summary settings.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 食品成本报表过滤客户端插件
    /// </summary>
    [Description("食品成本报表过滤客户端插件")]
    public class FoodFinalCostRptFilter : DiningFilterCommon
    {
        /// <summary>
        /// 加载寄存器插件
        /// </summary>
        /// <param name="e">事件</param>
        public override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
        }
        /// <summary>
        /// 数据改变事件
        /// </summary>
        /// <param name="e">数据变化事件参数</param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    #region 赠送汇总多选问题
                    // e.NewValue may be null, a string array or a single value. Null gives an
                    // empty string, so the later Length checks treat it as no organization chosen.
                    // An array such as {"100","101"} is joined to "100,101".
                    selOrgId = e.NewValue == null ? string.Empty : (e.NewValue.GetType().Name == "String[]" ? string.Join(",",(string[])e.NewValue):e.NewValue.ToString());
                    // Called only after selOrgId holds the new value.
                    SetDctSelOrgId();
                    #endregion

                    // Copies each selected row's FOrgIdMul_Id into FOrgId as a comma list; for
                    // example, rows with ids 100001 and 100002 give "100001,100002". OkValidate
                    // reads this text back when selOrgId is empty.
                    DynamicObjectCollection orgIds = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                    this.View.Model.SetValue("FOrgId", string.Join<object>(",", orgIds.Select(x => x["FOrgIdMul_Id"])));
                    break;
            }
        }
        /// <summary>
        /// 绑定数据事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organization context the multi-select field is disabled, so the
            // organization choice cannot be changed here.
            if (!this.Context.IsMultiOrg)
            {
                //禁用多组织
                this.View.StyleManager.SetEnabled("FOrgIdMul", null, false);
            }
        }


        /// <summary>
        /// 树菜单节点单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // InitMultOrgId is called with true on every tree node click, after the base handling.
            InitMultOrgId(true);
        }


        /// <summary>
        /// 基础资料F7设置附加过滤条件
        /// </summary>
        /// <param name="e">事件</param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string strSqlwhere = string.Empty;

            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORGIDMUL":
                    if (!String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    // Limits the organization lookup to the ids in lstOrg; for example, {1, 2}
                    // gives " FORGID IN (1,2)". An existing filter is kept and joined with AND
                    // first. strSqlwhere stays empty in this case, so the block after the switch
                    // adds nothing more.
                    e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", String.Join<long>(",", lstOrg));
                    break;
                //食品参数设置
                #region 食品参数设置
                case "FBEGINFOODNUMBER"://起始食品编码
                case "FENDFOODNUMBER"://截止食品编码
                case "FBEGINDEPTNUMBER"://起始部门编码
                case "FENDDEPTNUMBER"://截止部门编码
                case "FBEGINFOODCATEGORY"://起始食品大类编码
                case "FENDFOODCATEGORY"://截止食品大类编码
                case "FBEGINMATERIALID"://起始商品
                case "FENDMATERIALID"://截止商品
                case "FBEGINNUMBER"://料件开始
                case "FENDNUMBER":  //料件结束
                    ((ListShowParameter)e.DynamicFormShowParameter).IsIsolationOrg = false;

                    #region 赠送汇总报表按多选组织过滤
                    // Organization isolation of the lookup list is switched off just above, so the
                    // only organization limit is the GetOrgFilter clause. With no organization
                    // chosen, a notice is shown and the lookup is cancelled instead.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.KDH), MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        strSqlwhere = GetOrgFilter();
                    }
                    #endregion
                    break;
                    #endregion
            }

            // Only the food range fields reach here with text. The clause becomes the whole filter
            // when none exists; otherwise it is joined on with AND.
            if (!string.IsNullOrEmpty(strSqlwhere))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = strSqlwhere;
                }
                else
                {
                    e.ListFilterParameter.Filter += " AND " + strSqlwhere;
                }
            }
        }


        /// <summary>
        /// 基础资料非F7通过代码设置值
        /// </summary>
        /// <param name="e">事件</param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // Only base-data fields get the organization filter; any other field gets just the
            // base handling.
            if (e.BaseDataField is BaseDataField)
            {
                string strSqlwhere = string.Empty;

                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    //食品参数设置
                    #region 食品参数设置
                    case "FBEGINFOODNUMBER"://起始食品编码
                    case "FENDFOODNUMBER"://截止食品编码
                    case "FBEGINDEPTNUMBER"://起始部门编码
                    case "FENDDEPTNUMBER"://截止部门编码
                    case "FBEGINFOODCATEGORY"://起始食品大类编码
                    case "FENDFOODCATEGORY"://截止食品大类编码
                    case "FBEGINMATERIALID"://起始商品
                    case "FENDMATERIALID"://截止商品
                    case "FBEGINNUMBER"://料件开始
                    case "FENDNUMBER":  //料件结束
                        #region 赠送汇总报表按多选组织过滤
                        // Same rule as the F7 path for values typed by number: with no
                        // organization chosen the entry is cancelled before any organization filter
                        // is added.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "", SubSystemType.KDH), MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            strSqlwhere = GetOrgFilter();
                        }
                        #endregion
                        break;
                        #endregion
                }

                // Uses whitespace checks, so an existing filter of only spaces is replaced rather
                // than joined with AND.
                if (!string.IsNullOrWhiteSpace(strSqlwhere))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = strSqlwhere;
                    }
                    else
                    {
                        e.Filter += " AND " + strSqlwhere;
                    }
                }
            }
        }


        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="e">事件</param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":  //确定按钮
                    //校验
                    string errMsg = string.Empty;
                    // On failure, the collected message is shown with the report name as caption
                    // and the OK click is cancelled.
                    if (!this.OkValidate(out errMsg))
                    {
                        this.View.ShowMessage(errMsg, MessageBoxOptions.OK, ResManager.LoadKDString("食品成本报表", "", SubSystemType.KDH));
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// 确定按钮校验
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            // Starts as true and only the grade-summary check can set it false. errMsg receives
            // each failure on its own line, because AppendLine is used.
            bool valid = true;
            StringBuilder strBuilder = new StringBuilder();

            #region 赠送汇总组织多选跨用户查询
            // When selOrgId is empty but FOrgId still holds non-blank text, that comma list
            // becomes selOrgId and dctSelOrg is filled from it.
            if (selOrgId.Length == 0 && this.View.Model.GetValue("FOrgId") != null && this.View.Model.GetValue("FOrgId").ToString().Trim().Length > 0)
            {
                selOrgId = this.View.Model.GetValue("FOrgId").ToString();
                List<string> lstOrgGux = selOrgId.Split(',').ToList();
                foreach (var gux in lstOrgGux)
                {
                    // Each id, for example "100" from "100,101", must parse as Int64 and be a key
                    // of dctAllOrg. Ids already in dctSelOrg are skipped, so a repeated id is
                    // added only once.
                    if (!dctSelOrg.ContainsKey(Convert.ToInt64(gux)))
                    {
                        dctSelOrg.Add(Convert.ToInt64(gux), dctAllOrg[Convert.ToInt64(gux)]);
                    }
                }
            }
            #endregion

            //设置了【分级汇总】，则必须选择【汇总依据】
            if (Convert.ToBoolean(this.View.Model.GetValue("FGradeSummary")) && Convert.ToString(this.View.Model.GetValue("FSummaryBasis")).Length == 0)
            {
                // Grade summary needs a summary basis: FGradeSummary true with an empty
                // FSummaryBasis fails validation.
                strBuilder.AppendLine(ResManager.LoadKDString("勾选了[分级汇总]，则必须选择[汇总依据]。", "016054000000433", SubSystemType.KDH));
                valid = false;
            }

            errMsg = strBuilder.ToString();
            return valid;
        }
    }
}
