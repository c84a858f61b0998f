/*
 * Keeps one remembered query scheme per user for a report filter form, alongside department
 * lookups limited to the chosen stock organization. On initialize it loads the nodes of the
 * FSchemeList tree and treats the first node as the default scheme. It also reads the user's
 * stored scheme id from t_cd_FoodApplyGoodsFilter, and AfterBindData selects that node if it is
 * still in the tree. Clicking a node ticks Fchkschememy when the node matches the stored id and
 * unticks it otherwise. The SaveScheme toolbar item and a validated OK write the checkbox state
 * back to the table, and SaveScheme then re-reads the stored id so later clicks compare against
 * it.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Web.DynamicForm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [Description("食品销量要货过滤框")]
    public class FoodApplyGoodsFilter : DiningFilterCommon
    {
        /// <summary>
        /// Id of the node the user last clicked. It stays empty until TreeNodeClick runs, and while
        /// empty nothing is saved.
        /// </summary>
        private string selectNodeid = "";
        /// <summary>
        /// Id of the first tree node, set in OnInitialize. SetNextFilterSaveData never stores this
        /// node.
        /// </summary>
        private string defSelectNodeid = "";
        /// <summary>
        /// Scheme id stored for the current user, or empty when the user has no row.
        /// </summary>
        private string hasSelectNodeid = "";
        private List<TreeNode> treeNodeList;
        /// <summary>
        /// Set in OnInitialize so that AfterBindData selects the stored node. It is cleared when
        /// the stored node is clicked.
        /// </summary>
        private bool isOnInitialize = false;

        /// <summary>
        /// 视图初启
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 视图初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);

            // Snapshot of the scheme tree nodes. AfterBindData checks the stored id against this
            // list before selecting it.
            treeNodeList = ((DynamicWebFormView)View).GetTreeViewData("FSchemeList", "0");

            TreeView curTreeView = this.View.GetControl<TreeView>("FSchemeList");
            isOnInitialize = true;

            // The first node counts as the default scheme, which requires the tree to hold at
            // least one node.
            defSelectNodeid = this.treeNodeList[0].id;
            // The stored id is read here so it is ready when AfterBindData runs.
            this.getHasSelectNodeid();
        }

        /// <summary>
        /// 字段值改变
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string propertyName = e.Field.Key.ToUpperInvariant();
            switch (propertyName)
            {
                case "FSTOCKORGID": //主营业务组织
                    // Each change of the stock org updates selOrgId, which the department checks
                    // below read, then calls the inherited SetDctSelOrgId.
                    this.selOrgId = Convert.ToString(e.NewValue);
                    this.SetDctSelOrgId();
                    break;

                default:
                    break;
            }
        }

        public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
        {
            base.BeforeFilterGridF7Select(e);
        }

        /// <summary>
        /// 单据加载后
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // In a single-organization context the stock org field is disabled.
            if (!base.Context.IsMultiOrg)
            {
                this.View.StyleManager.SetEnabled("FStockOrgId", null, false);
            }
            // This only runs while isOnInitialize is set. With no stored scheme nothing is
            // selected, and a stored id that is not among the loaded nodes is ignored.
            if (this.isOnInitialize)
            {
                if (string.IsNullOrEmpty(this.hasSelectNodeid))
                {
                    return;
                }

                if (this.treeNodeList.FindAll(a => a.id == this.hasSelectNodeid).Count > 0)
                {
                    TreeView curTreeView = this.View.GetControl<TreeView>("FSchemeList");//显示树形控件
                    curTreeView.Select(this.hasSelectNodeid);
                }
            }
        }

        /// <summary>
        /// 加载树形控件的子节点的数据事件
        /// </summary>
        public override void TreeLoadData(TreeLoadDataArgs e)
        {
            base.TreeLoadData(e);
            TreeView curTreeView = this.View.GetControl<TreeView>("FSchemeList");
        }

        /// <summary>
        /// 单击树形控件的节点事件
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // The inherited InitStkOrgId runs on every click, before the checkbox is updated.
            this.InitStkOrgId();//初始化库存组织

            this.selectNodeid = e.NodeId;
            // With no stored scheme the checkbox is left as it is. Clicking the stored node ticks
            // it and clears isOnInitialize, and any other node unticks it. UpdateView pushes each
            // new value to the client.
            if (!string.IsNullOrEmpty(this.hasSelectNodeid))
            {
                if (this.selectNodeid == this.hasSelectNodeid)
                {
                    if (this.isOnInitialize)
                    {
                        this.isOnInitialize = false;
                    }
                    this.View.Model.SetValue("Fchkschememy", true);
                    this.View.UpdateView("Fchkschememy");
                }
                else
                {
                    this.View.Model.SetValue("Fchkschememy", false);
                    this.View.UpdateView("Fchkschememy");
                }

            }
        }

        /// <summary>
        /// 打开某一编码类型的F7之前触发的事件
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            switch (e.FieldKey.ToUpperInvariant())//获取单据体分录需设置F7过滤条件的F7字段的Key  
            {
                case "FDEPARTMENT":
                    // Without an org, a notice is shown and the method returns before any filter
                    // is set.
                    if (selOrgId.Length == 0)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.BASE), MessageBoxType.Notice);
                        return;
                    }

                    // The FStockOrgId value is placed as is into an IN list, so an org id of 100
                    // gives FUSEORGID IN (100). Org isolation of the list is turned off, and this
                    // filter narrows it instead.
                    string mstId = this.View.Model.GetValue("FStockOrgId").ToString();
                    ((ListShowParameter)e.DynamicFormShowParameter).IsIsolationOrg = false;
                    if (mstId != "")
                    {
                        e.ListFilterParameter.Filter = String.Format("FUSEORGID IN ({0})", mstId);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        ///根据编码设置基础资料字段值之前触发的事件
        /// </summary>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);

            if (e.BaseDataField is BaseDataField)
            {
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FDEPARTMENT":
                        // Same org check as the F7 path, but here the typed number is cancelled.
                        if (selOrgId.Length == 0)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "004024030000910", SubSystemType.BASE), MessageBoxType.Notice);
                            e.Cancel = true;
                            break;
                        }
                        string mstId = this.View.Model.GetValue("FStockOrgId").ToString();
                        if (mstId != "")
                        {
                            // Uses the same filter as the F7 path, so typed numbers are limited to
                            // the same org.
                            e.Filter = String.Format("FUSEORGID IN ({0})", mstId);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 工具条事件
        /// </summary>
        public override void AfterToolBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterToolBarItemClick(e);
            string key = e.BarItemKey;
            switch (key)
            {
                // The checkbox state is written first, then the stored id is re-read so later
                // clicks compare against the new value.
                case "SaveScheme":
                    this.SetNextFilterSaveData();
                    this.getHasSelectNodeid();
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 按钮事件：对报表查询方案进行操作 
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            string key = e.Key.ToUpperInvariant();
            string strMessage = string.Empty;
            switch (key)
            {
                case "FBTNOK":
                    // A failed check shows all collected messages and cancels the OK. Only when
                    // validation passes is the checkbox state stored.
                    if (!this.OkValidate(out strMessage))
                    {
                        this.View.ShowMessage(strMessage, MessageBoxOptions.OK, "历史食品销量要货过滤表，过滤条件校验不通过！", MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    this.SetNextFilterSaveData();
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Reads the current user's rows from t_cd_FoodApplyGoodsFilter. With no row the id stays
        /// empty, and with several rows the first returned row wins.
        /// </summary>
        private void getHasSelectNodeid()
        {
            this.hasSelectNodeid = "";
            string selSql = string.Format("SELECT * FROM t_cd_FoodApplyGoodsFilter WHERE fuserid={0}", this.Context.UserId);
            DynamicObjectCollection objs = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, selSql);
            if (objs.Count == 0)
            {
                return;
            }
            this.hasSelectNodeid = objs[0]["FSCHEMEID"].ToString();
        }

        /// <summary>
        /// Persists the user's scheme choice, and does nothing when no node was clicked or the
        /// default node is selected.
        /// </summary>
        private void SetNextFilterSaveData()
        {
            if (String.IsNullOrEmpty(this.selectNodeid) || this.selectNodeid == this.defSelectNodeid)
            {
                return;
            }
            long userid = this.Context.UserId;
            // Ticked: all of the user's rows are deleted and one row with a new GUID is inserted,
            // so this path leaves the user a single row.
            if (((bool)(this.View.Model.GetValue("Fchkschememy"))) == true)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("DELETE  FROM t_cd_FoodApplyGoodsFilter WHERE FUSERID=@fuserid;");
                strSql.Append("INSERT  INTO t_cd_FoodApplyGoodsFilter (fid,FSCHEMEID,FUSERID) VALUES(NEWID(),@fschemeid,@fuserid);");

                SqlParam[] param = {
                        new SqlParam("@fschemeid",KDDbType.String,this.selectNodeid),
                        new SqlParam("@fuserid",KDDbType.Int64,userid)
                    };

                Kingdee.BOS.App.Data.DBUtils.Execute(this.Context, strSql.ToString(), param);
            }
            else
            {
                // Unticked: the row is deleted only if it holds the clicked scheme, so a different
                // stored scheme is kept.
                String sql = "DELETE  FROM t_cd_FoodApplyGoodsFilter WHERE FSCHEMEID=@fschemeid AND fuserid=@fuserid;";
                SqlParam[] delParam = {
                        new SqlParam("@fschemeid",KDDbType.String,this.selectNodeid),
                        new SqlParam("@fuserid",KDDbType.Int64,userid)
                    };
                Kingdee.BOS.App.Data.DBUtils.Execute(this.Context, sql, delParam);
            }
        }

        /// <summary>
        /// 过滤界面校验
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            // Every failure is collected rather than stopping at the first, so one message can
            // list both.
            bool result = true;
            StringBuilder errBuilder = new StringBuilder();

            if (selOrgId.Length == 0)
            {
                errBuilder.AppendLine(ResManager.LoadKDString("组织不可为空！", "016054000000428", SubSystemType.SCP));
                result = false;
            }

            // An empty or missing date defaults to now. If the begin date is left empty and the
            // end date is set to yesterday, begin becomes now, which is later than end, so
            // validation fails.
            DateTime beginDate = System.DateTime.Now;
            if (this.View.Model.GetValue("FBeginDate") != null &&
                this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0)
            {
                beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            }
            DateTime endDate = System.DateTime.Now;
            if (this.View.Model.GetValue("FEndDate") != null &&
                this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0)
            {
                endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            }
            // Equal dates pass; only a begin date after the end date fails.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                errBuilder.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期!", "004024030000919", SubSystemType.BASE));
                result = false;
            }

            errMsg = errBuilder.ToString();
            return result;
        }
    }
}
