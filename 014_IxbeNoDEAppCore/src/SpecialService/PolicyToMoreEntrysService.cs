/*
 * Lets a user copy or remove a set of organizations, picked in the child grid of the focused
 * parent-entry row, across other parent-entry rows of the same bill. Both public methods first
 * check that at least one selected child row holds an organization and that the current parent
 * row's required field is filled. They then open the JALMEREN_UseToMoreMaterals form in a new tab,
 * passing the entry keys, field keys and selectDic. When that form returns a non-empty List<int>
 * of parent row seq values, a callback reads the child selection again and reloads those
 * organizations from ORG_Organizations. If any did not load, it stops with a warning naming them.
 * Otherwise the matching child rows drive either an insert (AddToAssignStore) or a removal
 * (DeleteToAssignOrg) on each chosen parent row, and the model is marked changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Bill;
using IxbeNo.DE.Contracts.SpecialService;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Resource;


namespace IxbeNo.DE.App.Core.SpecialService
{
    /// <summary>
    /// 子单据体适用于更多（调用界面）
    /// </summary>
    [Description("子单据体组织适用于更多单据体服务插件")]
    public class PolicyToMoreEntrysService : IPolicyToMoreEntrysService
    {
        /// <summary>
        /// 物料组织适用于更多（共享）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="view">view</param>
        /// <param name="entityKey">父单据体标识</param>
        /// <param name="subEntityKey">当前工作组织单据体标识</param>
        /// <param name="stroekey">仓库字段标识（供应商）</param>
        /// <param name="stroeOrm">仓库ID（供应商ID）</param>
        /// <param name="mainFieldKey">父单据体行中必录项字段标识</param>
        /// <param name="mainFieldOrm">父单据体行中必录项字段ID</param>
        /// <param name="mainFieldType">父单据体行中必录项字段类型</param>
        /// <param name="title">弹框标题</param>
        public void ShareStoreToMoreParentEntry(Context ctx, IBillView view, string entityKey, string subEntityKey, string stroekey, string stroeOrm, string mainFieldKey, string mainFieldOrm, string mainFieldType,
            Dictionary<string, string> selectDic, string title)
        {
            // Only selected rows whose stroekey field holds an object count, so selecting nothing
            // but blank child rows ends in the warning below.
            EntryGrid currentEntry = ((IDynamicFormView)view).GetControl<EntryGrid>(subEntityKey);
            int[] selectRows = currentEntry.GetSelectedRows();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < selectRows.Length; i++)
            {
                DynamicObject curRow = (DynamicObject)((IDynamicFormModel)view.Model).GetValue(stroekey, selectRows[i]);
                if (curRow != null)
                {
                    // The ID list only tests whether the selection is empty; it is not passed on,
                    // because the callback reads the selection again.
                    sb.Append(string.Format("{0},", curRow["ID"]));
                }
            }
            if (sb.Length == 0)
            {
                view.ShowWarnningMessage("请先选择组织！");
                return;
            }
            // The required field is read on the parent entry's current row; the title below uses
            // the same index plus one, so row index 2 fills the {0} slot of title with 3.
            object parEntryValue = ((IDynamicFormModel)view.Model).GetValue(mainFieldKey, ((IDynamicFormModel)view.Model).GetEntryCurrentRowIndex(entityKey));
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(parEntryValue))
            {
                view.ShowWarnningMessage("请先录入父单据体行必录项！");
                return;
            }
            BillShowParameter show = new BillShowParameter();
            show.FormId = "JALMEREN_UseToMoreMaterals";    //适用于多单据体标识需要同步调整
            show.Status = Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW;
            show.OpenStyle.ShowType = ShowType.MainNewTabPage;
            string showTitle = string.Format(title,(((IDynamicFormModel)view.Model).GetEntryCurrentRowIndex(entityKey)+1));
            show.CustomParams.Add("subTitle", showTitle);
            show.CustomParams.Add("ParEntrys", entityKey);                        //父单据体
            show.CustomParams.Add("ParMainFieldId", mainFieldKey);                //父单据体中的组织标识
            show.CustomParams.Add("ParMainFieldOrm", mainFieldOrm);               //父单据父单据体中的组织标识
            show.CustomParams.Add("ParMainIdFieldType", mainFieldType);         //父单据体中的组织类型
            // selectDic is passed through CustomComplexParams because it is a dictionary, while
            // every CustomParams entry above is a string.
            show.CustomComplexParams.Add("ParMainIdSelectDic", selectDic);
            ((IDynamicFormView)view).ShowForm(show, (result) =>
            {
                // Runs after the popup closes; returning nothing, or anything other than a
                // non-empty List<int>, leaves the bill unchanged.
                if (result.ReturnData != null)
                {
                    List<int> ParEntryIds = result.ReturnData as List<int>;
                    if (ParEntryIds != null && ParEntryIds.Count > 0)
                    {
                        // Only keys are forwarded; the child selection is read again inside, so it
                        // reflects the grid as it is when the popup returns.
                        BuildNewProperty(ctx, view, entityKey, subEntityKey, stroekey, stroeOrm, mainFieldOrm, ParEntryIds);
                    }
                }
            });
        }

        /// <summary>
        /// 构建新的单据体（存储）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="view">view</param>
        /// <param name="entityKey">父单据体标识</param>
        /// <param name="subEntityKey">当前工作组织单据体标识</param>
        /// <param name="stroekey">仓库字段标识（供应商）</param>
        /// <param name="stroeOrm">仓库ID（供应商ID）</param>
        /// <param name="mainFieldOrm">父单据父单据体行中必录项字段标识</param>
        /// <param name="needUpdateEntryList">勾选需要更新的单据体行</param>
        private void BuildNewProperty(Context ctx, IBillView view, string entityKey, string subEntityKey, string stroekey, string stroeOrm, string mainFieldOrm, List<int> needUpdateEntryList)
        {
            // Gathers the selected organizations a second time, now also mapping ID to Name for
            // the error text.
            EntryGrid currentEntry = ((IDynamicFormView)view).GetControl<EntryGrid>(subEntityKey);
            //所有仓库
            StringBuilder wareHouseSB = new StringBuilder();
            Dictionary<string, string> dicWarePlans = new Dictionary<string, string>();
            int[] selectRows = currentEntry.GetSelectedRows();
            //勾选仓库以及组装字典
            for (int i = 0; i < selectRows.Length; i++)
            {
                DynamicObject curRow = (DynamicObject)((IDynamicFormModel)view.Model).GetValue(stroekey, selectRows[i]);
                if (curRow != null)
                {
                    wareHouseSB.Append(string.Format("{0},", curRow["ID"]));
                    // Dictionary.Add throws if the same organization ID sits on two selected rows.
                    dicWarePlans.Add(ObjectUtils.GetString(curRow["ID"]), ObjectUtils.GetString(curRow["Name"]));
                }
            }
            string[] wareHouse = null;
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(wareHouseSB))
            {
                // Drops the trailing comma before splitting, so "101,102," becomes {"101","102"}.
                wareHouse = wareHouseSB.ToString(0, wareHouseSB.Length - 1).Split(',');
            }
            else
            {
                // Reached when no selected child row holds an organization at the time the popup
                // returns.
                view.ShowWarnningMessage("您选择的组织无法找到，请重新进入或刷新后再次选择!");
                return;
            }

            FormMetadata meta = FormMetaDataCache.GetCachedFormMetaData(ctx, "ORG_Organizations");
            // Loads the IDs through the organization form's metadata; any ID that fails to load
            // gives fewer objects than requested, which the next check detects.
            DynamicObject[] orgsObjs = BusinessDataServiceHelper.Load(ctx, wareHouse.ToArray(), meta.BusinessInfo.GetDynamicObjectType());
            if (orgsObjs != null && orgsObjs.Count() < wareHouse.Length)
            {
                string tempStr = string.Empty;

                // Collects the names of selected IDs absent from the loaded objects, each prefixed
                // by a comma; ReplaceFirst then strips the leading comma, so missing A and B read
                // "A,B".
                foreach (var wareh in dicWarePlans)
                {
                    bool hasFind = false;
                    foreach (var con in orgsObjs)
                    {
                        if (ObjectUtils.GetString(con["ID"]).Equals(wareh.Key))
                        {
                            hasFind = true;
                            break;
                        }
                    }
                    if (!hasFind)
                    {
                        tempStr += string.Format(",{0}", wareh.Value);

                    }
                }
                tempStr = StringUtils.ReplaceFirst(tempStr, ",", "");
                view.ShowWarnningMessage(string.Format("您选择的组织“{0}”不存在或被禁用,请刷新后重新选择！", tempStr));
                return;
            }

            EntryGrid mainEntry = ((IDynamicFormView)view).GetControl<EntryGrid>(entityKey);
            // The source rows come from the parent grid's focused row, taken straight from the
            // model's data object.
            int focusRow = mainEntry.GetFocusRowIndex();
            DynamicObject curEntry = ((DynamicObjectCollection)((IDynamicFormModel)view.Model).DataObject[entityKey])[focusRow];
            // complectStore is built with the child collection's item type so it can hold rows of
            // that child entity.
            DynamicObjectCollection complectStore = new DynamicObjectCollection(((DynamicObjectCollection)curEntry[subEntityKey]).DynamicCollectionItemPropertyType);
            DynamicObjectCollection props = (DynamicObjectCollection)((IDynamicFormModel)view.Model).DataObject[entityKey];
            foreach (var compl in orgsObjs)
            {
                // For each loaded organization, takes the first child row of the focused parent
                // row whose stroeOrm_Id matches its id; First throws if no row matches.
                DynamicObject dyComp = ((DynamicObjectCollection)curEntry[subEntityKey]).First(x => x[stroeOrm + "_Id"].ToString() == compl["id"].ToString());
                complectStore.Add(dyComp);
            }
            //等待共享前的所有仓库
            DynamicObjectCollection publicStore = complectStore;
            //所有父单据体
            foreach (var p in props)
            {
                // seq is compared with the numbers the popup returned; unlisted parent rows are
                // left alone. On the focused row every source organization already exists, so
                // nothing is added there.
                if (needUpdateEntryList.Contains(Convert.ToInt32(p["seq"])))
                {
                    AddToAssignStore(publicStore, p, mainFieldOrm, subEntityKey, stroeOrm);
                }
            }
            // The edit is flagged through DataChanged; unlike the delete path, no UpdateView call
            // follows here.
            view.Model.DataChanged = true;
            view.ShowMessage("选中的组织已成功应用到所选父单据体明细!", MessageBoxType.Notice);

        }

        /// <summary>
        /// 将当前单据体中存在但是公共存储中不存在的组织进行共享
        /// </summary>
        /// <param name="publicStore">共享存储</param>
        /// <param name="currentEntry">存储的当前行</param>
        /// <param name="mainFieldOrm">父单据体中组织ID</param>
        /// <param name="subEntityKey">当前工作组织单据体标识</param>
        /// <param name="stroeOrm">工作组织ID（供应商ID、单位换算率ID、仓库ID）</param>
        private void AddToAssignStore(DynamicObjectCollection publicStore, DynamicObject currentEntry, string mainFieldOrm, string subEntityKey, string stroeOrm)
        {
            // Parent rows whose mainFieldOrm value is empty are skipped, so organizations are
            // shared only into rows with that field filled.
            if (!ObjectUtils.IsNullOrEmpty(currentEntry[mainFieldOrm]))
            {
                DynamicObjectCollection storeList = (DynamicObjectCollection)currentEntry[subEntityKey];
                int countZero = 0;
                for (int i = storeList.Count-1; i >=0; i--)
                {
                    // Counts child rows whose id reads "0"; new rows are inserted ahead of the
                    // last countZero positions so those rows stay at the bottom.
                    if (storeList[i][stroeOrm + "_Id"].ToString().Equals("0"))
                    {
                        countZero++;
                    }
                }
                // Adds an organization only when no child row of this parent row already carries
                // the same id, so sharing the same set twice adds nothing the second time.
                foreach (var tempStore in publicStore)
                {
                    var filterPros = from x in storeList
                                         where x[stroeOrm + "_Id"].ToString() == tempStore[stroeOrm + "_Id"].ToString()
                                         select x;
                    if (ListUtils.IsEmpty(filterPros))
                    {
                        // The new row copies only the id and the reference object; the source
                        // row's other fields are not copied and keep the defaults of a fresh
                        // DynamicObject.
                        DynamicObject newField = new DynamicObject(tempStore.DynamicObjectType);
                        newField[stroeOrm + "_Id"] = tempStore[stroeOrm + "_Id"];
                        newField[stroeOrm] = tempStore[stroeOrm];
                        // With 5 rows of which 2 read "0", the first insert lands at index 3;
                        // countZero is not recounted, yet the next insert at Count 6 lands at
                        // index 4, still ahead of the last two rows.
                        storeList.Insert(storeList.Count- countZero, newField);
                    }
                }
            }
        }

        /// <summary>
        /// 物料组织批量删除（存储）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="view">view</param>
        /// <param name="entityKey">父单据体标识</param>
        /// <param name="subEntityKey">当前工作组织单据体标识</param>
        /// <param name="stroekey">仓库字段标识（供应商）</param>
        /// <param name="stroeOrm">仓库ID（供应商ID）</param>
        /// <param name="mainFieldKey">父单据体行中必录项字段标识</param>
        /// <param name="mainFieldOrm">父单据体行中必录项字段ID</param>
        /// <param name="mainFieldType">父单据体行中必录项字段类型</param>
        /// <param name="title">弹框标题</param>
        public void BatchDeleteStore(Context ctx, IBillView view, string entityKey, string subEntityKey, string stroekey, string stroeOrm, string mainFieldKey, string mainFieldOrm, string mainFieldType,
       Dictionary<string, string> selectDic, string title)
        {
            // Same checks and popup as the share method; only the callback differs, sending the
            // returned rows to BuildNewPropertyStore for removal.
            EntryGrid currentEntry = ((IDynamicFormView)view).GetControl<EntryGrid>(subEntityKey);
            int[] selectRows = currentEntry.GetSelectedRows();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < selectRows.Length; i++)
            {
                DynamicObject curRow = (DynamicObject)((IDynamicFormModel)view.Model).GetValue(stroekey, selectRows[i]);
                if (curRow != null)
                {
                    sb.Append(string.Format("{0},", curRow["ID"]));
                }
            }
            if (sb.Length == 0)
            {
                view.ShowWarnningMessage("请先选择组织！");
                return;
            }
            // As in the share method, the required field of the parent entry's current row must be
            // filled before the popup opens.
            object parEntryValue = ((IDynamicFormModel)view.Model).GetValue(mainFieldKey, ((IDynamicFormModel)view.Model).GetEntryCurrentRowIndex(entityKey));
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(parEntryValue))
            {
                view.ShowWarnningMessage("请先录入父单据体行必录项！");
                return;
            }
            BillShowParameter show = new BillShowParameter();
            show.FormId = "JALMEREN_UseToMoreMaterals";    //适用于多单据体标识需要同步调整
            show.Status = Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW;
            show.OpenStyle.ShowType = ShowType.MainNewTabPage;
            string showTitle = string.Format(title, (((IDynamicFormModel)view.Model).GetEntryCurrentRowIndex(entityKey) + 1));
            show.CustomParams.Add("subTitle", showTitle);
            show.CustomParams.Add("ParEntrys", entityKey);                        //父单据体
            show.CustomParams.Add("ParMainFieldId", mainFieldKey);                //父单据体中的组织标识
            show.CustomParams.Add("ParMainFieldOrm", mainFieldOrm);               //父单据父单据体中的组织标识
            show.CustomParams.Add("ParMainIdFieldType", mainFieldType);         //父单据体中的组织类型
            show.CustomComplexParams.Add("ParMainIdSelectDic", selectDic);
            ((IDynamicFormView)view).ShowForm(show, (result) =>
            {
                if (result.ReturnData != null)
                {
                    List<int> ParEntryIds = result.ReturnData as List<int>;
                    if (ParEntryIds != null && ParEntryIds.Count > 0)
                    {
                        // The returned list is passed on as is; BuildNewPropertyStore adds the
                        // current row to it before processing.
                        BuildNewPropertyStore(ctx, view, entityKey, subEntityKey, stroekey, stroeOrm, mainFieldOrm, ParEntryIds);
                    }
                }
            });
        }

        /// <summary>
        /// 构建新的单据体（存储）
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="view">view</param>
        /// <param name="entityKey">父单据体标识</param>
        /// <param name="subEntityKey">当前工作组织单据体标识</param>
        /// <param name="stroekey">仓库字段标识（供应商）</param>
        /// <param name="stroeOrm">仓库ID（供应商ID）</param>
        /// <param name="mainFieldOrm">父单据父单据体行中必录项字段标识</param>
        /// <param name="needUpdateEntryList">勾选需要更新的单据体行</param>
        private void BuildNewPropertyStore(Context ctx, IBillView view, string entityKey, string subEntityKey, string stroekey, string stroeOrm, string mainFieldOrm, List<int> needUpdateEntryList)
        {
            // Adds the current parent row's index plus one, matching seq numbering, so the
            // organizations are also removed from the source row; a duplicate entry does no harm
            // since the list is only tested with Contains.
            int parEntryIndex = ((IDynamicFormModel)view.Model).GetEntryCurrentRowIndex(entityKey) + 1;
            needUpdateEntryList.Add(parEntryIndex);

            EntryGrid currentEntry = ((IDynamicFormView)view).GetControl<EntryGrid>(subEntityKey);
            //所有仓库
            StringBuilder wareHouseSB = new StringBuilder();
            Dictionary<string, string> dicWarePlans = new Dictionary<string, string>();
            int[] selectRows = currentEntry.GetSelectedRows();
            //勾选仓库以及组装字典
            for (int i = 0; i < selectRows.Length; i++)
            {
                DynamicObject curRow = (DynamicObject)((IDynamicFormModel)view.Model).GetValue(stroekey, selectRows[i]);
                if (curRow != null)
                {
                    wareHouseSB.Append(string.Format("{0},", curRow["ID"]));
                    // As in the share path, a repeated organization ID among selected rows makes
                    // this Add throw.
                    dicWarePlans.Add(ObjectUtils.GetString(curRow["ID"]), ObjectUtils.GetString(curRow["Name"]));
                }
            }
            string[] wareHouse = null;
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(wareHouseSB))
            {
                // Trims the trailing comma, so "7,9," splits into {"7","9"}.
                wareHouse = wareHouseSB.ToString(0, wareHouseSB.Length - 1).Split(',');
            }
            else
            {
                view.ShowWarnningMessage("您选择的组织无法找到，请重新进入或刷新后再次选择!");
                return;
            }

            FormMetadata meta = FormMetaDataCache.GetCachedFormMetaData(ctx, "ORG_Organizations");
            DynamicObject[] orgsObjs = BusinessDataServiceHelper.Load(ctx, wareHouse.ToArray(), meta.BusinessInfo.GetDynamicObjectType());
            // Any selected organization that failed to load stops the whole deletion before any
            // parent row is touched.
            if (orgsObjs != null && orgsObjs.Count() < wareHouse.Length)
            {
                string tempStr = string.Empty;

                foreach (var wareh in dicWarePlans)
                {
                    bool hasFind = false;
                    foreach (var con in orgsObjs)
                    {
                        if (ObjectUtils.GetString(con["ID"]).Equals(wareh.Key))
                        {
                            hasFind = true;
                            break;
                        }
                    }
                    if (!hasFind)
                    {
                        tempStr += string.Format(",{0}", wareh.Value);

                    }
                }
                // Strips the comma that precedes the first missing name in the list.
                tempStr = StringUtils.ReplaceFirst(tempStr, ",", "");
                view.ShowWarnningMessage(string.Format("您选择的组织“{0}”不存在或被禁用,请刷新后重新选择！", tempStr));
                return;
            }

            EntryGrid mainEntry = ((IDynamicFormView)view).GetControl<EntryGrid>(entityKey);
            int focusRow = mainEntry.GetFocusRowIndex();
            DynamicObject curEntry = ((DynamicObjectCollection)((IDynamicFormModel)view.Model).DataObject[entityKey])[focusRow];
            DynamicObjectCollection complectStore = new DynamicObjectCollection(((DynamicObjectCollection)curEntry[subEntityKey]).DynamicCollectionItemPropertyType);
            DynamicObjectCollection props = (DynamicObjectCollection)((IDynamicFormModel)view.Model).DataObject[entityKey];
            foreach (var compl in orgsObjs)
            {
                // First throws if the focused parent row has no child row with this organization's
                // id.
                DynamicObject dyComp = ((DynamicObjectCollection)curEntry[subEntityKey]).First(x => x[stroeOrm+"_Id"].ToString() == compl["id"].ToString());
                complectStore.Add(dyComp);
            }
            //等待共享前的所有仓库
            DynamicObjectCollection publicStore = complectStore;
            //所有父单据体
            foreach (var p in props)
            {
                // Parent rows are processed in collection order; the focused row is included
                // through the seq added at the start.
                if (needUpdateEntryList.Contains(Convert.ToInt32(p["seq"])))
                {
                    DeleteToAssignOrg(publicStore, p, mainFieldOrm, subEntityKey, stroeOrm);
                }
            }

            // Refreshes the child entity so the removed rows no longer show in the grid.
            view.UpdateView(subEntityKey);
            view.Model.DataChanged = true;
            // The notice is loaded by ResManager.LoadKDString under a resource key, while the
            // share path uses a literal string.
            view.ShowMessage(ResManager.LoadKDString("选中的组织已成功在所选父单据体明细中删除！", "002014030030642", SubSystemType.SCM), MessageBoxType.Notice);
        }

        /// <summary>
        /// 将公共存储中的组织从当前单据体中删除
        /// </summary>
        /// <param name="publicStore">共享存储</param>
        /// <param name="currentEntry">存储的当前行</param>
        /// <param name="mainFieldOrm">父单据体中组织ID</param>
        /// <param name="subEntityKey">当前工作组织单据体标识</param>
        /// <param name="stroeOrm">工作组织ID（供应商ID、单位换算率ID、仓库ID）</param>
        private void DeleteToAssignOrg(DynamicObjectCollection publicStore, DynamicObject currentEntry, string mainFieldOrm, string subEntityKey, string stroeOrm)
        {
            // Parent rows with an empty mainFieldOrm are skipped, as when sharing.
            if (!ObjectUtils.IsNullOrEmpty(currentEntry[mainFieldOrm]))
            {
                DynamicObjectCollection storeList = (DynamicObjectCollection)currentEntry[subEntityKey];

                // Matches are collected first and removed afterwards, so the indexed loop never
                // walks a list that is shrinking.
                List<DynamicObject> willDelDy = new List<DynamicObject>();

                // Count is taken once; the list stays unchanged until the loop ends.
                int count = storeList.Count;

                for (int i = 0; i < count; i++)
                {
                    foreach (var tempStore in publicStore)
                    {
                        // Matching is by id string; with child rows A, B, C and publicStore
                        // holding only B, B is removed and A, C keep their order.
                        if (storeList[i][stroeOrm + "_Id"].ToString() == tempStore[stroeOrm + "_Id"].ToString())
                        {
                            willDelDy.Add(storeList[i]);
                        }
                    }
                }
                foreach (var del in willDelDy)
                {
                    storeList.Remove(del);
                }
            }
        }
    }
}
