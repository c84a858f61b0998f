/*
 * Runs a form that loads cost-card substitution rows, locks each cost card through network
 * control, shows the rows in the FSubEntity grid and sends the selected cost cards and
 * substitution groups to a background service. InitData queries with the shared option, groups
 * rows by cost-card Id, starts the locks, drops cost cards whose lock failed, then binds the grid.
 * The binding filters rows and fills mainItemRowIds, which DisableEntityRowByParam then reads, so
 * it must run after a load. Refresh, filter, OK and close all commit the stored locks through
 * StopNetworkCtrl before requerying, closing or finishing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.NetworkCtrl;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.MFG.EntityHelper;
using IxbeNo.Core.MFG.Utils;
using IxbeNo.DE.Core.TALNOVEL;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 成本卡替代关系批量设置界面插件。
    /// </summary>
    
    public class FCCBatchSubStitueEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 成本卡替代关系查询参数
        /// </summary>
        private FCCBatchSubStitueOption subStitueOption;
        /// <summary>
        /// 成本卡网控结果
        /// </summary>
        protected List<NetworkCtrlResult> networkCtrlResults = new List<NetworkCtrlResult>();
        /// <summary>
        /// 成本卡【父ID】：批量物料替代单据数据集合
        /// </summary>
        private Dictionary<long, IGrouping<long, DynamicObject>> resultReplaceBomDict;
        /// <summary>
        /// 成本卡批量替代子件数据
        /// </summary>
        private List<IGrouping<long, DynamicObject>> groupBatchReplaceBomItem;
        /// <summary>
        /// 用于界面过滤控制
        /// 主项物料行内码
        /// </summary>
        private List<string> mainItemRowIds = new List<string>();

        /// <summary>
        /// The first load takes the query option from the form parameters.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitData(false);
        }

        /// <summary>
        /// 初始化界面数据
        /// </summary>
        private void InitData(bool isFilter)
        {
            // A filter run passes true so that the option fields just written by the filter
            // callback are kept; re-reading the parameter would lose them.
            if (!isFilter)
            {
                subStitueOption = MFGBillUtil.GetParam<FCCBatchSubStitueOption>(this.View, "FCCBatchSubStitueOption", null);
            }
            //根据参数获取需要显示的成本卡替代关系的数据
            List<DynamicObject> rows = GetSubStitueBomData(subStitueOption);
            // Clearing the grid here stops rows from an earlier query from staying visible when
            // the new query returns nothing.
            if (ListUtils.IsEmpty(rows))//无数据  给单据体赋空数据，原因是要清空单据体
            {
                Entity targetEntity = Model.BillBusinessInfo.GetEntryEntity("FSubEntity");
                var detailDataEntities = Model.GetEntityDataObject(targetEntity);
                detailDataEntities.Clear();
                View.UpdateView("FSubEntity");
            }
            else
            {
                // Each group holds every component row of one cost card; for example, rows with Id
                // 10, 10 and 12 give two groups, keyed 10 and 12.
                groupBatchReplaceBomItem = rows.GroupBy(x => x.GetDynamicValue("Id", 0L)).ToList();
                // The dictionary lets ShowNetworkCtrl look up a cost card's rows from the InterID
                // of a failed lock.
                resultReplaceBomDict = groupBatchReplaceBomItem.ToDictionary(k => k.Key);
                // Distinct ids ensure each cost card is locked once, however many component rows
                // it has.
                List<long> bomIds = rows.Select(o => o.GetDynamicValue<long>("Id", 0L)).Distinct().ToList();
                // The results are kept in the field because StopNetworkCtrl later commits exactly
                // this list.
                networkCtrlResults = StartNetworkCtrl(bomIds, "Edit");

                //网控启动失败的成本卡从替代关系中移除
                List<long> unSuccessBomIds = new List<long>();
                // ShowNetworkCtrl appends to this list the id of every cost card whose lock did
                // not start.
                ShowNetworkCtrl(networkCtrlResults, ref unSuccessBomIds);

                // Only the grouped list is filtered; the dictionary keeps the failed cost cards,
                // but it is used only to name them in the warning.
                if (!ListUtils.IsEmpty(unSuccessBomIds))
                    groupBatchReplaceBomItem = groupBatchReplaceBomItem.Where(k => !unSuccessBomIds.Contains(k.Key)).ToList();
                BindChildEntitys();

            }
        }

        /// <summary>
        /// Runs after binding, so mainItemRowIds already holds the row ids that
        /// ModifyDataObjectByParam chose.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            DisableEntityRowByParam();
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Locks are committed before the requery because InitData overwrites
            // networkCtrlResults, which would otherwise drop the handles to the old locks.
            if (e.BarItemKey == "tbRefresh")
            {
                //停止批量成本卡替代关系管控，重新查询界面数据
                StopNetworkCtrl();
                // Passing false re-reads the option from the form parameters instead of using any
                // filter values.
                InitData(false);
                //根据参数判断是否限制行选择
                DisableEntityRowByParam();
            }
            if (e.BarItemKey == "tbFilter")
            {
                Entity targetEntity = Model.BillBusinessInfo.GetEntryEntity("FSubEntity");
                var detailDataEntities = Model.GetEntityDataObject(targetEntity);
                // With an empty grid there are no ids to offer the filter form, so the user is
                // told to refresh first.
                if (ListUtils.IsEmpty(detailDataEntities))
                {
                    this.View.ShowMessage("成本卡替代关系表体没有数据，无需过滤，请点击刷新操作");
                    return;
                }
                // Rows after the first of a cost card have BomId_Id and FoodId_Id set to 0 by
                // BindChildEntitys, so the zero check drops those blanks. These lists are not
                // deduplicated.
                List<long> bomIds = detailDataEntities.Where(w => !(Convert.ToInt64(w["BomId_Id"]) == 0)).Select(s => Convert.ToInt64(s["BomId_Id"])).ToList();
                List<long> foodIds = detailDataEntities.Where(w => !(Convert.ToInt64(w["FoodId_Id"]) == 0)).Select(s => Convert.ToInt64(s["FoodId_Id"])).ToList();
                List<long> creatorIds = detailDataEntities.Where(w => !(Convert.ToInt64(w["CreatorId_Id"]) == 0)).Select(s => Convert.ToInt64(s["CreatorId_Id"])).ToList();
                List<long> approverIds = detailDataEntities.Where(w => !(Convert.ToInt64(w["ApproverId_Id"]) == 0)).Select(s => Convert.ToInt64(s["ApproverId_Id"])).ToList();

                // The filter form receives the using organization and the ids now in the grid as a
                // single tuple parameter.
                Tuple<long, List<long>, List<long>, List<long>, List<long>> param = new Tuple<long, List<long>, List<long>, List<long>, List<long>>(subStitueOption.UseOrgId, bomIds, foodIds, creatorIds, approverIds);

                // The delegate runs when the filter form returns; if its data is not a
                // FilterParameter, nothing changes.
                MFGBillUtil.ShowFilterForm(View, "JALMEREN_SubBatchSet", param, delegate (FormResult filterResult)
                {
                    if (filterResult.ReturnData is FilterParameter)
                    {
                        FilterParameter customParam = (filterResult.ReturnData as FilterParameter);
                        //成本卡
                        DynamicObjectCollection bomDyRows = customParam.CustomFilter.GetDynamicValue<DynamicObjectCollection>("BomId", null);
                        // Each condition overwrites the option only when a value was chosen; an
                        // empty selection leaves the option's existing value in place.
                        if (!ListUtils.IsEmpty(bomDyRows))
                        {
                            List<long> fbomIds = bomDyRows.GetDynamicObjectColumnValues<long>("BomId_Id");
                            subStitueOption.BomIds = fbomIds;
                        }
                        //创建起始日期
                        DateTime fbeginCreateDate = customParam.CustomFilter.GetDynamicValue<DateTime>("BeginCreateDate", default(DateTime));
                        // Unset dates come back as default(DateTime) from the GetDynamicValue call
                        // above.
                        if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(fbeginCreateDate))
                        {
                            subStitueOption.BeginCreateDate = fbeginCreateDate;
                        }
                        //创建结束日期
                        DateTime fendCreateDate = customParam.CustomFilter.GetDynamicValue<DateTime>("EndCreateDate", default(DateTime));
                        if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(fendCreateDate))
                        {
                            subStitueOption.EndCreateDate = fendCreateDate;
                        }
                        //创建人取过滤条件值
                        DynamicObjectCollection creatorDyRows = customParam.CustomFilter.GetDynamicValue<DynamicObjectCollection>("CreatorId", null);
                        if (!ListUtils.IsEmpty(creatorDyRows))
                        {
                            subStitueOption.CreatorIds = creatorDyRows.GetDynamicObjectColumnValues<long>("CreatorId_Id");
                        }
                        //审核人取过滤条件值
                        DynamicObjectCollection approverDyRows = customParam.CustomFilter.GetDynamicValue<DynamicObjectCollection>("ApproverId", null);
                        if (!ListUtils.IsEmpty(approverDyRows))
                        {
                            subStitueOption.ApproverIds = approverDyRows.GetDynamicObjectColumnValues<long>("ApproverId_Id");
                        }
                        //原物料
                        DynamicObject foodDyRow = customParam.CustomFilter.GetDynamicValue<DynamicObject>("FoodFrom", null);
                        // For the original and substitute material, the option stores the
                        // material's Number, not its Id.
                        if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(foodDyRow))
                        {
                            string foodIdFrom = foodDyRow.GetDynamicValue<string>("Number", null);
                            subStitueOption.FoodIdFrom = foodIdFrom;
                        }
                        //替代物料
                        DynamicObject foodDyRows = customParam.CustomFilter.GetDynamicValue<DynamicObject>("FoodTo", null);
                        if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(foodDyRows))
                        {
                            string foodIdTo = foodDyRows.GetDynamicValue<string>("Number", null);
                            subStitueOption.FoodIdTo = foodIdTo;
                        }

                        //停止批量成本卡替代关系管控，重新查询界面数据
                        StopNetworkCtrl();
                        // Passing true makes InitData use the option as just changed, not re-read
                        // it.
                        InitData(true);
                        //根据参数判断是否限制行选择
                        DisableEntityRowByParam();
                        //过滤后清空之前的过滤条件
                        subStitueOption.BomIds = new List<long>();
                        subStitueOption.FoodIdFrom = string.Empty;
                        subStitueOption.FoodIdTo = string.Empty;
                        subStitueOption.BeginCreateDate = DateTime.MinValue;
                        subStitueOption.EndCreateDate = DateTime.MinValue;
                        subStitueOption.CreatorIds = new List<long>();
                        subStitueOption.ApproverIds = new List<long>();

                    }
                }, "JALMEREN_SubBatchSetFilter");
            }

        }

        /// <summary>
        /// 批量成本卡替代关系编辑启动网控
        /// </summary>
        /// <param name="bomIds"></param>
        /// <param name="OperationNumber"></param>
        /// <returns></returns>
        protected List<NetworkCtrlResult> StartNetworkCtrl(List<long> bomIds, string OperationNumber)
        {
            // Looks up a started network-control definition for the cost-card metadata object and
            // the given operation number; type 6 is used as given.
            string strFilter = string.Format(" FMetaObjectID = '{0}' and FNumber = '{1}'  and ftype={2}  and FStart = '1'  ",
                 "DE_TALNOVEL_FoodMaterialList", OperationNumber, 6);

            // Only the first matching definition is used.
            NetworkCtrlObject networCtrl = NetworkCtrlServiceHelper.GetNetCtrlList(this.Context, strFilter).FirstOrDefault();
            // With no definition, no locks are taken and an empty list is returned, so
            // ShowNetworkCtrl reports nothing and every cost card stays in the grid.
            if (networCtrl == null)
            {
                return new List<NetworkCtrlResult>();
            }
            List<NetWorkRunTimeParam> netWorkRunTimeParams = new List<NetWorkRunTimeParam>();
            // One runtime entry is made per cost card, with its id as a string in InterID;
            // ShowNetworkCtrl converts it back to long.
            foreach (long bomId in bomIds)
            {
                NetWorkRunTimeParam netWorkRunTimeParam = new NetWorkRunTimeParam();
                netWorkRunTimeParam.BillName = new LocaleValue(ResManager.LoadKDString("成本卡替代关系批量设置", "016072000018131", SubSystemType.BASE), this.Context.UserLocale.LCID);
                netWorkRunTimeParam.InterID = bomId.ToString();
                // When no matching network control entry exists, the method has already
                // returned an empty result above.
                netWorkRunTimeParam.OperationName = networCtrl.NetCtrlName;
                netWorkRunTimeParams.Add(netWorkRunTimeParam);
            }
            // Each returned result carries StartSuccess and the InterID it was made for.
            List<NetworkCtrlResult> networkCtrlResults = NetworkCtrlServiceHelper.BatchBeginNetCtrl(this.Context, networCtrl, netWorkRunTimeParams, false);

            return networkCtrlResults;
        }

        /// <summary>
        /// Reports the results whose lock did not start and collects their cost-card ids for
        /// InitData to drop.
        /// </summary>
        public virtual void ShowNetworkCtrl(List<NetworkCtrlResult> networkCtrlResults, ref List<long> unSuccessBomIds)
        {
            IGrouping<long, DynamicObject> billGrouping = null;
            if (!ListUtils.IsEmpty(networkCtrlResults))
            {
                // Results with StartSuccess false are the cost cards that could not be locked.
                List<NetworkCtrlResult> failReplaceBomResults = networkCtrlResults.Where(w => !w.StartSuccess).ToList();//无法启动网控的结果集
                networkCtrlResults = networkCtrlResults.Except(failReplaceBomResults).ToList();
                IOperationResult showResult = new OperationResult();
                foreach (NetworkCtrlResult failResult in failReplaceBomResults)
                {
                    OperateResult operateResult = new OperateResult();
                    // The warning is named with the number_Id of the cost card's first row; if the
                    // id is not in the dictionary, the name is left unset.
                    if (resultReplaceBomDict.TryGetValue(Convert.ToInt64(failResult.InterID), out billGrouping))
                    {
                        operateResult.Name = billGrouping.ToList().FirstOrDefault()["number_Id"].ToString();
                    }
                    // The id is recorded whether or not a name was found, so the cost card is
                    // always removed from the grid.
                    unSuccessBomIds.Add(Convert.ToInt64(failResult.InterID));
                    operateResult.Message = failResult.Message;
                    operateResult.SuccessStatus = false;
                    operateResult.PKValue = failResult.InterID;
                    operateResult.MessageType = MessageType.Warning;

                    showResult.OperateResult.Add(operateResult);
                }

                // One summary dialog is shown, and only when at least one lock failed.
                if (showResult != null && showResult.OperateResult.Count > 0)
                {
                    FormUtils.ShowOperationResult(View, showResult);
                }
            }
        } 

        /// <summary>
        /// With pkIds, only results whose InterID equals one of them are committed; InterID holds a
        /// string, so callers must pass string ids to match. Every call in this form passes no
        /// argument and commits all stored results.
        /// </summary>
        protected void StopNetworkCtrl(IEnumerable<object> pkIds = null)
        {
            List<NetworkCtrlResult> oNetResultList = null;
            if (!ListUtils.IsEmpty(pkIds))
            {
                oNetResultList = networkCtrlResults.Where(o => pkIds.Contains(o.InterID)).ToList();
            }
            else
            {
                oNetResultList = networkCtrlResults;
            }
            // Committing ends the network-control sessions started by StartNetworkCtrl.
            NetworkCtrlServiceHelper.BatchCommitNetCtrl(this.Context, oNetResultList);
        }

        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            base.BeforeClosed(e);
            // Closing commits the locks so the cost cards are not left locked after the form is
            // gone.
            StopNetworkCtrl();
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // FBTNOK starts the batch update; any other button commits the locks and closes the
            // form.
            if (StringUtils.EqualsIgnoreCase(e.Key, "FBTNOK"))
            {
                #region 1-批量设置操作

                Dictionary<long, List<int>> items = GetSelectedItems();
                // Cancels and warns when no row is selected.
                if (items.Count == 0)
                {
                    e.Cancel = true;
                    View.ShowMessage("没有数据可进行成本卡替代关系批量设置！", MessageBoxType.Notice);
                    return;
                }

                //使用支持进度条的操作结果
                IOperationResult operationResult = new OperationResult();
                // The task's id is written to the option as ComputeId before the parameters are
                // packed, so the service receives it with the option.
                TaskProxyItem taskProxyItem = new TaskProxyItem();
                subStitueOption.ComputeId = taskProxyItem.TaskId;
                // These are passed positionally to the method named below, so their order matters.
                List<object> parameters = new List<object>
                {
                    this.Context, items, subStitueOption, operationResult
                };
                taskProxyItem.Parameters = parameters.ToArray();
                // The service class is named by an assembly-qualified string and resolved at run
                // time.
                taskProxyItem.ClassName = "IxbeNo.DE.TALNOVEL.App.Core.FCCSubStitueService,IxbeNo.DE.TALNOVEL.App.Core";
                taskProxyItem.MethodName = "UpdateListReplaceMaterial";
                // Sets how often the progress bar is refreshed.
                taskProxyItem.ProgressQueryInterval = 1;//设置进度条
                                                        //保存的过程信息
                taskProxyItem.Title = ResManager.LoadKDString("成本卡替代关系批量设置", "015072000018132", SubSystemType.BASE);
                // When the loading form finishes, the locks are committed; the form itself stays
                // open.
                FormUtils.ShowLoadingForm(this.View, taskProxyItem, null, true, op =>
                {
                    StopNetworkCtrl();
                });
                #endregion
            }
            else
            {
                //停止批量成本卡替代关系管控，后关闭界面
                StopNetworkCtrl();
                // Locks are committed first, so closing does not leave cost cards locked.
                View.Close();
            }
        }

        /// <summary>
        /// 获取选择数据
        /// </summary>
        protected Dictionary<long, List<int>> GetSelectedItems()
        {
            //获取选择行的主键键值对[成本卡Id，替代组]
            DynamicObjectCollection entityRows = View.Model.DataObject["SubEntity"] as DynamicObjectCollection;
            // Groups selected rows by Id into distinct replacement groups; rows (10, group 1),
            // (10, 1), (10, 2) and (12, 1) give {10: [1, 2], 12: [1]}. Grouping uses Id, not
            // BomId_Id, because BindChildEntitys clears BomId_Id on all but the first row of each
            // cost card.
            var items = entityRows.Where(p => p.GetDynamicValue<bool>("IsSelect", true)).GroupBy(x => x.GetDynamicValue<long>("Id", 0L))
                .ToDictionary(o => o.Key, o => o.ToList().Select(m => m.GetDynamicValue<int>("ReplaceGroup", 0)).Distinct().ToList());
            return items;
        }

        /// <summary>
        /// 绑定单据体数据
        /// </summary>
        protected virtual void BindChildEntitys()
        {
            // Rebuilds the grid from groupBatchReplaceBomItem, filters it by user parameters,
            // blanks repeated cost-card fields and loads referenced objects.
            Entity targetEntity = Model.BillBusinessInfo.GetEntryEntity("FSubEntity");
            //开始进行构造前的初始化工作
            Model.BeginIniti();
            if (!ListUtils.IsEmpty(groupBatchReplaceBomItem))
            {
                var detailDataEntities = Model.GetEntityDataObject(targetEntity);
                // The grid is emptied before the rows are rebuilt.
                detailDataEntities.Clear();
                //批量成本卡替代关系数据绑定
                foreach (var item in groupBatchReplaceBomItem)//成本卡
                {
                    List<DynamicObject> groupItems = item.ToList<DynamicObject>();
                    // Each cost card's rows are appended after the previous ones, so every cost
                    // card stays in one contiguous run.
                    UpdateEntityData(groupItems, targetEntity, ref detailDataEntities);
                }
                //根据参数 处理需要显示的数据
                ModifyDataObjectByParam(ref detailDataEntities);

                //相邻行成本卡相同时，只在首行显示成本卡信息
                int j = 0;
                // j points at the first row of the current run; for BomId_Id 10, 10, 10, 12, rows
                // 2 and 3 are blanked and row 4 becomes the new j. Only adjacent rows are
                // compared, so this depends on each cost card's rows being contiguous.
                for (int i = 1; i < detailDataEntities.Count(); i++)
                {
                    if (detailDataEntities[j]["BomId_Id"].Equals(detailDataEntities[i]["BomId_Id"]))
                    {
                        detailDataEntities[i]["FOODID_ID"] = 0;
                        detailDataEntities[i]["BomId_Id"] = 0;
                        detailDataEntities[i]["DOCUMENTSTATUS"] = "";

                    }
                    else
                    {
                        j = i;
                    }
                }
                // Loads the referenced objects for the rows' id fields so the grid can show them;
                // blanked ids of 0 get no reference.
                DBServiceHelper.LoadReferenceObject(this.Context, detailDataEntities.ToArray(), targetEntity.DynamicObjectType, false);
              
            }
            //结束子单据体的批量加载
            Model.EndIniti();
            View.UpdateView("FSubEntity");
        }

        /// <summary>
        /// 根据参数，更改动态对象集合
        /// </summary>
        protected virtual void ModifyDataObjectByParam(ref DynamicObjectCollection detailDataEntities)
        {
            // Main rows are those whose child material is in the option's main material list and
            // whose MATERIALTYPE equals 1.
            List<DynamicObject> mainMaterialRows = detailDataEntities.Where(p => subStitueOption.mainMaterialIdList.Contains(p.GetDynamicValue<long>("MATERIALCHILDID_ID", 0)) && p.GetDynamicValue<int>("MATERIALTYPE", 0) == 1).ToList();//主料
            // Both user parameters default to false when not set.
            bool ISShowAllReplace = MFGBillUtil.GetUserParam(View, "ISShowAllReplace", false);
            //主项物料是否显示所有相应替代料信息
            bool ISShowTheWholeBom = MFGBillUtil.GetUserParam(View, "ISShowTheWholeBom", false);
            List<DynamicObject> result = new List<DynamicObject>();
            //交集
            if (ISShowAllReplace)
            {
                // The list is rebuilt for this binding so ids from an earlier load do not carry
                // over.
                mainItemRowIds.Clear();
                foreach (var mainitem in mainMaterialRows)
                {
                    long materialId = mainitem.GetDynamicValue<long>("MATERIALCHILDID_ID", 0);
                    // First() throws if the option has no row for this material, so each main
                    // material must appear in MainReplaceMaterialRows.
                    DynamicObject subStitueMaterial = subStitueOption.MainReplaceMaterialRows.Where(p => p.GetDynamicValue<long>("MaterialID_Id", 0) == materialId).First();
                    // A main row is kept only when its NetQty and unit both equal the option's;
                    // with option NetQty 2 and unit 5, a row with 2 and 5 is kept and a row with 3
                    // and 5 is not.
                    if (mainitem.GetDynamicValue<decimal>("NetQty", 0) == subStitueMaterial.GetDynamicValue<decimal>("NetQty", 0)
                        && mainitem.GetDynamicValue<long>("UNITID_ID", 0) == subStitueMaterial.GetDynamicValue<long>("UnitID_Id", 0))
                    {
                        mainItemRowIds.Add(mainitem.GetDynamicObjectItemValue<string>("SUBROWID", null));
                    }
                }
                // Keeps every row of any cost card in which at least one row is a matched main row
                // or a child of one.
                if (ISShowTheWholeBom)//显示整个BOM
                {
                    //列出详细信息与上面的主项物料的子项行号或父项行号相等的数据
                    foreach (var item in detailDataEntities.GroupBy(g => Convert.ToInt64(g["Id"])))
                    {
                        if (item.Any(p => mainItemRowIds.Contains(p.GetDynamicValue<string>("SUBROWID", null)) || mainItemRowIds.Contains(p.GetDynamicValue<string>("PARENTROWID", null))))
                        {
                            result.AddRange(item.ToList());
                        }
                    }
                }
                else
                {
                    //获取数据，具体条件是与上述行号相同的数据
                    result = detailDataEntities.Where(p => mainItemRowIds.Contains(p.GetDynamicValue<string>("SUBROWID", null)) || mainItemRowIds.Contains(p.GetDynamicValue<string>("PARENTROWID", null))).ToList();
                }
               
                // The kept rows are the same objects that were in the collection, so clearing and
                // re-adding them leaves only the chosen rows, in their original order.
                detailDataEntities.Clear();
                //把数据添加到Model
                if (!ListUtils.IsEmpty(result))
                {
                    foreach (var item in result)
                    {
                        detailDataEntities.Add(item);
                    }
                }
            }
            else
            {
                // Without ISShowAllReplace, every main row counts, with no quantity or unit check.
                mainItemRowIds = mainMaterialRows.Select(s => s.GetDynamicObjectItemValue<string>("SUBROWID", null)).ToList();
                // When ISShowTheWholeBom is true in this branch, the collection is left as is and
                // all rows stay; rows outside the main items are disabled later.
                if (!ISShowTheWholeBom)
                {
                    result = detailDataEntities.Where(p => mainItemRowIds.Contains(p.GetDynamicValue<string>("SUBROWID", null)) || mainItemRowIds.Contains(p.GetDynamicValue<string>("PARENTROWID", null))).ToList();
                    detailDataEntities.Clear();
                    //把数据添加到Model
                    if (!ListUtils.IsEmpty(result))
                    {
                        foreach (var item in result)
                        {
                            detailDataEntities.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 控制行是否显示根据替代关系设置
        /// </summary>
        protected virtual void DisableEntityRowByParam()
        {
            // Returns when nothing was bound.
            if (ListUtils.IsEmpty(groupBatchReplaceBomItem))
            {
                return;
            }
            DynamicObject mainDyObj = View.Model.DataObject;
            DynamicObjectCollection entityRows = mainDyObj["SubEntity"] as DynamicObjectCollection;

            // A row stays selectable only if it is a main row or its parent is one; every other
            // row has FIsSelect disabled and redrawn.
            foreach (var item in entityRows)
            {
                if (!mainItemRowIds.Contains(item.GetDynamicValue<string>("SUBROWID", null))
                    && !mainItemRowIds.Contains(item.GetDynamicValue<string>("PARENTROWID", null)))
                {
                    MFGBillUtil.SetEnabled(View, "FIsSelect", item, false, "Disable");
                    View.UpdateView("FIsSelect");
                }
            }
        }

        /// <summary>
        /// 组织替代关系数据
        /// 【原物料-替代组-替代料】构建数据结构【替代关系单头-替代关系单体-替代组-替代料】
        /// </summary>
        /// <param name="groupItems"></param>
        /// <param name="entity"></param>
        /// <param name="detailDataEntities"></param>
        protected virtual void UpdateEntityData(List<DynamicObject> groupItems, Entity entity, ref DynamicObjectCollection detailDataEntities)
        {
            // Each distinct original PARENTROWID is mapped to a new GUID; a row whose SUBROWID is
            // that parent id gets the same GUID. If row A has SUBROWID p1 and row B has
            // PARENTROWID p1, both end up with the same new id, so the link survives renumbering.
            Dictionary<string, string> parentRowDict = new Dictionary<string, string>();
            List<string> parentRows = groupItems.Where(p => !string.IsNullOrWhiteSpace(p.GetDynamicValue<string>("PARENTROWID", null)))
                .Select(s => s.GetDynamicValue<string>("PARENTROWID", null)).Distinct().ToList();
            string rowId = string.Empty;
            foreach (var item in parentRows)
            {
                rowId = SequentialGuid.NewGuid().ToString();
                parentRowDict.Add(item, rowId);
            }

            // Returns without adding rows when the group is empty.
            if (ListUtils.IsEmpty(groupItems))
            {
                return;
            }
            else
            {
                // Seq continues from the rows already present, so numbering runs 1 to n across all
                // cost cards.
                int seq = detailDataEntities.Count;
                foreach (var dr in groupItems)
                {
                    seq++;
                    DynamicObject singleEntity = new DynamicObject(entity.DynamicObjectType);
                    singleEntity["FoodID_ID"] = dr["FoodID_ID"];
                    // The cost-card id goes into both BomId_Id and Id; Id is kept when
                    // BindChildEntitys blanks BomId_Id, so grouping by Id still works.
                    singleEntity["BomId_Id"] = dr["Id"];
                    singleEntity["DOCUMENTSTATUS"] = dr["DOCUMENTSTATUS"];
                    singleEntity["Id"] = dr["Id"];
                    singleEntity["Seq"] = seq;
                    singleEntity["MATERIALCHILDID_ID"] = dr["MATERIALCHILDID_ID"];
                    singleEntity["UNITID_ID"] = dr["UNITID_ID"];
                    singleEntity["NUMERATOR"] = dr["NUMERATOR"];
                    singleEntity["RATE"] = dr["RATE"];
                    singleEntity["NetQty"] = dr["NetQty"];
                    //替代时可以生成订货
                    singleEntity["OrderGoods"] = dr["OrderGoods"].ToString() == "0" ? "false" : "true";
                    string linkRow = string.Empty;
                    // Blank parent ids were never added to the dictionary, so those rows, and any
                    // others not found, keep their original PARENTROWID.
                    if (parentRowDict.TryGetValue(Convert.ToString(dr["PARENTROWID"]), out linkRow))//兼容父项为空的情况
                    {
                        singleEntity["PARENTROWID"] = linkRow;
                    }
                    else
                    {
                        singleEntity["PARENTROWID"] = dr["PARENTROWID"];
                    }
                    if (parentRowDict.TryGetValue(Convert.ToString(dr["SUBROWID"]), out linkRow))
                    {
                        singleEntity["SUBROWID"] = linkRow;
                    }
                    else
                    {
                        // A row that is no row's parent gets a fresh GUID, since no child needs to
                        // point at it.
                        singleEntity["SUBROWID"] = SequentialGuid.NewGuid().ToString();
                    }
                    singleEntity["ROWEXPANDTYPE"] = dr["ROWEXPANDTYPE"];
                    singleEntity["REPLACEPRIORITY"] = dr["REPLACEPRIORITY"];
                    singleEntity["REPLACEGROUP"] = dr["REPLACEGROUP"];
                    singleEntity["MATERIALTYPE"] = dr["MATERIALTYPE"];
                    //添加替代物料是否关键物料
                    singleEntity["ISKEYITEM"] = dr["ISKEYITEM"].ToString() == "0" ? "false" : "true";
                    singleEntity["CREATORID_ID"] = dr["CREATORID_ID"];
                    singleEntity["APPROVERID_ID"] = dr["APPROVERID_ID"];
                    detailDataEntities.Add(singleEntity);
                }
            }
        }

        /// <summary>
        /// 根据成本卡替代关系批量设置参数查询成本卡替代关系数据
        /// </summary>
        /// <param name="subStitueOption">查询条件</param>
        /// <returns>成本卡物料替代数据集合</returns>
        protected virtual List<DynamicObject> GetSubStitueBomData(FCCBatchSubStitueOption subStitueOption)
        {
            // Delegates the query to the service helper; subclasses can override this to supply
            // rows another way.
            return FCCSubStitueServiceHelper.GetSubStituteListResult(this.Context, subStitueOption);
        }

    }
}
