/*
 * Hosts a list view and a bill view of the same custom food cost card form in two panels of this
 * form and relays commands between them. On initialization it turns its open parameters into a
 * string dictionary and opens both child forms with it, remembering their generated page ids.
 * Later custom events use those ids to load a chosen bill into the bill panel in view or edit
 * mode, or to close this container. The child forms must be opened before any such event arrives,
 * since the page ids are empty until then.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public class CustomFoodCostCardPanelList : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Filter text from the QueryFilter open parameter, forwarded unchanged to both child
        /// forms; empty when the parameter is absent.
        /// </summary>
        private string sFixFilter = "";
        /// <summary>
        /// 列表表单容器ID
        /// </summary>
        private string listFormPageId = "";
        /// <summary>
        /// 单据表单容器ID
        /// </summary>
        private string billFormPageId = "";


        private DynamicObjectCollection invalidentrys;
        private int queryMode;
        private int returnDataMode;
        private long qOrgId;

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            Object mode = this.View.OpenParameter.GetCustomParameter("QueryMode");
            Object NeedReturnData = this.View.OpenParameter.GetCustomParameter("NeedReturnData");
            Object pkValues = this.View.OpenParameter.GetCustomParameter("QueryFilter");
            Object odrId = this.View.OpenParameter.GetCustomParameter("OrgId");
            // Each open parameter is optional, and a missing one leaves its field at the default
            // of 0 or empty; a blank OrgId is also ignored. Example: opened with QueryMode 2 and
            // no OrgId, the child forms get QueryMode "2" and QueryOrgId "0".
            if (mode != null)
            {
                this.queryMode = Convert.ToInt32(mode);
            }
            if (NeedReturnData != null)
            {
                this.returnDataMode = Convert.ToInt32(NeedReturnData);
            }
            if (odrId != null && !String.IsNullOrWhiteSpace(odrId.ToString()))
            {
                this.qOrgId = Convert.ToInt64(odrId);
            }
            if (pkValues != null)
            {
                this.sFixFilter = pkValues.ToString();
            }
            Dictionary<string, string> param = new Dictionary<string, string>();
            //过滤
            param["QueryFilter"] = this.sFixFilter;
            //查询页面ID
            param["QueryPage"] = this.View.PageId;
            //是否需要返回数据
            param["NeedReturnData"] = this.returnDataMode.ToString();
            //过滤组织
            param["QueryOrgId"] = this.qOrgId.ToString();
            //查询模式
            param["QueryMode"] = this.queryMode.ToString();
            // The same dictionary feeds both child forms, so they receive identical query
            // settings.
            AddOnInvListForm(param);
        }

        public override void ListViewClick(ListViewClickArgs e)
        {
            base.ListViewClick(e);
        }
        /// <summary>界面与插件之间自定义事件与同步执行的方法(用于插件与插件、界面与插件之间互相传递参数使用) </summary>
        /// <param name="e"></param>
        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);
            // Event names compare case-insensitively; for the two bill events, the event argument
            // carries the bill's primary key.
            switch (e.EventName.ToUpper())
            {
                case "VIEWBILL":
                    ShowBillData(e.EventArgs,"VIEW");
                    break;
                case "MODIFYBILL":
                    ShowBillData(e.EventArgs,"MODIFY");
                    break;
                case "CLOSEWINDOWBYLIST":
                    this.View.Close();//关闭当前界面
                    ((IDynamicFormView)this.View.GetView(listFormPageId)).SendDynamicFormAction(this.View);//将该参数值传递到list面板中(用于列表面板中判断是否有没保存的分录数据)
                    break;
                default:
                    break;
            }
        }
        #region 开启右侧列表
        /// <summary>
        /// 打开右侧列表和详情界面
        /// </summary>
        /// <param name="dicParam">列表界面需要带到列表表单界面的参数（可选参数）</param>
        private void AddOnInvListForm(Dictionary<string, string> dicParam = null)
        {
            //打开列表
            DynamicFormShowParameter invListUI = new ListShowParameter();
            invListUI.FormId = "DE_FIN_CustomFoodCostCard";
            invListUI.OpenStyle.TagetKey = "FPanelList";//指定界面容器位置是否list界面里面的Panel界面
            invListUI.OpenStyle.ShowType = ShowType.Floating;//悬浮式窗口
            // A fresh GUID page id is stored so that CustomEvents can later find this list view
            // through GetView.
            this.listFormPageId = Guid.NewGuid().ToString();
            invListUI.PageId = listFormPageId;
            if (dicParam != null)
            {
                foreach (string key in dicParam.Keys)
                {
                    invListUI.CustomParams.Add(key, dicParam[key]);
                }
            }
            this.View.ShowForm(invListUI);
            //打开详情界面
            DynamicFormShowParameter invBillUI = new BillShowParameter();
            invBillUI.FormId = "DE_FIN_CustomFoodCostCard";//指定打开单据的billId
            invBillUI.OpenStyle.TagetKey = "FPanelBill";//指定界面容器位置是否list界面里面的Panel界面
            invBillUI.OpenStyle.ShowType = ShowType.Floating;//悬浮式窗口
            // Stored so that ShowBillData can reach the bill view and reload it.
            this.billFormPageId = Guid.NewGuid().ToString();
            invBillUI.PageId = this.billFormPageId;
            invBillUI.CustomParams.Add("IsFromStockQuery", "True");//用于在插件中判断是否从调拨查询界面打开
            invBillUI.CustomParams.Add("HideExitBarItem", "True");//用于隐藏退出按钮
            if (dicParam != null)
            {
                foreach (string key in dicParam.Keys)
                {
                    invBillUI.CustomParams.Add(key, dicParam[key]);
                }
            }
            this.View.ShowForm(invBillUI);
        }
        #endregion

        #region 展示数据
        /// <summary>
        /// 展示单据数据
        /// </summary>
        protected void ShowBillData(String paraString,String opType)
        {
            // The cast yields null if the bill panel is missing or not an IBillView; then nothing
            // happens, as it also does for a blank key.
            IBillView billView = this.View.GetView(this.billFormPageId) as IBillView;
            if (!String.IsNullOrWhiteSpace(paraString) && billView != null)
            {
                billView.OpenParameter.PkValue = paraString.Trim();
                // An opType other than VIEW or MODIFY leaves the status unchanged but still
                // reloads the bill with the new key.
                if (opType.ToUpper() == "VIEW")
                {
                    billView.OpenParameter.Status = OperationStatus.VIEW;
                }
                else if (opType.ToUpper() == "MODIFY")
                {
                    billView.OpenParameter.Status = OperationStatus.EDIT;
                }
                // Refresh reloads the bill from the primary key and status just set on its open
                // parameters, so both assignments must come before it.
                billView.Refresh();
                ((IDynamicFormView)this.View.GetView(listFormPageId)).SendDynamicFormAction(billView);//将当前点击行的信息传递到单据界面中用于执行更新操作
            }
        }
        #endregion
    }
}
