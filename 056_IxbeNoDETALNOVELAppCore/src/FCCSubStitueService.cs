/*
 * Finds substitute schemes whose main items cover a set of materials, and queries and batch-edits
 * the material-list rows of the cards stored in POS_FoodMaterialDef and t_TALNOVEL_MaterialList.
 * The query methods return flat row sets or FID filter strings. The two batch methods,
 * UpdateListReplaceMaterial and UpdateListData, follow one path: load whole cards through the
 * DE_TALNOVEL_FoodMaterialList form metadata, edit them through one DynamicFormModelProxy inside
 * BeginIniti/EndIniti, renumber the rows, save them in one call, and report progress on a task
 * item. A main row (MATERIALTYPE 1) and its substitute rows (MATERIALTYPE 2) share a ReplaceGroup,
 * and each substitute points back to the main row's RowId through its parent row id. Quantities
 * are derived from a net quantity and a percentage rate, then converted between the base unit and
 * the row unit by the base-data unit conversion service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Core.DefaultValueService;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.Core.MFG;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.TALNOVEL;
using IxbeNo.DE.TALNOVEL.Contracts;
using IxbeNo.MFG.App;
using IxbeNo.MFG.Contracts;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// The service holds no fields; every method works only on its arguments, the Context and the
    /// database. Both public batch methods use the private row-editing helpers below and end with
    /// BomChItemsSort and a save.
    /// </summary>
    [Description("成本卡替代方案服务方法")]
    public class FCCSubStitueService : IFCCSubStitueService
    {
        /// <summary>
        /// Returns a filter of the form FID IN(...) naming every substitute scheme that has each id
        /// in vaildMainRowsIndexList among its main items, or an empty string when no scheme
        /// qualifies. The ids are compared with T1.FMaterialID, so they are material ids. Example:
        /// ids 10 and 20 keep a scheme whose main items are 10, 20 and 30, but drop one that has
        /// only 10.
        /// </summary>
        public string GetSubStituteFilter(Context ctx, DynamicObject subData, List<long> vaildMainRowsIndexList)
        {
            #region SQL
            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.AppendLine(" SELECT distinct T0.FID ");
            sqlBuilder.AppendLine(" FROM T_TALNOVEL_SUBSTITUTE T0 ");
            sqlBuilder.AppendLine(" INNER JOIN T_TALNOVEL_SUBSTITUTEMAINITEMS T1 ON T0.FID=T1.FID ");
            sqlBuilder.AppendLine(" WHERE 1=1 ");

            // The use-org condition is added only when material base data is not under the
            // SharedConManage policy. Under that policy, schemes of every organization qualify.
            var useOrgPolicy = AppServiceContext.GetService<ICommonService>().GetBaseDataPolicyType(ctx,"BD_MATERIAL");
            if (useOrgPolicy != Kingdee.BOS.Core.Enums.BOSEnums.Enu_BaseDataPolicyType.SharedConManage)
            {
                sqlBuilder.AppendLine(string.Format(" AND FUseOrgId={0} ",
                    subData.GetDynamicObjectItemValue<long>("UseOrgId_Id", 0)));
            }

            // Narrows the join to main-item rows of the listed materials. DISTINCT then collapses
            // the several joined rows one scheme can produce back to a single FID.
            sqlBuilder.AppendLine(string.Format(" AND T1.FMaterialID in ({0})",
                    string.Join(",", vaildMainRowsIndexList)));

            // Adds one EXISTS clause per id, so a scheme survives only if it has a main item for
            // every listed material. The IN clause alone would let a scheme through on any one of
            // them. Schemes with extra main items still pass.
            foreach (var item in vaildMainRowsIndexList)
            {
                sqlBuilder.AppendLine(
                    string.Format(
                        " AND EXISTS(SELECT 1 FROM T_TALNOVEL_SUBSTITUTEMAINITEMS TSM WHERE TSM.FID=T0.FID AND TSM.FMATERIALID = {0})",
                        item));
            }

            var queryRes = AppServiceContext.DbUtils.ExecuteDynamicObject(ctx, sqlBuilder.ToString());
            var fids = queryRes.Select(p => p.GetDynamicValue<long>("FID", 0)).ToList();
            // When nothing matches, an empty string comes back rather than a filter that selects
            // nothing, so the caller gets no FID condition at all.
            if (fids.Count > 0)
            {
                return string.Format("FID IN({0})", string.Join(",", fids));
            }

            return "";
            #endregion
        }

        /// <summary>
        /// Keeps only the schemes whose main items match mainItemsOd one for one: the same count,
        /// the same materials in the same order, and numerators in the same proportions.
        /// repMainItems holds main-item rows of several schemes keyed by FID. They are sorted by
        /// material and NetQty, and GroupBy keeps that order inside each group. mainItemsOd must
        /// therefore be ordered by material the same way for the positional compare to line up.
        /// </summary>
        private string GetFinalFilter(List<DynamicObject> mainItemsOd,
            DynamicObjectCollection repMainItems)
        {
            var outRepIds = new List<long>();
            var sortRows = repMainItems.OrderBy(mainItem => mainItem.GetDynamicObjectItemValue<long>("fmaterialid", 0))
                    .ThenBy(mainItem => mainItem.GetDynamicObjectItemValue<long>("NetQty", 0))
                    .ToList();
            var grps = sortRows.GroupBy(g => g.GetDynamicObjectItemValue<long>("FID", 0)).ToList();

            //过滤
            foreach (var item in grps)
            {
                // The count is checked first because IsQtyMatch indexes mainItemsOd by position in
                // the group; a larger group would run past the end of mainItemsOd.
                if (mainItemsOd.Count() != item.Count())
                {
                    outRepIds.Add(item.Key);
                    continue;
                }
                if (!IsQtyMatch(mainItemsOd, item))
                {
                    outRepIds.Add(item.Key);
                    continue;
                }

            }

            var validIds = grps.Where(w => !outRepIds.Contains(w.Key)).Select(s => s.Key).ToList();

            if (validIds.Count > 0)
            {
                return string.Format("FID IN({0})",
                    string.Join(",", validIds));
            }

            // When no scheme survives, the filter 1=0 selects nothing. This differs from
            // GetSubStituteFilter, which returns an empty string in that case.
            return " 1=0 ";
        }

        /// <summary>
        /// Walks the group and mainItemsOd in step, comparing MaterialID_Id with FMaterialID at
        /// each position, and the first mismatch ends the check. Only when every material lines up
        /// are the numerator proportions checked by QtyProportion.
        /// </summary>
        private bool IsQtyMatch(List<DynamicObject> mainItemsOd, IGrouping<long, DynamicObject> mainItemCount)
        {
            var isMatch = true;

            //物料匹配
            var i = 0;
            foreach (var item in mainItemCount)
            {
                if (mainItemsOd[i].GetDynamicObjectItemValue<long>("MaterialID_Id", 0) != item.GetDynamicObjectItemValue<long>("FMaterialID", 0))
                {
                    isMatch = false;
                    break;
                }
                i++;
            }
            if (isMatch)
            {
                isMatch = QtyProportion(mainItemsOd, mainItemCount);
            }

            return isMatch;
        }

        /// <summary>
        /// Compares the shape of two recipes rather than their size. At each position, it divides
        /// the first row's numerator by that row's numerator on both sides and requires the two
        /// quotients to agree to 10 decimal places. Example: mainItemsOd numerators 2 and 4 give 1
        /// and 0.5, and group FNumerator values 3 and 6 also give 1 and 0.5, so they match. Values
        /// 3 and 9 give 1 and 0.333..., so they fail.
        /// </summary>
        private bool QtyProportion(List<DynamicObject> mainItemsOd, IGrouping<long, DynamicObject> mainItemCount)
        {
            var isMatch = true;
            decimal doubleRepQty;
            decimal doubleRootRepQty = 0;
            var i = 0;
            foreach (var item in mainItemCount)
            {
                // A zero numerator in mainItemsOd means no match, which also keeps the division
                // below from dividing by zero on that side.
                if (mainItemsOd[i].GetDynamicObjectItemValue<decimal>("Numerator", 0) == 0)
                {
                    isMatch = false;
                    break;
                }
                doubleRepQty = mainItemsOd[0].GetDynamicObjectItemValue<decimal>("Numerator", 0) /
                               mainItemsOd[i].GetDynamicObjectItemValue<decimal>("Numerator", 0);

                doubleRootRepQty = mainItemCount.First().GetDynamicObjectItemValue<decimal>("FNumerator", 0) /
                                   item.GetDynamicObjectItemValue<decimal>("FNumerator", 0);

                // Both quotients are rounded to 10 places so that differences in the last digits
                // of decimal division, from different operands, do not break an otherwise equal
                // ratio.
                if ((decimal) Math.Round(doubleRepQty, 10).CompareTo(Math.Round(doubleRootRepQty, 10)) != 0)
                {
                    isMatch = false;
                    break;
                }
                i++;
            }

            return isMatch;
        }

        /// <summary>
        /// 获取替代方案列表结果集
        /// </summary>
        public List<DynamicObject> GetSubStituteListResult(Context ctx, FCCBatchSubStitueOption batchSubStitueOption)
        {

            // Builds one query that returns every material-list row (TT2) of each card passing the
            // filters in the inner subquery TT1. Each optional filter is added only when its
            // option is set, with its own parameter, so the SQL text and sqlParams grow together.
            List<SqlParam> sqlParams = new List<SqlParam>();
            #region SQL
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.AppendLine(" SELECT TT2.FSEQ AS SEQ, TT0.FID AS ID,TT0.FFOODID AS FOODID_ID,TT0.FNUMBER AS NUMBER_ID,L.FNAME AS NAME,TT0.FDOCUMENTSTATUS AS DOCUMENTSTATUS,TT0.FCREATORID AS CREATORID_ID,TT0.FAPPROVERID AS APPROVERID_ID, ");
            sqlBuilder.AppendLine(" TT2.FMATERIALID AS MATERIALCHILDID_ID,TT2.FUNITID AS UNITID_ID,TT2.FQTY AS NUMERATOR,TT2.FNetQty AS NetQty,TT2.FRATE AS RATE,TT2.FAUXPROPID AS AUXPROPID_ID,TT2.FOrderGoods AS OrderGoods, ");
            sqlBuilder.AppendLine(" TT2.FPARENTROWID AS PARENTROWID,TT2.FROWID AS SUBROWID,TT2.FREPLACEPOLICY AS REPLACEPOLICY,TT2.FREPLACEPRIORITY AS REPLACEPRIORITY, ");
            sqlBuilder.AppendLine(" TT2.FREPLACEGROUP AS REPLACEGROUP,TT2.FROWEXPANDTYPE AS ROWEXPANDTYPE, ");
            sqlBuilder.AppendLine(" TT2.FMATERIALTYPE as MATERIALTYPE,TT2.FISKEYITEM as ISKEYITEM ");
            sqlBuilder.AppendLine(" FROM  POS_FoodMaterialDef TT0 ");
            // When BomIds is given, the result is restricted to those cards. Distinct is applied
            // both to the cardinality hint and to the table parameter, so the two agree.
            if (!batchSubStitueOption.BomIds.IsEmpty())
            {
                sqlBuilder.AppendFormat(" INNER JOIN {0} TT ON TT0.FID=TT.FID ",
                    StringUtils.GetSqlWithCardinality(batchSubStitueOption.BomIds.Distinct().Count(), "@FID", 1))
                    .AppendLine();
                sqlParams.Add(new SqlParam("@FID", KDDbType.udt_inttable,
                    batchSubStitueOption.BomIds.Distinct().ToArray()));
            }

            // NAME comes from the localized table for the user's locale. The LEFT JOIN keeps cards
            // that have no name in that locale, with NAME null.
            sqlBuilder.AppendLine(" LEFT JOIN POS_FoodMaterialDef_L L ON TT0.FID=L.Fid and L.Flocaleid=@localId  ");

            // Subquery TT1 only decides which cards qualify. The outer query then returns all rows
            // of those cards, not just the rows that matched the filters.
            sqlBuilder.AppendLine(" INNER JOIN ( ");
            sqlBuilder.AppendLine(" SELECT DISTINCT T0.FID FROM POS_FoodMaterialDef T0 ");

            if (!batchSubStitueOption.CreatorIds.IsEmpty())
            {
                sqlBuilder.AppendFormat(" INNER JOIN {0} TCR ON T0.FCREATORID=TCR.FID ",
                    StringUtils.GetSqlWithCardinality(batchSubStitueOption.CreatorIds.Distinct().Count(), "@CreatorId",
                        1)).AppendLine();
                sqlParams.Add(new SqlParam("@CreatorId", KDDbType.udt_inttable,
                    batchSubStitueOption.CreatorIds.Distinct().ToArray()));
            }

            if (!batchSubStitueOption.ApproverIds.IsEmpty())
            {
                sqlBuilder.AppendFormat(" INNER JOIN {0} TAP ON T0.FAPPROVERID=TAP.FID ",
                    StringUtils.GetSqlWithCardinality(batchSubStitueOption.ApproverIds.Distinct().Count(), "@ApproverId",
                        1)).AppendLine();
                sqlParams.Add(new SqlParam("@ApproverId", KDDbType.udt_inttable,
                    batchSubStitueOption.ApproverIds.Distinct().ToArray()));
            }
            sqlBuilder.AppendLine(" INNER JOIN t_TALNOVEL_MaterialList T2 ON T0.FID=T2.FID ");

            // These conditions sit in the ON clause of an inner join, which filters the same as
            // WHERE. Only cards used by option.UseOrgId and created in that same organization
            // qualify.
            sqlBuilder.AppendLine(" AND T0.FUSEORGID=@userorgid AND T0.FCREATEORGID=T0.FUSEORGID ");

            // DateTime.MinValue marks an open bound at either end of the create-date range.
            if (batchSubStitueOption.BeginCreateDate != DateTime.MinValue)
            {
                sqlBuilder.AppendLine(" AND T0.FCREATEDATE>=@BeginCreateDate");
                sqlParams.Add(new SqlParam("@BeginCreateDate", KDDbType.DateTime,
                    batchSubStitueOption.BeginCreateDate));
            }

            if (batchSubStitueOption.EndCreateDate != DateTime.MinValue)
            {
                sqlBuilder.AppendLine(" AND T0.FCREATEDATE<=@EndCreateDate");
                sqlParams.Add(new SqlParam("@EndCreateDate", KDDbType.DateTime,
                    batchSubStitueOption.EndCreateDate));
            }

            // Only for ReplaceConfigCondition must the card already have a row carrying
            // option.ReplaceID as its replace number.
            if (batchSubStitueOption.SubType == FCCSubType.ReplaceConfigCondition)
            {
                // 查询替代编码
                sqlBuilder.AppendLine(" AND T2.FREPLACENO=@replaceid ");
                sqlParams.Add(new SqlParam("@replaceid", KDDbType.Int64, batchSubStitueOption.ReplaceID));
            }

            // A card qualifies if any of its rows with a blank parent row id uses one of these
            // main materials. Substitute rows, whose parent row id is filled in by SetSubsInfo,
            // never make a card qualify.
            var mainIds = batchSubStitueOption.MainReplaceMaterialRows
                .Select(p => p.GetDynamicValue<long>("MaterialID_Id", 0L)).ToList();

            sqlBuilder.AppendFormat(" AND T2.FMATERIALID in ({0}) ", string.Join(",",mainIds));
            sqlBuilder.AppendLine(" AND T2.FPARENTROWID=' ' ) TT1 ");
            // Cards with FFORBIDSTATUS 'B' are excluded from the result.
            sqlBuilder.AppendLine(" ON TT0.FID=TT1.FID and TT0.FFORBIDSTATUS <>'B' ");
            sqlBuilder.AppendLine(" INNER JOIN t_TALNOVEL_MaterialList TT2 ON TT1.FID=TT2.FID ");
            // The inner join on POS_FoodDEF drops cards whose FFOODID has no matching food record.
            sqlBuilder.AppendLine(" INNER JOIN POS_FoodDEF BM ON TT0.FFOODID=BM.FOODID ");
            sqlBuilder.AppendLine(" ORDER BY TT0.FNUMBER,TT2.Fseq,TT2.FMATERIALID ");
            // @localId and @userorgid are added unconditionally because the SQL text always
            // references them.
            sqlParams.Add(new SqlParam("@localId", KDDbType.Int32, ctx.UserLocale.LCID));
            

            sqlParams.Add(new SqlParam("@userorgid", KDDbType.Int64, batchSubStitueOption.UseOrgId));

            var queryRes = AppServiceContext.DBService.ExecuteDynamicObject(ctx, sqlBuilder.ToString(),
                null, null, CommandType.Text, sqlParams.ToArray());
            #endregion
            return queryRes.ToList();
        }

        /// <summary>
        /// 替代方案列表批量替代操作服务
        /// </summary>
        public void UpdateListReplaceMaterial(Context ctx, Dictionary<long, List<int>> bomId_ReplaceGroupDic,
            FCCBatchSubStitueOption option, IOperationResult result)
        {
            // bomId_ReplaceGroupDic maps each card id to the replace groups to rework on that
            // card, and only those groups are touched. For each card, the substitute rows and
            // main-row replacement data of those groups are cleared. New substitutes are then
            // added when SubType is MutilFCC, and the rows are renumbered. All cards are saved in
            // one Save call.
            IOperationResult resultMessage = result ?? new OperationResult();

            // Progress is reported on the task item found by option.ComputeId, at 10, 50 and 85.
            TaskProgressItem taskInfo = AppServiceContext.GetService<ITaskProgressService>()
                .GetTaskProgress(ctx, option.ComputeId);

            taskInfo.Message = string.Format(ResManager.LoadKDString("正在执行成本卡替代关系批量设置操作",
                "016070000018115", SubSystemType.BOS));
            taskInfo.ProgressValue = 10;

            var formMeta =
                (FormMetadata)
                AppServiceContext.MetadataService.Load(ctx, "DE_TALNOVEL_FoodMaterialList", true);

            var bomIds = bomId_ReplaceGroupDic.Keys.ToList();
            var bomDatas = AppServiceContext.ViewService.Load
                    (ctx, bomIds.Select(s => (object) s).ToArray(), formMeta.BusinessInfo.GetDynamicObjectType()).OfType<DynamicObject>()
                    .ToList();


            // One proxy, set up once with the form's BusinessInfo, is reused for every card by
            // swapping its DataObject.
            var modelProxy = new DynamicFormModelProxy();
            var serviceProvider = new FormServiceProvider();
            serviceProvider.Add(typeof(IDefaultValueCalculator), new DefaultValueCalculator());
            modelProxy.SetContext(ctx, formMeta.BusinessInfo, serviceProvider);
            modelProxy.BeginIniti();

            taskInfo.Message = string.Format(ResManager.LoadKDString("正在执行对选中的成本卡进行批量替代操作",
                "016070000018116", SubSystemType.BOS));
            taskInfo.ProgressValue = 50;
            bomDatas.ForEach(
                bomItem =>
                {
                    // The card's Id is read as int and widened to the long dictionary key. Every
                    // card was loaded from the dictionary's own keys, so the lookup finds its
                    // group list.
                    var selReplaceGroupList =
                        bomId_ReplaceGroupDic[bomItem.GetDynamicValue<int>("Id", 0)];

                    modelProxy.DataObject = bomItem; // 这里是动态对象，不要制造出Model
                    modelProxy.ClearNoDataRow();
                    // Deletion runs first, so old substitute rows of the selected groups are gone
                    // and their main rows reset before new substitutes are inserted below those
                    // main rows. For SubType values other than MutilFCC, the groups are only
                    // cleared.
                    BomReplaceChildDelAction(ctx, bomItem, option, selReplaceGroupList);

                    if (option.SubType == FCCSubType.MutilFCC)
                    {
                        // 主料替代新增组合分录
                        BomReplaceChildAddAction(ctx, modelProxy, bomItem, option, selReplaceGroupList);
                    }
                    // 子分录排序
                    BomChItemsSort(modelProxy);
                });
            // Closes the BeginIniti opened before the loop, once all cards are edited.
            modelProxy.EndIniti();

            taskInfo.Message = string.Format(ResManager.LoadKDString("正在对成本卡替代关系进行保存操作",
                "016070000018117", SubSystemType.BOS));
            taskInfo.ProgressValue = 85;
            // Loads referenced objects for all edited cards before the save. Some ids, such as
            // MATERIALID_ID in SetSubsInfo, were written directly onto row objects.
            AppServiceContext.DBService.LoadReferenceObject(ctx, bomDatas.ToArray(),
                formMeta.BusinessInfo.GetDynamicObjectType(), true);
            var saveOption = OperateOption.Create();
            saveOption.SetVariableValue("ShowBomNumberFlag", true);
            resultMessage = AppServiceContext.SaveService.Save(ctx, formMeta.BusinessInfo,
                bomDatas.ToArray(), saveOption);

            // The result argument passed in is never written to. The save outcome is published
            // only on taskInfo.Result.
            taskInfo.Result = resultMessage;
        }

        /// <summary>
        /// Collects the RowId of every main row (MATERIALTYPE 1) across the given cards whose
        /// material is in option.mainMaterialIdList. Substitute rows are never included, and the
        /// list is empty when nothing matches.
        /// </summary>
        private List<string> GetMainItemRowIds(List<DynamicObject> replaceBomDatas, FCCBatchSubStitueOption option)
        {
            var detailRow = replaceBomDatas.SelectMany(p => p["TALNOVEL_MaterialList"] as DynamicObjectCollection).ToList();

            var fids = new List<string>();


            //主料的行ID
            var mainRowIds = detailRow.Where(p =>
                option.mainMaterialIdList.Contains(
                    p.GetDynamicValue<long>("MATERIALID_ID", 0)) &&
                p.GetDynamicValue<int>("MATERIALTYPE", 0) == 1).Select(s => s.GetDynamicValue<string>("RowId", null)).ToList();

            if (!mainRowIds.IsEmpty())
            {
                fids.AddRange(mainRowIds);
            }

            return fids;
        }

        /// <summary>
        /// Resets the selected replace groups on one card in two steps. Substitute rows are removed
        /// first, then the remaining main rows lose their replacement settings.
        /// </summary>
        private void BomReplaceChildDelAction(Context ctx, DynamicObject bomItem, FCCBatchSubStitueOption option,
            List<int> selReplaceGroupList)
        {
            var bomChItems = bomItem["TALNOVEL_MaterialList"] as DynamicObjectCollection;

            // 删除所有的子项
            DelAllSubsItems(
                bomChItems,
                selReplaceGroupList);

            // 移除主行替代关系
            RemoveMainRepInfo(
                bomChItems,
                selReplaceGroupList);
        }

        /// <summary>
        /// Removes only substitute rows (MATERIALTYPE 2) of the selected groups. Main rows and rows
        /// of other groups stay.
        /// </summary>
        private void DelAllSubsItems(DynamicObjectCollection bomChItems, List<int> selReplaceGroupList)
        {
            // Iterates from the end so that RemoveAt does not shift rows still to be checked. A
            // forward loop would skip the row following each removal.
            for (int i = bomChItems.Count - 1; i >= 0; i--)
            {
                if (selReplaceGroupList.Contains(bomChItems[i].GetDynamicObjectItemValue<int>("ReplaceGroup", 0))
                    && bomChItems[i].GetDynamicValue<int>("MATERIALTYPE", 0) == 2) // 子项
                {
                    bomChItems.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// A forward loop is enough here because rows are only modified, never removed.
        /// </summary>
        private void RemoveMainRepInfo(DynamicObjectCollection bomChItems, List<int> selReplaceGroupList)
        {
            for (int i = 0; i < bomChItems.Count; i++)
            {
                if (selReplaceGroupList.Contains(bomChItems[i].GetDynamicObjectItemValue<int>("ReplaceGroup", 0))
                    &&
                    bomChItems[i].GetDynamicValue<int>("MATERIALTYPE", 0) == 1) // 主行
                {
                    RemoveRowRep(bomChItems[i]);
                }
            }
        }

        /// <summary>
        /// Returns a main row to its unreplaced state: no replace number, policy and priority 0,
        /// not a key item, and OrderGoods switched on. The values are written straight onto the row
        /// object, not through the model proxy.
        /// </summary>
        private void RemoveRowRep(DynamicObject rowDynamicObject)
        {
            rowDynamicObject.SetDynamicObjectItemValue("ReplaceNo", null);
            rowDynamicObject.SetDynamicObjectItemValue("ReplaceNo_Id", 0);
            rowDynamicObject.SetDynamicObjectItemValue("ReplacePolicy",
                0);
            rowDynamicObject.SetDynamicObjectItemValue("ReplacePriority",
                0);
            rowDynamicObject.SetDynamicObjectItemValue("IskeyItem", false);

            rowDynamicObject.SetDynamicObjectItemValue("OrderGoods", true);
        }

        /// <summary>
        /// For each main replacement row in option, finds the card's main rows in the selected
        /// groups that use the same material. Each match is marked with option.ReplaceID and policy
        /// 1, recomputed by SetMainInfo, and followed by its substitutes. The loop bound rereads
        /// bomChItems.Count, so rows inserted by BindSubsItems are visited too; they are
        /// MATERIALTYPE 2 and never pass the main-row test.
        /// </summary>
        private void BomReplaceChildAddAction(Context ctx, DynamicFormModelProxy modelProxy, DynamicObject bomItem,
            FCCBatchSubStitueOption option,
            List<int> selReplaceGroupList)
        {
            var replaceNo = option.ReplaceID;
            var replaceMaterialRows = option.MainReplaceMaterialRows;

            var bomChItems = bomItem.GetDynamicValue("TALNOVEL_MaterialList", (DynamicObjectCollection) null);

            foreach (var mainItem in replaceMaterialRows)
            {
                var mainId = mainItem.GetDynamicObjectItemValue<long>("MaterialID_Id", 0);

                for (int i = 0; i < bomChItems.Count; i++)
                {
                    var curBomItem = bomChItems[i];


                    if (selReplaceGroupList.Contains(curBomItem.GetDynamicObjectItemValue<int>("ReplaceGroup", 0))
                        &&
                        mainId == curBomItem.GetDynamicValue<long>("MATERIALID_ID", 0) &&
                        curBomItem.GetDynamicValue<int>("MATERIALTYPE", 0) == 1) // 主行
                    {
                        // OrderGoods comes from the replacement row and defaults to false when
                        // absent.
                        var orderGoods = mainItem.GetDynamicObjectItemValue("OrderGoods", false);
                        modelProxy.SetValue("FReplaceNo", replaceNo, i);
                        modelProxy.SetValue("FReplacePolicy", 1, i);
                        modelProxy.BeginIniti();
                        modelProxy.SetValue("FOrderGoods", orderGoods, i);
                        modelProxy.EndIniti();

                        // SetMainInfo leaves UnitNetQty unchanged, so the substitute quantities
                        // computed next are based on the card row's own net quantity.
                        SetMainInfo(ctx, i, modelProxy, curBomItem, mainItem);

                        // SubEntity holds the substitutes of this main replacement row. Each
                        // becomes a new card row, in the same order.
                        var subsItems = mainItem["SubEntity"] as DynamicObjectCollection;

                        BindSubsItems(ctx, i, modelProxy, curBomItem, subsItems, mainItem);
                    }
                }
            }
        }

        /// <summary>
        /// Renumbers Seq without moving rows within the collection. Rows that have a material are
        /// ordered by ReplaceGroup, then by MATERIALTYPE so a main row (1) precedes its substitutes
        /// (2), then by ReplacePriority, and numbered 1, 2, 3 in that order. Example: rows (group
        /// 2, sub, priority 2), (group 1, main), (group 2, main), (group 2, sub, priority 1) get
        /// Seq 4, 1, 2, 3. Rows without a material keep their old Seq.
        /// </summary>
        private void BomChItemsSort(DynamicFormModelProxy modelProxy)
        {
            var bomItem = modelProxy.DataObject;

            var bomChItems = bomItem.GetDynamicObjectItemValue<DynamicObjectCollection>("TALNOVEL_MaterialList", null); // 子表
            if (bomChItems == null)
            {
                return;
            }

            // 1、只取行物料不为空的数据
            var validRows = bomChItems.Where(w => w.GetDynamicObjectItemValue<long>("MATERIALID_ID", 0) > 0).ToList();

            // 2、符合排序规则重新排序：先按照替代组进行排序，然后主项在子项前面，子项之间按照替代优先级排序
            var sortRows = validRows.OrderBy(p => p.GetDynamicObjectItemValue<int>("ReplaceGroup", 0))
                .ThenBy(q => q.GetDynamicObjectItemValue<int>("MATERIALTYPE", 0))
                .ThenBy(q => q.GetDynamicObjectItemValue<int>("ReplacePriority", 0)).ToList();

            var seq = 1;
            // Each sorted row is matched back to a row in validRows by RowId, and the first match
            // receives the number. seq advances once per sorted row.
            foreach (var row in sortRows)
            {
                var curRowId = row.GetDynamicObjectItemValue<string>("RowId", null);
                foreach (var validRow in validRows)
                {
                    if (validRow.GetDynamicObjectItemValue<string>("RowId", null) != curRowId) continue;
                    validRow.SetDynamicObjectItemValue("Seq", seq);
                    break;
                }

                seq++;
            }
        }

        /// <summary>
        /// Inserts one card row per substitute directly below the main row, keeping the order of
        /// addSubsItems. The index advances by one per substitute: when it equals the current row
        /// count the row is appended, otherwise it is inserted at that index. Example: with the
        /// main row at index 4 of 5 rows and two substitutes, index 5 equals 5 so a row is
        /// appended, then index 6 equals the new count 6 so another is appended. With the main row
        /// at index 2, rows are inserted at 3 and 4.
        /// </summary>
        private void BindSubsItems(Context ctx, int mainKeyItemIndex, DynamicFormModelProxy modelProxy,
            DynamicObject mainKeyItem, DynamicObjectCollection addSubsItems, DynamicObject mainItem)
        {
            foreach (var subsItem in addSubsItems)
            {
                // The row count is reread each pass because the previous append or insert grew the
                // entity.
                var rowCount = modelProxy.GetEntryRowCount("FEntityList");

                mainKeyItemIndex = mainKeyItemIndex + 1;

                if (mainKeyItemIndex == rowCount)
                {
                    modelProxy.CreateNewEntryRow("FEntityList");
                }
                else
                {
                    modelProxy.InsertEntryRow("FEntityList", mainKeyItemIndex);
                }
                SetSubsInfo(ctx, mainKeyItemIndex, modelProxy, mainKeyItem, subsItem,mainItem);
            }
        }

        /// <summary>
        /// Fills the new row at mainKeyItemIndex as a substitute of mainKeyItem. It sets the parent
        /// row id, replace group, policy 1, a fresh RowId, MATERIALTYPE 2, and the unit, date, note
        /// and flag fields from subsItem. Its quantities are scaled from the main row's UnitNetQty
        /// by the ratio of the substitute's net base quantity to the main item's.
        /// </summary>
        private void SetSubsInfo(Context ctx, int mainKeyItemIndex, DynamicFormModelProxy modelProxy,
            DynamicObject mainKeyItem, DynamicObject subsItem, DynamicObject mainItem)
        {
            var dataObject = modelProxy.DataObject;
            var billDetails = dataObject.GetDynamicObjectItemValue<DynamicObjectCollection>("TALNOVEL_MaterialList", null);
            // The proxy's FEntityList rows and the data object's TALNOVEL_MaterialList collection
            // are addressed by the same index, so this is the row BindSubsItems just created.
            var billChItem = billDetails[mainKeyItemIndex];

            modelProxy.SetValue("FParentRowId", mainKeyItem.GetDynamicObjectItemValue<string>("RowId", null),
                mainKeyItemIndex);

            modelProxy.SetValue("FReplacePolicy", 1, mainKeyItemIndex);

            modelProxy.SetValue("FReplaceGroup", mainKeyItem.GetDynamicObjectItemValue<string>("ReplaceGroup", null),
                mainKeyItemIndex);

            // Each substitute gets a new RowId, which BomChItemsSort uses to find the row when
            // renumbering.
            var rowId = SequentialGuid.NewGuid().ToString();
            modelProxy.SetValue("FRowId", rowId,
                mainKeyItemIndex);
            modelProxy.SetValue("FMATERIALTYPE", 2,
                mainKeyItemIndex);
            // 设置值
            billChItem.SetDynamicObjectItemValue("MATERIALID_ID",
                subsItem.GetDynamicObjectItemValue<long>("SubMaterialID_Id", 0));
            modelProxy.SetValue("FIskeyItem", subsItem.GetDynamicObjectItemValue<bool>("SubIsKeyItem", false),
                mainKeyItemIndex);
            modelProxy.SetValue("FReplacePriority", subsItem.GetDynamicObjectItemValue<int>("Priority", 0),
                        mainKeyItemIndex);
            modelProxy.SetValue("FEFFECTDATE",
                subsItem.GetDynamicObjectItemValue<DateTime>("EffectDate", DateTime.MinValue), mainKeyItemIndex);

            modelProxy.SetValue("FEXPIREDATE",
                subsItem.GetDynamicObjectItemValue<DateTime>("ExpireDate", DateTime.MinValue), mainKeyItemIndex);

            modelProxy.SetValue("FNOTE",
                subsItem.GetDynamicObjectItemValue<LocaleValue>("MEMO", null), mainKeyItemIndex);
            modelProxy.SetValue("FBASEUNITID",
                subsItem.GetDynamicObjectItemValue<long>("SubBaseUnitID_Id", 0), mainKeyItemIndex);

            modelProxy.SetValue("FUNITID",
                subsItem.GetDynamicObjectItemValue<long>("SubUnitID_Id", 0), mainKeyItemIndex);

            modelProxy.SetValue("FOrderGoods",
                subsItem.GetDynamicObjectItemValue<bool>("SubOrderGoods", false), mainKeyItemIndex);

            // 基本用量(子项标准用量*主项不带损耗用量/主项标准用量)
            var subNetBaseQty = subsItem.GetDynamicValue<decimal>("SubNetBaseQty", 0);
            // Worked example: SubNetBaseQty 2, main NetBaseQty 10 and main row UnitNetQty 5 give
            // Exp1 = 2 × 5 / 10 = 1. With SubRate 80, Exp2 = 1 × 100 / 80 = 1.25.
            var mainNetBaseQty = mainItem.GetDynamicValue<decimal>("NetBaseQty", 0);
            var mainRow_NetQty = mainKeyItem.GetDynamicValue<decimal>("UnitNetQty", 0);
            var subRate = subsItem.GetDynamicValue<decimal>("SubRate", 0);

            // NetBaseQty and SubRate must be non-zero, since decimal division by zero throws
            // DivideByZeroException.
            var subBaseQty_Exp1 = subNetBaseQty * mainRow_NetQty / mainNetBaseQty;
            var subBaseQty_Exp2 = (subBaseQty_Exp1) * 100 / subRate;


            // exp1Arg converts from the substitute's base unit to itself, and exp2Arg converts
            // from the base unit to the row unit. Both read msterid from SubMaterialID, so that
            // reference must be present on subsItem.
            var exp1Arg = new GetUnitConvertRateArgs
            {
                PrimaryKey = subsItem.GetDynamicValue<long>("Id", 0),
                MasterId = subsItem.GetDynamicValue<DynamicObject>("SubMaterialID", null)
                    .GetDynamicValue<long>("msterid", 0),
                SourceUnitId = subsItem.GetDynamicValue<long>("SubBaseUnitID_Id", 0),
                DestUnitId = subsItem.GetDynamicValue<long>("SubBaseUnitID_Id", 0)
            };

            var exp2Arg = new GetUnitConvertRateArgs
            {
                PrimaryKey = subsItem.GetDynamicValue<long>("Id", 0),
                MasterId = subsItem.GetDynamicValue<DynamicObject>("SubMaterialID", null)
                    .GetDynamicValue<long>("msterid", 0),
                SourceUnitId = subsItem.GetDynamicValue<long>("SubBaseUnitID_Id", 0),
                DestUnitId = subsItem.GetDynamicValue<long>("SubUnitID_Id", 0)
            };

            var exp2_UnitConvert = AppServiceContext.BDService.GetUnitConvertRate(ctx, exp2Arg);
            var exp1_UnitConvert = AppServiceContext.BDService.GetUnitConvertRate(ctx, exp1Arg);

            // The Exp2 amount is stored as FUnitWoolQty and, converted to the row unit, as FQty.
            // The Exp1 amount is stored as FUnitNetQty and, converted, as FNetQty.
            var subUnitWoolQty = exp1_UnitConvert.ConvertQty(subBaseQty_Exp2);
            var subUnitWoolQty2 = exp2_UnitConvert.ConvertQty(subUnitWoolQty);

            var subUnitQty = exp1_UnitConvert.ConvertQty(subBaseQty_Exp1);
            var subUnitQty2 = exp2_UnitConvert.ConvertQty(subUnitQty);

            // Loss is the FUnitWoolQty amount minus the FUnitNetQty amount, floored at 0; in the
            // example that is 1.25 − 1 = 0.25. It is stored as FBaseLossQty and, in row units, as
            // FLossQty.
            var baseLoss = subUnitWoolQty - subUnitQty > 0 ? subUnitWoolQty - subUnitQty : 0;
            var unitLoss = exp2_UnitConvert.ConvertQty(baseLoss);

            // 设置值
            modelProxy.SetValue("FRATE", subRate, mainKeyItemIndex);
            modelProxy.SetValue("FUnitWoolQty", subUnitWoolQty, mainKeyItemIndex);
            modelProxy.SetValue("FUnitNetQty", subUnitQty, mainKeyItemIndex);
            modelProxy.SetValue("FBaseLossQty", baseLoss, mainKeyItemIndex);
            modelProxy.SetValue("FQty", subUnitWoolQty2, mainKeyItemIndex);
            modelProxy.SetValue("FNetQty", subUnitQty2, mainKeyItemIndex);
            modelProxy.SetValue("FLossQty", unitLoss, mainKeyItemIndex);
        }

        /// <summary>
        /// Applies the main replacement row's MainPriority to card row i. When its Rate differs
        /// from the row's RATE, the row's quantities are recomputed at the new rate from its
        /// unchanged UnitNetQty. Example: UnitNetQty 8 at rate 80 gives 8 × 100 / 80 = 10 for
        /// FUnitWoolQty and a base loss of 2; FQty and FLossQty are those values converted to the
        /// row unit. FUnitNetQty and FNetQty are not touched.
        /// </summary>
        private void SetMainInfo(Context ctx, int i, DynamicFormModelProxy modelProxy,
            DynamicObject mainKeyItem, DynamicObject mainItem)
        {
            modelProxy.SetValue("FReplacePriority", mainItem.GetDynamicObjectItemValue<int>("MainPriority", 0),
                i);
            var mainKey_Rate = mainKeyItem.GetDynamicValue<decimal>("RATE", 0);
            var main_Rate = mainItem.GetDynamicValue<decimal>("Rate", 0);
            // Equal rates leave the quantities as they are, so only the priority changes. This
            // also skips the division when both rates are 0.
            if (main_Rate == mainKey_Rate)
                return;

            var mainRow_NetQty = mainKeyItem.GetDynamicValue<decimal>("UnitNetQty", 0);
            var subUnitWoolQty = mainRow_NetQty * 100 / main_Rate;

            var exp1Arg = new GetUnitConvertRateArgs
            {
                PrimaryKey = mainItem.GetDynamicValue<long>("Id", 0),
                MasterId = mainItem.GetDynamicValue<DynamicObject>("MaterialID", null)
                    .GetDynamicValue<long>("msterid", 0),
                SourceUnitId = mainItem.GetDynamicValue<long>("BaseUnitid_Id", 0),
                DestUnitId = mainItem.GetDynamicValue<long>("BaseUnitid_Id", 0)
            };

            var exp2Arg = new GetUnitConvertRateArgs
            {
                PrimaryKey = mainItem.GetDynamicValue<long>("Id", 0),
                MasterId = mainItem.GetDynamicValue<DynamicObject>("MaterialID", null)
                    .GetDynamicValue<long>("msterid", 0),
                SourceUnitId = mainItem.GetDynamicValue<long>("BaseUnitid_Id", 0),
                DestUnitId = mainItem.GetDynamicValue<long>("UnitID_Id", 0)
            };

            var exp2_UnitConvert = AppServiceContext.BDService.GetUnitConvertRate(ctx, exp2Arg);
            var exp1_UnitConvert = AppServiceContext.BDService.GetUnitConvertRate(ctx, exp1Arg);

            var subUnitWoolQty2 = exp1_UnitConvert.ConvertQty(subUnitWoolQty);

            var subUnitQty2 = exp2_UnitConvert.ConvertQty(subUnitWoolQty2);

            var baseLoss = subUnitWoolQty2 - mainRow_NetQty > 0 ? subUnitWoolQty2 - mainRow_NetQty : 0;
            var unitLoss = exp2_UnitConvert.ConvertQty(baseLoss);

            modelProxy.SetValue("FRATE", main_Rate, i);
            modelProxy.SetValue("FUnitWoolQty", subUnitWoolQty2, i);
            modelProxy.SetValue("FBaseLossQty", baseLoss, i);
            modelProxy.SetValue("FQty", subUnitQty2, i);
            modelProxy.SetValue("FLossQty", unitLoss, i);
        }

        /// <summary>
        /// Returns header and material-list columns, one row per list entry, for the keys in
        /// keysList, ordered by card, Seq and material. entityType decides what the keys are. With
        /// FBillHead they are card FIDs and all rows of those cards come back. With FEntityList
        /// they are entry ids, and only those entries come back, each with its card's header
        /// columns.
        /// </summary>
        public List<DynamicObject> GetFoodCostCardData(Context ctx, List<long> keysList, string entityType)
        {
            List<SqlParam> sqlParams = new List<SqlParam>();
            #region SQL
            StringBuilder sqlBuilder = new StringBuilder();
            sqlBuilder.Append("SELECT TDML.FSEQ AS SEQ, PFM.FID AS ID,PFM.FFOODID AS FOODID_ID,PFM.FNUMBER AS NUMBER_ID,PFM.FDOCUMENTSTATUS AS DOCUMENTSTATUS,PFM.FCREATORID AS CREATORID_ID,PFM.FAPPROVERID AS APPROVERID_ID, \r\n                    TDML.FEntryId,TDML.FMATERIALID AS MATERIALCHILDID_ID,TDML.FUNITID AS UNITID_ID,TDML.FQTY AS NUMERATOR,TDML.FNetQty AS NetQty,TDML.FRATE AS RATE,TDML.FAUXPROPID AS AUXPROPID_ID,TDML.FOrderGoods AS OrderGoods, \r\n                    TDML.FPARENTROWID AS PARENTROWID,TDML.FROWID AS SUBROWID,TDML.FREPLACEPOLICY AS REPLACEPOLICY,TDML.FREPLACEPRIORITY AS REPLACEPRIORITY, \r\n                    TDML.FREPLACEGROUP AS REPLACEGROUP,TDML.FROWEXPANDTYPE AS ROWEXPANDTYPE, \r\n                    TDML.FMATERIALTYPE as MATERIALTYPE,TDML.FISKEYITEM as ISKEYITEM,PFM.FFOODWEIGHT,PFM.FWEIGHTUNIT,PFM.FFOODAMOUNT \r\n                    FROM POS_FoodMaterialDef PFM ");

            if (entityType == "FBillHead")
            {
                sqlBuilder.Append("INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T ON T.FId = PFM.Fid\r\n                INNER JOIN t_TALNOVEL_MaterialList TDML ON TDML.Fid = T.Fid ");
            }
            else if (entityType == "FEntityList")
            {
                sqlBuilder.Append("INNER JOIN t_TALNOVEL_MaterialList TDML ON TDML.Fid = PFM.Fid \r\n                INNER JOIN TABLE(fn_StrSplit(@FID,',',1)) T ON T.FId = TDML.FEntryID");
            }

            sqlBuilder.Append(" ORDER BY PFM.FID,TDML.Fseq,TDML.FMATERIALID");

            // All keys travel as one table-valued parameter named @FID.
            sqlParams.Add(new SqlParam("@FID", KDDbType.udt_inttable, keysList.ToArray()));
            var queryRes = AppServiceContext.DBService.ExecuteDynamicObject(ctx, sqlBuilder.ToString(),
                null, null, CommandType.Text, sqlParams.ToArray());
            #endregion
            return queryRes.ToList();
        }

        /// <summary>
        /// Writes edited list rows back into their cards. entryData holds one row per edited entry
        /// with the card ID, EntryID and new values. Cards are loaded once per distinct ID, edited
        /// by BomAction through one model proxy, renumbered, and saved in one Save call. Progress
        /// and the save result go to the task item for taskId, not to result.
        /// </summary>
        public void UpdateListData(Context ctx, DynamicObjectCollection entryData, string taskId, IOperationResult result)
        {
            IOperationResult resultMessage = result ?? new OperationResult();

            TaskProgressItem taskInfo = AppServiceContext.GetService<ITaskProgressService>()
                .GetTaskProgress(ctx, taskId);

            taskInfo.Message = string.Format(ResManager.LoadKDString("正在执行成本卡批量修改操作",
                "016070000019115", SubSystemType.BOS));
            taskInfo.ProgressValue = 10;

            var formMeta =
                (FormMetadata)
                AppServiceContext.MetadataService.Load(ctx, "DE_TALNOVEL_FoodMaterialList", true);

            // IDs are made distinct so that a card with several edited entries is loaded and saved
            // only once.
            var ids = entryData.Select(p => p.GetDynamicValue<long>("ID", 0)).Distinct().ToList();

            var bomDatas = AppServiceContext.ViewService.Load
                    (ctx, ids.Select(s => (object)s).ToArray(), formMeta.BusinessInfo.GetDynamicObjectType()).OfType<DynamicObject>()
                    .ToList();


            var modelProxy = new DynamicFormModelProxy();
            var serviceProvider = new FormServiceProvider();
            serviceProvider.Add(typeof(IDefaultValueCalculator), new DefaultValueCalculator());
            modelProxy.SetContext(ctx, formMeta.BusinessInfo, serviceProvider);
            modelProxy.BeginIniti();

            taskInfo.Message = string.Format(ResManager.LoadKDString("正在执行对选中的成本卡批量修改操作",
                "016070000019116", SubSystemType.BOS));
            taskInfo.ProgressValue = 50;
            bomDatas.ForEach(
                bomItem =>
                {
                    modelProxy.DataObject = bomItem; // 这里是动态对象，不要制造出Model
                    modelProxy.ClearNoDataRow();
                    BomAction(ctx, modelProxy, bomItem, entryData);
                    // 子分录排序
                    BomChItemsSort(modelProxy);
                });
            modelProxy.EndIniti();

            taskInfo.Message = string.Format(ResManager.LoadKDString("正在对成本卡替代关系进行保存操作",
                "016070000018117", SubSystemType.BOS));
            taskInfo.ProgressValue = 85;
            AppServiceContext.DBService.LoadReferenceObject(ctx, bomDatas.ToArray(),
                formMeta.BusinessInfo.GetDynamicObjectType(), true);
            var saveOption = OperateOption.Create();
            saveOption.SetVariableValue("ShowBomNumberFlag", true);
            resultMessage = AppServiceContext.SaveService.Save(ctx, formMeta.BusinessInfo,
                bomDatas.ToArray(), saveOption);

            taskInfo.Result = resultMessage;
        }

        /// <summary>
        /// Applies entryData to one card. FFoodAmount becomes the sum of FFoodAmount over all
        /// entryData rows carrying this card's ID. Each card row matched by EntryID takes the
        /// edited OrderGoods, rate, quantities and priority. Rows without a matching entry are left
        /// unchanged, and when EntryID appears twice the first entry is used.
        /// </summary>
        private void BomAction(Context ctx, DynamicFormModelProxy modelProxy, DynamicObject bomItem,
            DynamicObjectCollection entryData)
        {
            // These maps record, per replace group, the row index whose OrderGoods was switched on
            // or off, for the group-wide pass after the loop. If two rows of one group change the
            // same way, Dictionary.Add throws ArgumentException.
            var group_rowIdAddOrderGoods = new Dictionary<int, int>();
            var group_rowIdDeleteOrderGoods = new Dictionary<int, int>();
            bomItem["FFoodAmount"] = entryData.Where(a => Convert.ToInt32(a["ID"]) == Convert.ToInt32(bomItem["ID"])).Sum(y => Convert.ToDecimal(y["FFoodAmount"]));
            var bomChItems = bomItem.GetDynamicValue<DynamicObjectCollection>("TALNOVEL_MaterialList", null); 

            for (int i = 0; i < bomChItems.Count; i++)
            {
                var bomChItem = bomChItems[i]; 
                long entryId = bomChItem.GetDynamicObjectItemValue<long>("Id", 0);
                var curEntry = entryData.Where(p => p.GetDynamicValue<long>("EntryID", 0) == entryId).ToList();
                if (curEntry.Count == 0)
                {
                    continue;
                }

                var curEntryModel = curEntry.First();

                //更新转建单券
                var orderGoods = bomChItem.GetDynamicObjectItemValue<bool>("OrderGoods", false);
                var orderGoodsData = curEntryModel.GetDynamicObjectItemValue<bool>("OrderGoods", false);

                // OrderGoods is set through the proxy on row i, and the row's group and index are
                // remembered for CaculateOrderGoods.
                if (orderGoods != orderGoodsData)
                {
                    var group = bomChItem.GetDynamicValue<int>("ReplaceGroup", 0);
                    modelProxy.SetValue("FOrderGoods", orderGoodsData, i);
                    if (orderGoodsData)
                    {
                        group_rowIdAddOrderGoods.Add(group, i);
                    }
                    else
                    {
                        group_rowIdDeleteOrderGoods.Add(group, i);
                    }
                }

                //更新转换率、毛用量、损耗用量、基础毛用量、基础损耗用量
                var sub_Rate = bomChItem.GetDynamicValue<decimal>("RATE", 0);
                // Unit quantities and conversion rate are compared against the edited entry; when
                // rate, gross quantity, net quantity and priority all match, the row is skipped and
                // no unit conversion is requested.
                var sub_Qty = bomChItem.GetDynamicValue<decimal>("Qty", 0);
                var sub_NetQty = bomChItem.GetDynamicValue<decimal>("NetQty", 0);
                var mianReplacePriority = bomChItem.GetDynamicValue<decimal>("ReplacePriority", 0);

                var item_Rate = curEntryModel.GetDynamicValue<decimal>("Rate", 0);
                var item_Numerator = curEntryModel.GetDynamicValue<decimal>("Numerator", 0);
                var replacePriority = curEntryModel.GetDynamicValue<decimal>("ReplacePriority", 0);
                var item_netQty = curEntryModel.GetDynamicValue<decimal>("NetQty", 0);

                if (item_Rate == sub_Rate && item_Numerator == sub_Qty && item_netQty == sub_NetQty && replacePriority == mianReplacePriority)
                    continue;

                // Loss is the numerator minus the net quantity, floored at 0. Numerator 5 with net
                // 4 gives 1, while net 6 gives 0.
                var subBaseLossQty =
                    item_Numerator - item_netQty > 0 ? item_Numerator - item_netQty : 0;

                // A single conversion from the row's unit to its base unit produces the base-unit
                // quantities. The row-unit values FQty, FNetQty and FLossQty are written as
                // entered.
                var exp1Arg = new GetUnitConvertRateArgs
                {
                    PrimaryKey = bomChItem.GetDynamicValue<long>("Id", 0),
                    MasterId = bomChItem.GetDynamicValue<DynamicObject>("MATERIALID", null)
                        .GetDynamicValue<long>("msterid", 0),
                    SourceUnitId = bomChItem.GetDynamicValue<long>("UNITID_ID", 0),
                    DestUnitId = bomChItem.GetDynamicValue<long>("BaseUnitID_ID", 0)
                };

                var exp1_UnitConvert = AppServiceContext.BDService.GetUnitConvertRate(ctx, exp1Arg);

                var subUnitWoolQty = exp1_UnitConvert.ConvertQty(item_Numerator);
                var subUnitQty = exp1_UnitConvert.ConvertQty(item_netQty);
                var unitLoss = exp1_UnitConvert.ConvertQty(subBaseLossQty);

                modelProxy.SetValue("FReplacePriority", replacePriority, i);
                modelProxy.SetValue("FRATE", item_Rate, i);
                modelProxy.SetValue("FUnitWoolQty", subUnitWoolQty, i);
                modelProxy.SetValue("FUnitNetQty", subUnitQty, i);
                modelProxy.SetValue("FBaseLossQty", unitLoss, i);
                modelProxy.SetValue("FQty", item_Numerator, i);
                modelProxy.SetValue("FNetQty", item_netQty, i);
                modelProxy.SetValue("FLossQty", subBaseLossQty, i);
            }
            //清除页面转建单券操作
            var intersection = group_rowIdAddOrderGoods.Where(p => group_rowIdDeleteOrderGoods.ContainsKey(p.Key))
                .Select(s => s.Key).ToList();
            // A group where one row was switched on and another switched off is dropped from both
            // maps. Those rows keep the values set above, and no group-wide correction runs for
            // that group.
            foreach (var key in intersection)
            {
                group_rowIdAddOrderGoods.Remove(key);
                group_rowIdDeleteOrderGoods.Remove(key);
            }
            // No group is left to correct, so the card needs no further OrderGoods changes.
            if (group_rowIdAddOrderGoods.Count == 0 && group_rowIdDeleteOrderGoods.Count == 0)
                return;
            //计算转建单券
            CaculateOrderGoods(ctx, modelProxy, bomChItems, group_rowIdAddOrderGoods, group_rowIdDeleteOrderGoods);
        }

        /// <summary>
        /// Propagates OrderGoods changes across replace groups. In a group where a row was switched
        /// on, every other row is switched off; for example, with rows 4, 5 and 6 in group 3 and
        /// row 5 switched on, rows 4 and 6 get false. In a group where a row was switched off, the
        /// group's MaterialType.Main row is switched on, even when that row is the one switched
        /// off. Rows with ReplaceGroup 0 are handled as one group like any other.
        /// </summary>
        private void CaculateOrderGoods(Context ctx, DynamicFormModelProxy modelProxy, DynamicObjectCollection bomChItems,Dictionary<int, int> group_rowIdAddOrderGoods, Dictionary<int, int> group_rowIdDeleteOrderGoods)
        {
            for (var i = 0; i < bomChItems.Count; i++)
            {
                var entryRow = bomChItems[i];
                int group = entryRow.GetDynamicValue<int>("ReplaceGroup", 0);
                if (group_rowIdAddOrderGoods.ContainsKey(group)&& i != group_rowIdAddOrderGoods[group])
                {
                    modelProxy.SetValue("FOrderGoods", false, i);
                }
                if (group_rowIdDeleteOrderGoods.ContainsKey(group) && entryRow.GetDynamicValue<int>("MATERIALTYPE", 0)==(int)MaterialType.Main)
                {
                    modelProxy.SetValue("FOrderGoods", true, i);
                }
            }
        }
    }
}
