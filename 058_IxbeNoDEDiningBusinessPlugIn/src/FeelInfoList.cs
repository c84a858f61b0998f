/*
 * Drives the flavour list with its group tree: it enables and disables the group toolbar, deletes
 * groups, handles import data and publishes selected flavours to the merchant platform.
 * OnInitialize caches the first-level tree nodes. TreeNodeClick uses that cache to decide which
 * group buttons apply, and AfterBindData starts with all three disabled. The delete button's
 * default action is cancelled and replaced by DeleteNode, which asks for confirmation and then, in
 * one transaction, logs the group into POS_FeelKind_Del and deletes it. After a successful delete
 * it removes the node from the cached tree data and from the tree control. The publish button
 * sends the selected ids with a portal token and, on success, sets FHasSendPlatform to 1 for those
 * ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Resource;
using System.Data;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 口味列表插件
    /// </summary>
    [Description("餐饮口味维护列表插件")]
    public class FeelInfoList : AbstractListPlugIn
    {
        /// <summary>
        /// First-level group nodes read once at initialize; nodes added to the tree later are not
        /// in this list.
        /// </summary>
        private List<TreeNode> parentNodes;

        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);

            // The cast requires the web form view, and the tree data for node "0" is taken as the
            // set of first-level groups.
            this.parentNodes = ((Kingdee.BOS.Web.DynamicForm.DynamicWebFormView)this.View).GetTreeViewData("FGroupTreeView", "0");
        }

        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);

            var dictToolbarItems = new Dictionary<string, BarItemControl>();
            dictToolbarItems.Add("tbAddNewGroup", this.View.GetBarItem("FGroupToolbar", "tbAddNewGroup"));
            dictToolbarItems.Add("tbModify", this.View.GetBarItem("FGroupToolbar", "tbModify"));
            dictToolbarItems.Add("tbDelete", this.View.GetBarItem("FGroupToolbar", "tbDelete"));

            // The order of checks matters: root first, then first-level, and anything else counts
            // as a child group. For example, clicking a node whose id is in parentNodes enables
            // only add-group.
            if (IsTopNode(e))
            {
                dictToolbarItems["tbAddNewGroup"].Enabled = false;
                dictToolbarItems["tbModify"].Enabled = false;
                dictToolbarItems["tbDelete"].Enabled = false;
                return;
            }

            if (IsParentNode(e))
            {
                dictToolbarItems["tbAddNewGroup"].Enabled = true;
                dictToolbarItems["tbModify"].Enabled = false;
                dictToolbarItems["tbDelete"].Enabled = false;
                return;
            }
            dictToolbarItems["tbAddNewGroup"].Enabled = false;
            dictToolbarItems["tbModify"].Enabled = true;
            dictToolbarItems["tbDelete"].Enabled = true;
        }

        /// <summary>
        /// 判断是否是父节点
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool IsParentNode(TreeNodeArgs e)
        {
            return this.parentNodes.Exists(p => p.id == e.NodeId);
        }


        /// <summary>
        /// 判断是否是根节点
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool IsTopNode(TreeNodeArgs e)
        {
            // An empty or whitespace id is treated the same as the "0" root.
            return string.IsNullOrWhiteSpace(e.NodeId) || e.NodeId == "0";
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // Nothing is selected right after binding, so the group buttons stay off until
            // TreeNodeClick turns them on.
            View.GetBarItem("FGroupToolbar", "tbAddNewGroup").Enabled = false;
            View.GetBarItem("FGroupToolbar", "tbModify").Enabled = false;
            View.GetBarItem("FGroupToolbar", "tbDelete").Enabled = false;
        }

        public override void ToolBarItemClick(BarItemClickEventArgs e)
        {
            base.ToolBarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBDELETE":
                     // Cancelling stops the platform's own delete so that only DeleteNode's
                     // confirm-and-delete flow runs.
                     e.Cancel = true;
                     this.DeleteNode();
                    break;
            }
        }

        /// <summary>
        /// 当单击工具栏或菜单项按钮时触发
        /// </summary>
        /// <param name="e">BarItemClick事件数据，通过e.BarItemKey==被单击菜单项标识</param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                // The key is compared upper-cased, so the bar item's key may be in any case.
                case "TBSENDCUSTOMERPLATFORM"://发布到商户平台

                    this.SyncToPosOnline();

                    break;
            }
        }

        #region 删除组别
        public void DeleteNode()
        {
            #region 删除节点

            // The same model value is read again below as currGroupParentId; both names refer to
            // one id.
            object currGroupId = ((Kingdee.BOS.Core.List.ITreeListModel)this.View.Model).CurrGroupParentId;

            // CurrGroupParentId is taken as the Id of the group to delete.
            if (currGroupId == null)
            {
                View.ShowMessage(ResManager.LoadKDString("请选择有效的分组节点!", "002426030027346", SubSystemType.K3CLOUD, new object[0]), MessageBoxType.Notice);
                return;
            }
            // The form group is looked up by CurrGroupId only to get the group field, whose lookup
            // type and number/name properties are used to load and label the record.
            FormGroup currGroup = this.ListView.OpenParameter.FormMetaData.BusinessInfo.GetForm().GetFormGroup(((Kingdee.BOS.Core.List.ITreeListModel)Model).CurrGroupId);
            object currGroupParentId = ((Kingdee.BOS.Core.List.ITreeListModel)Model).CurrGroupParentId;
            Kingdee.BOS.Orm.OperateOption operateOption = Kingdee.BOS.Orm.OperateOption.Create();
            Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType groupObjectType = ((ILookUpField)currGroup.GroupField).RefFormDynamicObjectType;
            DynamicObject parentDyn = BusinessDataServiceHelper.LoadSingle(Context, currGroupParentId, groupObjectType, operateOption);

            // The label is built as "(number)name"; for example, number "3" and name "Sweet" give
            // "(3)Sweet" in the confirmation text.
            string currGroupName = string.Format("({0}){1}", parentDyn[((ILookUpField)currGroup.GroupField).NumberProperty.PropertyName],
                                                                    parentDyn[((ILookUpField)currGroup.GroupField).NameProperty.PropertyName]);
            View.ShowMessage(string.Format("您确认要删除分组{0}吗？", currGroupName), MessageBoxOptions.YesNo, delegate(MessageBoxResult result)
            {
                // Any answer other than Yes leaves everything untouched.
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }
                var vfromMetaData = MetaDataServiceHelper.GetFormMetaData(base.Context, "DE_TALNOVEL_POSFeelInfo");
                var vdeleteService = Kingdee.BOS.App.ServiceHelper.GetService<IDeleteService>();
                GroupField vgroup = vfromMetaData.BusinessInfo.GetField("FFeelKindEntry") as GroupField;
                object[] vPrimaryKeys = new object[] { currGroupId };
                // The log insert and the group delete share this Required scope, and Complete is
                // called only after a single successful result, so the log row is committed only
                // together with a successful delete.
                using (Kingdee.BOS.App.Data.KDTransactionScope trans = new Kingdee.BOS.App.Data.KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    try
                    {

                        //删除分组前插入 POS_FeelKind_Del
                        string sqlStr = string.Format(@"INSERT POS_FeelKind_Del(FGUIID,FID,FMODIFYDATE,FSHOPID) SELECT NEWID(), FID, GETDATE(), 1 FROM POS_FeelKind D WHERE D.FID = {0}", Convert.ToInt64(currGroupId));
                        // The id is converted to Int64 before it is formatted into the SQL, so a
                        // non-numeric id throws here and is caught below.
                        Kingdee.BOS.App.Data.DBUtils.Execute(base.Context, sqlStr);

                        OperateResultCollection deleteResults = vdeleteService.DeleteFormGroup(base.Context, vfromMetaData.BusinessInfo, vgroup.Id, vPrimaryKeys);
                        if (deleteResults != null)
                        {
                            // One result is expected for one key; any other count is shown as a
                            // batch result and the transaction is not completed.
                            if (deleteResults.Count == 1)
                            {
                                if (deleteResults[0].SuccessStatus)
                                {
                                    if (currGroupParentId != null)
                                    {
                                        //从首次打开分组树节点集中移除已删除的分组，用于防止删除后，添加同一分组树节点时，同一节点出现多次
                                        ((Kingdee.BOS.Core.List.ITreeListModel)Model).LoadedGroupNodes.RemoveAll((TreeNode n) => n.id == currGroupParentId.ToString());
                                        Dictionary<string, int> groupNodePosition = ((Kingdee.BOS.Core.List.ITreeListModel)Model).GroupNodePosition;
                                        if (groupNodePosition.ContainsKey(currGroupParentId.ToString()))
                                        {
                                            //将已经删除的节点从位置节点集中移除
                                            groupNodePosition.Remove(currGroupParentId.ToString());
                                        }
                                    }
                                    View.ShowMessage(deleteResults[0].Message, MessageBoxType.Notice);
                                    TreeView treeView = View.GetControl<TreeView>("FGroupTreeView");
                                    // The tree control is updated by hand because the list is not
                                    // reloaded after the delete.
                                    treeView.RemoveNode(currGroupId.ToString());
                                    trans.Complete();
                                }
                                else
                                {
                                    // On failure the platform's message is shown and the scope is
                                    // disposed without Complete.
                                    View.ShowErrMessage(deleteResults[0].Message, "", MessageBoxType.Notice);
                                    trans.Dispose();
                                }
                            }
                            else
                            {
                                View.ShowOperateResult(deleteResults, "BOS_BatchTips");
                                trans.Dispose();
                            }
                        }
                        else
                        {
                            trans.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the insert or the delete is reported, and the scope
                        // is ended without Complete.
                        View.ShowErrMessage(ex.Message, "", MessageBoxType.Notice);
                        trans.Dispose();
                    }

                }
            });
            #endregion
        }
        #endregion

        #region 禁止修改和新增系统基础组别
        public override void BeforeImportData(BeforeImportDataArgs e)
        {
            base.BeforeImportData(e);
            // Only the group sheet of the import, named by the table name below, is checked; other
            // sheets pass through.
            if (e.DataSource.Tables != null && e.DataSource.Tables.Count > 0)
            {
                foreach (DataTable item in e.DataSource.Tables)
                {
                    if (item.TableName == "单据头(FBillHead)Group")
                    {
                        foreach (DataRow row in item.Rows)
                        {
                            string fnumber = row["FNumber"].ToString();
                            if (fnumber != "1" || fnumber != "2")
                            {
                                // Throwing aborts the whole import and reports the row's number
                                // and its 2052 name column.
                                throw new Exception(string.Format("不允许新增口味组别{0}({1})", fnumber, row["FName#2052"]));
                            }
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 发布饭堂属性到商户平台
        /// </summary>
        private void SyncToPosOnline()
        {
            int[] selectedFeelKindIds = null;
            int selectedCount = 0;
            string op = string.Empty;

            //1.1校验并获取选中的饭堂属性
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // Primary keys are parsed as integers, so a key that is not numeric throws before
                // the selection count is known.
                selectedFeelKindIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                selectedCount = selectedFeelKindIds.Count();
            }

            // With no rows selected the warning is shown and nothing is sent.
            if(selectedCount == 0)
            {
                op = "请选择需发布到商户平台的营业设置！";
                this.View.ShowWarnningMessage(op);
                return;
            }

                     



            //2.1上传
            string warnningText = string.Empty;
            try
            {
                var platformParam = CommonServiceHelper.GetPlatformAccessParameter(Context);
                // warnningText is filled by reference and reused for every message below, so later
                // calls may append to what earlier ones wrote.
                var portalToken = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformParam, ref warnningText);
                // An empty token means the portal refused access; the text it gave is shown and
                // nothing is posted.
                if (string.IsNullOrWhiteSpace(portalToken))
                {
                    this.View.ShowErrMessage(warnningText);
                    return;
                }
                // The send flag is set only when the post reports success, so ids from a failed
                // post stay unflagged and can be sent again.
                if (YunDianTongPosOnlineServiceHelper.PostPosAttrToPosOnLine(this.Context, selectedFeelKindIds, portalToken, platformParam, ref warnningText))
                {
                    //更新营业设置已发送标志字段FHasSendPlatform = 1
                    this.UpdateSyncPlatformStatus(selectedFeelKindIds.ToList(), 1);
                    // Any warnings returned by the helper are appended to the success text.
                    this.View.ShowMessage(string.Concat("发布成功！", warnningText));
                }
                else
                {
                    this.View.ShowErrMessage(string.Concat("发布失败！", warnningText));
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in token fetch, post or flag update ends here; the flag
                // update may or may not have run by then.
                this.View.ShowErrMessage(string.Concat("发布异常！", ex.Message));
                return;
            }
        }

        /// <summary>
        /// 更新已发布到商户平台标识FHasSendPlatform 
        /// </summary>
        private void UpdateSyncPlatformStatus(List<int> feelIdList, int status)
        {
            // The ids are joined with commas into the IN list; for example, [5, 7] and status 1
            // give "UPDATE POS_Feels SET FHasSendPlatform = 1 WHERE FID IN (5,7)". An empty list
            // would produce "IN ()", but SyncToPosOnline only calls this with at least one id.
            string updateSql = string.Format(@"UPDATE POS_Feels SET FHasSendPlatform = {0} WHERE FID IN ({1})", status, string.Join(",", feelIdList));
            Kingdee.BOS.ServiceHelper.DBServiceHelper.Execute(this.Context, updateSql);
        }



    }
}
