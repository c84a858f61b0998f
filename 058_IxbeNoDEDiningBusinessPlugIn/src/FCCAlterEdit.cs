/*
 * Loads the cost-card rows selected by the calling view into a tree entry grid, locks each card
 * through network control for the Edit operation, and sends the edited rows to a server-side
 * update task. InitData drives loading: it fetches rows through GetBomData, groups them by card
 * Id, requests locks with StartNetworkCtrl, drops cards whose lock failed once ShowNetworkCtrl has
 * reported them, and rebuilds the grid in BindChildEntitys. The fields networkCtrlResults,
 * resultBomDict and groupBomItem are set by InitData and read by later handlers, and resultBomDict
 * must exist before ShowNetworkCtrl runs. StopNetworkCtrl releases the locks on refresh, on close,
 * on any non-OK button and from the update task's callback. DataChanged moves the order switch
 * within a root row and its children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.NetworkCtrl;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.MFG;
using IxbeNo.Core.MFG.EntityHelper;
using IxbeNo.Core.MFG.Utils;
using IxbeNo.DE.TALNOVEL.ServiceHelper;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 成本卡批量修改
    /// </summary>
    public class FCCAlterEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 网控对象集合
        /// </summary>
        protected List<NetworkCtrlResult> networkCtrlResults = new List<NetworkCtrlResult>();
        /// <summary>
        /// Maps each card Id to its group of rows. It is built from all fetched cards before
        /// locked-out ones are removed, so ShowNetworkCtrl can still name the cards whose lock
        /// failed.
        /// </summary>
        private Dictionary<long, IGrouping<long, DynamicObject>> resultBomDict;
        /// <summary>
        /// 格式化后的物料清单物料实体
        /// </summary>
        private List<IGrouping<long, DynamicObject>> groupBomItem;
        /// <summary>
        /// 根分录包括子项所有分录ids
        /// </summary>
        private List<string> mainItemRowIds = new List<string>();
        /// <summary>
        /// 重写Onload事件，用于处理批量修改逻辑
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // 获取物料清单数据
            InitData();
        }

        private void InitData()
        {
            // EntityType and KeysList are read from the parameters passed by the opening view, and
            // KeysList holds the selected card Ids; either may be null, and it is handed to
            // GetBomData unchanged.
            var entityType = MFGBillUtil.GetParam(this.View, "EntityType", (string)null);
            var bomIds = MFGBillUtil.GetParam(this.View, "KeysList", (List<long>)null);
            var bomData = this.GetBomData(bomIds, entityType);
            // When no rows come back, the grid is emptied and refreshed and no locks are
            // requested, so a refresh that finds nothing leaves no stale rows.
            if (ListUtils.IsEmpty(bomData))
            {
                var entryRow = this.Model.BillBusinessInfo.GetEntryEntity("FSubEntity");
                var details = this.Model.GetEntityDataObject(entryRow);
                details.Clear();
                this.View.UpdateView("FSubEntity");
                return;
            }
            // 获取物料清单 Ids
            List<long> bomIdLists = bomData.Select(o => o.GetDynamicValue<long>("Id", 0)).Distinct().ToList();

            // 写入物料信息，数据格式化
            this.groupBomItem = bomData.GroupBy(x => x.GetDynamicValue<long>("Id", 0)).ToList();
            // Group keys are distinct, so ToDictionary cannot meet a duplicate key here.
            this.resultBomDict = this.groupBomItem.ToDictionary(k => k.Key);
            // 网控物料清单
            this.networkCtrlResults = this.StartNetworkCtrl(bomIdLists, "Edit");
            // 批量写入数据
            var unSuccessBomIds = new List<long>();
            // Cards whose lock could not be started are collected into unSuccessBomIds and
            // reported to the user as warnings.
            this.ShowNetworkCtrl(this.networkCtrlResults, ref unSuccessBomIds);
            if (!ListUtils.IsEmpty(unSuccessBomIds))
            {
                // Locked-out cards are removed from the groups to bind. The user therefore edits
                // only cards this form holds a lock on, or every card when no network-control
                // object is configured and the result list is empty.
                this.groupBomItem = this.groupBomItem.Where(k => !unSuccessBomIds.Contains(k.Key)).ToList();
            }
            this.BindChildEntitys();
        }

        /// <summary>
        /// 重写EntryBarItemClick事件，用于处理批量修改逻辑
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            //重新分配按钮(刷新) 
            if (e.BarItemKey == "tbRefresh")
            {
                // The previous load's locks are committed first, because InitData replaces
                // networkCtrlResults and the old results would no longer be reachable through the
                // field.
                this.StopNetworkCtrl();
                // 获取物料清单数据
                this.InitData();
            }
        }
        /// <summary>
        /// 数据状态变更事件用于处理批量修改逻辑
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key)
            {
                case "FOrderGoods":

                    // 1、获取或拆分组序号的系统默认尺寸，将开关打开，其余系统默认尺寸开关关闭
                    var dynamicRows = this.View.Model.DataObject["SubEntity"] as DynamicObjectCollection;
                    // 根分录rowId标识
                    var rowId = dynamicRows[e.Row].GetDynamicValue<string>("subRowId", (string)null);
                    // A root row is found by its own subRowId, and a child row points to its root
                    // through parentRowId.
                    var parentRowId = dynamicRows[e.Row].GetDynamicValue<string>("parentRowId", (string)null);
                    IEnumerable<DynamicObject> rows;
                    // MATERIALTYPE "1" marks a root row. Both branches give the same set: the root
                    // row plus every row whose parentRowId equals the root's subRowId.
                    if (dynamicRows[e.Row].GetDynamicValue<string>("MATERIALTYPE", (string)null) == "1")
                    {
                        // 根分录 子项为获取拆分组序号  rows为根分录与根分录对应的子分录
                        rows = dynamicRows.Where(p => p.GetDynamicValue<string>("subRowId", (string)null) == rowId || p.GetDynamicValue<string>("parentRowId", (string)null) == rowId);
                    }
                    else
                    {
                        // 子分录  rows为根分录与根分录对应的子分录
                        rows = dynamicRows.Where(p => p.GetDynamicValue<string>("subRowId", (string)null) == parentRowId || p.GetDynamicValue<string>("parentRowId", (string)null) == parentRowId);
                    }
                    var versionCard = (DynamicObject)null;
                    var cardIndex = -1;
                    var lastCardRow = rows.Where(p => (p.GetDynamicValue<string>("MATERIALTYPE", (string)null) == "1"));
                    if (lastCardRow.Count() > 0)
                    {
                        versionCard = lastCardRow.First();
                        // Seq is one-based and grid rows are zero-based, so a root row with Seq 3
                        // gives cardIndex 2.
                        cardIndex = Convert.ToInt32(versionCard["Seq"]) - 1;
                    }
                    // 需要取消对应的系统卡片为系统卡片状态
                    int cancelCardIndex = -1;
                    // When the switch is turned on, every other row in the set that is still on is
                    // turned off. The Seq check skips the edited row, whose Seq equals e.Row + 1.
                    if (Convert.ToBoolean(e.NewValue))
                    {
                        var isOpenRows = rows.Where(p => p.GetDynamicValue<bool>("OrderGoods", false) && p.GetDynamicValue<int>("Seq", 0) != e.Row + 1);
                        foreach (var isOpenRow in isOpenRows)
                        {
                            //将当前已经开关的系统卡片开关关闭
                            isOpenRow["OrderGoods"] = false;
                            // cancelCardIndex keeps the index of the last row turned off in this
                            // loop.
                            cancelCardIndex = Convert.ToInt32(isOpenRow["Seq"]) - 1;
                        }
                    }
                    else
                    {
                        // 开关关闭需要将版本卡片设置为默认系统卡片值
                        if (versionCard != null)
                        {
                            // 版本卡片设置为订货版本值
                            versionCard["OrderGoods"] = true;
                            // Turning a row off hands the switch back to the root row. If the
                            // edited row is the root itself, it is turned back on and
                            // cancelCardIndex equals e.Row, so it is refreshed only once below.
                            cancelCardIndex = cardIndex;
                        }
                    }
                    // 刷新当前显示系统版本为订货版本
                    this.View.UpdateView("FSubEntity", e.Row);
                    // 刷新取消开关控件为非订货版本状态。
                    if (cancelCardIndex != e.Row && cancelCardIndex != -1)
                    {
                        // Refreshes the row whose switch was changed in code. It is skipped when
                        // that row is the edited one, already refreshed above, or when no row
                        // changed.
                        this.View.UpdateView("FSubEntity", cancelCardIndex);
                    }
                    // 展开订货版本
                    if (cardIndex != -1)
                    {
                        // Expands the root row so its children are visible; nothing is expanded
                        // when the set has no root row.
                        this.View.GetControl<Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.TreeEntryGrid>("FSubEntity").ExpandedRow(cardIndex);
                    }

                    break;
            }
        }
        /// <summary>
        /// 开网控方法
        /// </summary>
        /// <param name="bomIds"></param>
        /// <param name="OperationNumber"></param>
        protected List<NetworkCtrlResult> StartNetworkCtrl(List<long> bomIds, string OperationNumber)
        {
            // Looks up the enabled network-control object for the cost-card form and the given
            // operation number. FirstOrDefault gives null when no such object is configured, and
            // then no lock is requested and an empty result list is returned.
            var filter = string.Format(" FMetaObjectID = '{0}' and FNumber = '{1}'  and ftype={2}  and FStart = '1'  ", "DE_TALNOVEL_FoodMaterialList", OperationNumber, 6);
            var netWorkCtrlObject = NetworkCtrlServiceHelper.GetNetCtrlList(this.Context, filter)
                .FirstOrDefault();
            if (netWorkCtrlObject == null)
            {
                return new List<NetworkCtrlResult>();
            }
            // 打开网控对象
            var rtList = new List<NetWorkRunTimeParam>();
            // One runtime parameter is built per card Id, with the Id as text in InterID.
            // ShowNetworkCtrl and StopNetworkCtrl later match results by this InterID.
            foreach (var bomId in bomIds)
            {
                var opType = new NetWorkRunTimeParam();
                //网控给予页面显示名称
                opType.BillName = new LocaleValue(ResManager.LoadKDString("成本卡批量修改", "016072000019131", SubSystemType.MFG, new object[0]), this.Context.UserLocale.LCID);
                opType.InterID = bomId.ToString();
                opType.OperationName = netWorkCtrlObject.NetCtrlName;
                rtList.Add(opType);
            }
            // All locks are requested in one batch. Each returned result carries StartSuccess and
            // Message, which ShowNetworkCtrl reads.
            var results = NetworkCtrlServiceHelper.BatchBeginNetCtrl(this.Context, netWorkCtrlObject, rtList, false);
            return results;

        }
        /// <summary>
        /// 展示网控结果
        /// </summary>
        /// <param name="networkCtrlResults"></param>
        /// <param name="unSuccessBomIds"></param>
        public virtual void ShowNetworkCtrl(List<NetworkCtrlResult> networkCtrlResults, ref List<long> unSuccessBomIds)
        {
            IGrouping<long, DynamicObject> bom = null;
            if (!ListUtils.IsEmpty(networkCtrlResults))
            {
                // Only results with StartSuccess false are reported, and an empty result list
                // reports nothing.
                var results = networkCtrlResults.Where(w => !w.StartSuccess).ToList();
                networkCtrlResults = networkCtrlResults.Except(results).ToList();

                var operationResult = new OperationResult();
                foreach (var item in results)
                {
                    var operateResult = new OperateResult();
                    // The display name is the number_Id of the first row in the card's group. When
                    // the Id is not in resultBomDict, the warning is shown without a name.
                    if (this.resultBomDict.TryGetValue(Convert.ToInt64(item.InterID), out bom))
                    {
                        operateResult.Name = bom.ToList().FirstOrDefault()["number_Id"].ToString();
                    }
                    // Each failed Id is added to the caller's list, and InitData uses that list to
                    // drop the card from the grid.
                    unSuccessBomIds.Add(Convert.ToInt64(item.InterID));
                    operateResult.Message = item.Message;
                    operateResult.SuccessStatus = false;
                    operateResult.PKValue = item.InterID;
                    operateResult.MessageType = MessageType.Warning;
                    operationResult.OperateResult.Add(operateResult);
                }
                if (operationResult != null && operationResult.OperateResult.Count > 0)
                {
                    // All failures are shown together in one operation-result dialog.
                    FormUtils.ShowOperationResult(this.View, operationResult, null);
                }
            }
        }
        /// <summary>
        /// 关闭网控方法
        /// </summary>
        /// <param name="pkIds"></param>
        protected void StopNetworkCtrl(IEnumerable<object> pkIds = null)
        {
            List<NetworkCtrlResult> networkCtrlResults;
            // When pkIds is given, only results whose InterID equals one of them are committed.
            // InterID is a string, so the ids must be passed as strings to match. When pkIds is
            // not given, every held result is committed.
            if (!ListUtils.IsEmpty(pkIds))
            {
                networkCtrlResults = this.networkCtrlResults.Where(o => pkIds.Contains(o.InterID)).ToList();
            }
            else
            {
                networkCtrlResults = this.networkCtrlResults;
            }
            NetworkCtrlServiceHelper.BatchCommitNetCtrl(this.Context, networkCtrlResults);
        }
        /// <summary>
        /// 关闭页面关闭网控方法
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            base.BeforeClosed(e);
            // Releases the card locks whenever the form closes, including closes not started by
            // the buttons.
            this.StopNetworkCtrl();
        }
        /// <summary>
        /// 重写按钮点击事件用于处理批量修改逻辑
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            //点击确定按钮
            if (StringUtils.EqualsIgnoreCase(e.Key, "FBTNOK"))
            {
                // 获取子分录清单
                var dynamicRows = this.View.Model.DataObject["SubEntity"] as DynamicObjectCollection;
                // With no rows, the OK click is cancelled and nothing is sent to the service.
                if (dynamicRows.Count() == 0)
                {
                    e.Cancel = true;
                    this.View.ShowMessage("没有数据变更，无需进行成本卡批量修改！");
                    return;
                }
                // 数据清单
                if (dynamicRows.Where(p => p.GetDynamicValue<decimal>("Numerator", 0) <= 0 || p.GetDynamicValue<decimal>("NetQty", 0) <= 0).Count() > 0)
                {
                    // A row is rejected when its gross quantity (Numerator) or its net quantity is
                    // zero or negative. The message lists the seq value of each such row, so rows
                    // 2 and 5 give "2,5".
                    var invalidSeqs = dynamicRows.Where(p => p.GetDynamicValue<decimal>("Numerator", 0) <= 0 || p.GetDynamicValue<decimal>("NetQty", 0) <= 0).Select(s => s.GetDynamicValue<long>("seq", 0)).ToList();
                    this.View.ShowMessage(string.Format("行{0}毛料数量和净料数量必须大于零！", string.Join(",", invalidSeqs)));
                    return;
                }
                // Exceptions thrown while building the task and opening the loading form are shown
                // as a message instead of propagating.
                try
                {
                    // 调用服务执行批量写入
                    var operationResult = new OperationResult();
                    var task = new TaskProxyItem();
                    // The parameters are passed by position to UpdateListData: the context, the
                    // edited rows, the task Id and a new, empty operation result.
                    List<object> paramList = new List<object>
                    {
                        this.Context,
                        dynamicRows,
                        task.TaskId,
                        operationResult,
                    };
                    task.Parameters = paramList.ToArray();
                    task.ClassName = "IxbeNo.DE.TALNOVEL.App.Core.FCCSubStitueService,IxbeNo.DE.TALNOVEL.App.Core";
                    task.MethodName = "UpdateListData";
                    task.ProgressQueryInterval = 1; //进度查询时间在一秒钟
                    task.Title = ResManager.LoadKDString("成本卡批量修改", "015072000019132", SubSystemType.MFG, new object[0]);
                    // The loading form runs the named server class and method and polls progress
                    // every second. The callback passed here commits the locks.
                    FormUtils.ShowLoadingForm(this.View, task, null, true, op => { this.StopNetworkCtrl(); });
                }
                catch (Exception ex)
                {
                    // 错误直接提示
                    this.View.ShowMessage(string.Format("更新异常！{0}", ex.Message));
                }
            }
            else
            {
                // Any other button releases the locks, closes this form and refreshes the parent
                // view.
                this.StopNetworkCtrl();
                this.View.Close();
                this.View.ParentFormView.Refresh();
            }

        }
        #region 表单绑定实体
        /// <summary>
        /// 格式化返回界面物料清单表头数据
        /// </summary>
        protected virtual void BindChildEntitys()
        {
            var childEntity = this.Model.BillBusinessInfo.GetEntryEntity("FSubEntity");
            // 开始初始化页面值
            this.Model.BeginIniti();
            // 物料实体不为空时写入
            if (!ListUtils.IsEmpty(this.groupBomItem))
            {
                // Existing rows are cleared so that each rebuild starts from an empty grid filled
                // only from groupBomItem.
                var details = this.Model.GetEntityDataObject(childEntity);
                // 清空数据
                details.Clear();
                // Groups are appended one after another, so the rows of one card stay next to each
                // other, and the loop below depends on that.
                foreach (var item in this.groupBomItem)
                {
                    var groupItems = item.ToList();
                    this.UpdateEntityData(groupItems, childEntity, ref details);
                }
                int lastRowIndex = 0;
                // The loop compares each row with the first row of the current card. For card ids
                // 10,10,10,20, rows 1 and 2 are cleared while lastRowIndex stays 0, and row 3
                // moves lastRowIndex to 3.
                for (int i = 1; i < details.Count(); i++)
                {
                    if (details[lastRowIndex]["BomId_Id"].Equals(details[i]["BomId_Id"]))
                    {
                        // Repeated rows of a card lose their food, amount, card Id and status, so
                        // only the first row of each card shows them. The field update service
                        // runs after the food value is cleared.
                        details[i]["FOODID_ID"] = 0;
                        details[i]["FFoodAmount"] = 0;
                        this.View.InvokeFieldUpdateService("FFoodId", i);
                        // Clearing BomId_Id on a repeated row does not disturb later comparisons,
                        // because lastRowIndex still points at the card's first row, which keeps
                        // its value.
                        details[i]["BomId_Id"] = 0;
                        details[i]["DOCUMENTSTATUS"] = "";
                        continue;
                    }
                    else
                    {
                        lastRowIndex = i;
                    }

                }

                // Loads the referenced base-data objects for the *_ID values just written, in one
                // call for all rows.
                DBServiceHelper.LoadReferenceObject(this.Context, details.ToArray(), childEntity.DynamicObjectType, false);
            }
            // EndIniti sits outside the if, so the initialization bracket is closed on both paths,
            // even when there are no groups.
            this.Model.EndIniti();

            this.View.UpdateView("FSubEntity");
        }
        /// <summary>
        /// 设置行分录行数据
        /// </summary>
        /// <param name="groupItems">物料明细主子项数据</param>
        /// <param name="entity">明细子项mdEntry</param>
        /// <param name="detailDataEntities">明细主子项表格数据</param>
        protected virtual void UpdateEntityData(List<DynamicObject> groupItems, Entity entity, ref DynamicObjectCollection detailDataEntities)
        {
            Dictionary<string, string> getNewRowId = new Dictionary<string, string>();
            // Each distinct non-blank PARENTROWID gets a fresh sequential GUID. Rebuilt rows
            // therefore get new row ids while children still point at their root.
            List<string> parentRowIdList = groupItems.Where(p => !string.IsNullOrWhiteSpace(p.GetDynamicValue<string>("PARENTROWID", null)))
                .Select(s => s.GetDynamicValue<string>("PARENTROWID", null)).Distinct().ToList();
            foreach (string parentRowId in parentRowIdList)
            {
                string newRowId = SequentialGuid.NewGuid().ToString();
                getNewRowId.Add(parentRowId, newRowId);
            }
            // 防止物料清单数据为空
            if (ListUtils.IsEmpty(groupItems))
            {
                return;
            }
            // seq starts at the current row count and is increased before use. With 3 rows already
            // present, the new rows get Seq 4, 5 and so on, which keeps Seq equal to grid index
            // plus one, as DataChanged expects.
            int seq = detailDataEntities.Count();
            // 解析明细子项物料清单数据
            foreach (var row in groupItems)
            {
                seq++;
                var detailData = new DynamicObject(entity.DynamicObjectType);

                detailData["FoodID_ID"] = row["FoodID_ID"];
                detailData["BomId_Id"] = row["Id"];
                detailData["DOCUMENTSTATUS"] = row["DOCUMENTSTATUS"];
                // Id and EntryId keep the card key and the entry key from the fetched row.
                detailData["Id"] = row["Id"];                   // 明细Id
                detailData["EntryId"] = row["FEntryId"];    // 明细子分录Id
                detailData["Seq"] = seq;
                detailData["MATERIALCHILDID_ID"] = row["MATERIALCHILDID_ID"];
                detailData["UNITID_ID"] = row["UNITID_ID"];                                                    // 单位
                detailData["NUMERATOR"] = row["NUMERATOR"];
                detailData["RATE"] = row["RATE"];
                detailData["NetQty"] = row["NetQty"];
                //订货系统要求如果开关打开必然属于订货系统
                detailData["OrderGoods"] = row["OrderGoods"].ToString() == "0" ? "false" : "true";
                detailData["FFoodAmount"] = row["FFOODAMOUNT"];

                string parentRowId = string.Empty;
                // A PARENTROWID found in the map is replaced by its new GUID. Blank or null values
                // are not in the map and are copied unchanged.
                if (getNewRowId.TryGetValue(Convert.ToString(row["PARENTROWID"]), out parentRowId))
                {
                    detailData["PARENTROWID"] = parentRowId;
                }
                else
                {
                    detailData["PARENTROWID"] = row["PARENTROWID"];
                }

                // A row whose SUBROWID is some row's PARENTROWID gets that same new GUID, which
                // links a root to its children. Any other row gets a fresh GUID of its own.
                if (getNewRowId.TryGetValue(Convert.ToString(row["SUBROWID"]), out parentRowId))
                {
                    detailData["SUBROWID"] = parentRowId;
                }
                else
                {
                    detailData["SUBROWID"] = SequentialGuid.NewGuid().ToString();
                }
                detailData["ROWEXPANDTYPE"] = row["ROWEXPANDTYPE"];
                detailData["REPLACEPRIORITY"] = row["REPLACEPRIORITY"];
                detailData["REPLACEGROUP"] = row["REPLACEGROUP"];
                detailData["MATERIALTYPE"] = row["MATERIALTYPE"];
                detailData["ISKEYITEM"] = row["ISKEYITEM"].ToString() == "0" ? "false" : "true";
                // 创建人/审核人
                detailData["CREATORID_ID"] = row["CREATORID_ID"];
                detailData["APPROVERID_ID"] = row["APPROVERID_ID"];
                detailDataEntities.Add(detailData);
            }
        }
        /// <summary>
        /// 获取成本卡批量修改卡片
        /// </summary>
        /// <param name="keysList"></param>
        /// <param name="entityType"></param>
        /// <returns></returns>
        protected virtual List<DynamicObject> GetBomData(List<long> keysList, string entityType)
        {
            // The returned rows must carry the columns read by InitData and UpdateEntityData, such
            // as Id, FEntryId, PARENTROWID, SUBROWID and number_Id.
            return FCCSubStitueServiceHelper.GetFoodCostCardData(this.Context, keysList, entityType);
        }
        #endregion
    }
}
