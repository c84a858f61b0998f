/*
 * Controls the New and Modify buttons of a grouping tree according to the selected node. The
 * parent form id is captured once in PreOpenForm and checked by each later handler. When the
 * parent is any other form, or cannot be found, the buttons are never touched. After data binding
 * both buttons start disabled, and each node click then enables at most one of them.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Enables New and Modify in a grouping tree only when its parent form is DE_TALNOVEL_POSFeelInfo.
    /// </summary>
    [Description("分组选择约束")]
    public class DEFormGroupSelect:AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// The two node ids treated as parent nodes; any other non-top node falls into the last
        /// case of TreeNodeClick.
        /// </summary>
        private static readonly string FEELID = "12568";     //页脚备注
        private static readonly string REQUIREMENTID = "12569";     //报餐要求
        private string grpFormName = string.Empty;

        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            // Reset first, so that a missing parent view leaves the name empty and turns the
            // button rules off.
            this.grpFormName = string.Empty;
            var View = this.GetParentFormView(e.Context, e.OpenParameter.ParentPageId);//获取树形面板容器
            if (View != null)
            {
                this.grpFormName = View.OpenParameter.FormId;
            }
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Three cases: a top node (blank id or "0") disables both buttons, one of the two
            // parent nodes allows only New, and any other node allows only Modify.
            if (this.grpFormName == "DE_TALNOVEL_POSFeelInfo")
            {
                if (this.IsTopNode(e))  //顶级节点勾选时
                {
                    View.GetControl<Button>("FNew").Enabled = false;    //禁用按钮
                    View.GetControl<Button>("FModify").Enabled = false; //禁用按钮
                }
                else if (this.IsParentNode(e))
                {
                    View.GetControl<Button>("FNew").Enabled = true;    //启用按钮
                    View.GetControl<Button>("FModify").Enabled = false; //禁用按钮
                }
                else
                {
                    View.GetControl<Button>("FNew").Enabled = false;    //禁用按钮
                    View.GetControl<Button>("FModify").Enabled = true; //启用按钮
                }
            }
        }
        private bool IsParentNode(TreeNodeArgs e)
        {
            return (e.NodeId == FEELID || e.NodeId == REQUIREMENTID);
        }

        private bool IsTopNode(TreeNodeArgs e)
        { 
            return (String.IsNullOrWhiteSpace(e.NodeId) || e.NodeId == "0");
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (this.grpFormName == "DE_TALNOVEL_POSFeelInfo")
            {
                View.GetControl<Button>("FNew").Enabled = false;    //禁用按钮
                View.GetControl<Button>("FModify").Enabled = false; //禁用按钮
            }
        }
       
    }
}
