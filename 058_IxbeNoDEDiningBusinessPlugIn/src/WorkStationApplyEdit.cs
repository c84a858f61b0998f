/*
 * Popup form opened from a work station list. When it is created, it builds its header and
 * "WSList" entry types from metadata at runtime. It then fills one row per work station read from
 * the parent list. On OK, the StationPara parameters of the station selected in the parent list
 * are copied into every ticked station, replacing or merging them according to that row's Append
 * flag. The changed stations are then saved together and the result is handed back to the parent.
 * MainView and SrcObject both read the parent view, so they only yield data when the parent is a
 * list.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.VerificationHelper;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 工作站应用表单标识
    /// </summary>
    [Description("工作站应用动态表单插件")]
    public class WorkStationApplyEdit: AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ButtonClickEventArgs e)
        {
            string key = e.Key.ToUpper();
            switch (key)
            {
                case "FBTNCANCEL":
                    this.View.Close();
                    return;
                case "FBTNOK":
                    // With no source station, the switch simply ends and the form stays open.
                    DynamicObject tagObj = this.SrcObject;
                    if (tagObj is null)
                        break;
                    // 当前对象的参数

                    var tagEntries = tagObj["StationPara"] as Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection;
                    // 目标实体

                    var srcEntries = (Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection)this.View.Model.DataObject["WSList"];

                    // This query is lazy. Count, the foreach and the save each re-run it, but the
                    // tuples refer to the same station objects, so the merged parameters are the
                    // ones saved. Item1 is the station, Item2 the Append flag and Item3 its
                    // parameter collection.
                    var wss = srcEntries.Where(obj => (bool)obj["Select"]).Select(obj =>
                    new Tuple<DynamicObject, bool, DynamicObjectCollection>(
                        obj["WorkStation"] as DynamicObject,
                        (bool)obj["Append"],
                        ((obj["WorkStation"] as DynamicObject)["StationPara"] as DynamicObjectCollection)
                        )
                    );
                    // If no row is ticked, the user gets a message and the form stays open.
                    if (wss.Count() < 1)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("请选择目标工作站。",
                            "016035000000026",
                            Kingdee.BOS.Resource.SubSystemType.FORM));
                        return;
                    }
                    foreach (var ws in wss)
                        Merge(ws.Item3, tagEntries, ws.Item2);
                    // All ticked stations are saved in one call, using the parent list's context
                    // and business info.
                    var res = BusinessDataServiceHelper.Save(
                        ((IDynamicFormView)this.MainView).Context,
                        this.MainView.BillBusinessInfo,
                        wss.Select(wsItem => wsItem.Item1).ToArray());
                    var result = res.OperateResult;
                    this.View.ReturnToParentWindow(result);
                    this.View.Close();
                    return;
            }
        }
        /// <summary>
        /// Without append, the target is cleared first, so it ends up a copy of the source. With
        /// append, target entries whose FParaCode_Id matches a source entry are removed before
        /// every source entry is added. For example, target codes {1,2} and source codes {2,3} give
        /// {1,2,3}, with code 2 taking the source value.
        /// </summary>
        private static void Merge(
           DynamicObjectCollection tagEntries,
           DynamicObjectCollection srcEntries,
           bool appnd = false)
        {
            if (!appnd)
                tagEntries.Clear();
            var toRemove = tagEntries.Join(
                srcEntries,
                tagEntry => (long)tagEntry["FParaCode_Id"],
                srcEntry => (long)srcEntry["FParaCode_Id"],
                (tagEntry, srcEntry) => { return tagEntry; }
                ).ToArray();
            foreach (var item in toRemove)
                tagEntries.Remove(item);
            DynamicObject newEntry = null;
            foreach (var item in srcEntries)
            {
                // Each copy is a new object of the source entry's type and carries only the code
                // and value.
                newEntry = new DynamicObject(item.DynamicObjectType);
                newEntry["FParaCode_Id"] = item["FParaCode_Id"];
                newEntry["FParaValue"] = item["FParaValue"];
                tagEntries.Add(newEntry);
            }
        }
        /// <summary>
        /// 父窗口交互接口
        /// </summary>
        private IListView MainView
        {
            get
            {
                // Null when the parent is not a list view.
                return View.ParentFormView as IListView;
            }
        }
        /// <summary>
        /// 当前选中的工作站对象
        /// </summary>
        private DynamicObject SrcObject
        {
            get
            {
                return this.MainView == null
                    ? null
                    : this.GetSingleSelItem(this.MainView);
            }
        }
        /// <summary>
        /// 根据分录对象创建新对象
        /// </summary>
        /// <param name="e"></param>
        public override void CreateNewData(BizDataEventArgs e)
        {
            // The entry type is registered as the "WSList" collection on the built header type,
            // which is what lets ButtonClick read DataObject["WSList"].
            var form = this.View.BusinessInfo.GetForm();

            var head = (HeadEntity)this.View.BusinessInfo.GetEntity(0);
            var headType = BusinessInfo.BuilderHeaderDataType(form, head);

            var entity = this.View.BusinessInfo.GetEntity("FWSList");
            var entryType = BusinessInfo.BuilderEntryDataType(entity);
            entity.DynamicObjectType = entryType;
            entity.DynamicProperty = headType.RegisterCollectionProperty(
                "WSList",
                entity.DynamicObjectType);

            var newEntry = new DynamicObject(headType);
            e.BizDataObject = newEntry;
            // The collection starts empty on the new object and is filled in place.
            var autos = (DynamicObjectCollection)entity.DynamicProperty.GetValue(newEntry);
            RefreshData(autos, entity);
        }
        private void RefreshData(DynamicObjectCollection heads, Kingdee.BOS.Core.Metadata.EntityElement.Entity entity)
        {
            if (this.MainView != null)
            {
                // Only the first selected id of the parent list is used. Each returned row becomes
                // one entry holding its organization, id and the station object itself.
                var selectedRows = this.GetDealWithObjs(this.MainView, this.GetSelectedIds(this.MainView)[0].ToString());
                int cnt = selectedRows.Count();
                for (var i = 0; i < cnt; i++)
                {
                    var head = new DynamicObject(entity.DynamicObjectType);
                    head["OrgId"] = selectedRows[i]["UseOrgId_Id"];
                    head["WorkStation_Id"] = selectedRows[i]["Id"];
                    head["WorkStation"] = selectedRows[i];
                    heads.Add(head);
                }
            }
        }


    }
}
