/*
 * Merges or splits business documents in one transaction scope. It pushes the selected list rows
 * through a conversion rule, saves the documents that result, and then removes the source data.
 * MergeOrSplitBill drives the whole flow. For a merge it deletes the source documents. For a split
 * it deletes the selected entry rows, then calls a caller-supplied callback that reloads the
 * source documents and renumbers their entries before they are saved again. ResortBillEntryRow,
 * GetBills and ResortEntry form the helper chain that a subclass can use as that callback.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 实现单据的合并拆单的服务
    /// </summary>
    public abstract class MergeOrSplitBillBase
    {

        /// <summary>
        /// 对单据按照一定规则的合并或拆单
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="rule">转换规则</param>
        /// <param name="bsInfo">业务对象信息</param>
        /// <param name="selectRows">列表选中行煤体</param>
        /// <param name="OpType">M :合并，S：拆单</param>
        /// <param name="tableName">表名(分录表)（拆单Merge，时使用）</param>
        /// <param name="primaryKey">主键Key(分录表)（拆单Merge，时使用）</param>
        /// <returns>返回由合并或拆单创建的动态对象</returns>
        public DynamicObject[] MergeOrSplitBill(Context ctx, ConvertRuleElement rule, BusinessInfo bsInfo, ListSelectedRowCollection selectRows, string OpType, string tableName = "", string primaryKey = "", Func<Context, string[], DynamicObject[]> resortBillEntryRows = null)
        {
            DynamicObject[] Bills = null;
            // Conversion, save and delete all run inside this Required scope, which is completed
            // only after every step has succeeded; any exception leaves the method before
            // Complete.
            using (KDTransactionScope scope = new KDTransactionScope(TransactionScopeOption.Required))
            {
                IConvertService convertService = Kingdee.BOS.Contracts.ServiceFactory.GetConvertService(ctx);
                ISaveService saveService = Kingdee.BOS.Contracts.ServiceFactory.GetSaveService(ctx);
                IDeleteService deleteService = Kingdee.BOS.Contracts.ServiceFactory.GetDeleteService(ctx);
                // Push converts every selected row with the given rule, and the target data
                // entities are the new merged or split documents.
                ConvertOperationResult ConvertOpResult = convertService.Push(ctx, new PushArgs(rule, selectRows.ToArray()), null);
                Bills = ConvertOpResult.TargetDataEntities.Select(p => p.DataEntity).ToArray();
                var option = OperateOption.Create();

                option.SetVariableValue("IgnoreWarning", true);

                var result = saveService.Save(ctx, bsInfo, Bills
                                              , option
                                              , "");
                // On failure, each fatal error message is added on its own line after a localized
                // prefix, and the whole text is thrown.
                if (!result.IsSuccess)
                {
                    string sError = ResManager.LoadKDString("错误：", "016002000000779", SubSystemType.K3Cloud) + Environment.NewLine;
                    
                    foreach (var item in result.GetFatalErrorResults())
                    {
                        sError += item.Message + Environment.NewLine;
                    }
                    throw new ApplicationException(sError);
                }

                //统一单据重排行号，否则可能合并的时候看到一样的分录行号，造成数据界面混乱
                if (OpType == "M")
                {
                    // Merge: once the merged result is saved, the source documents named by the
                    // selected rows' primary keys are deleted. A failed delete throws with all of
                    // its fatal messages.
                    var deleteResult = deleteService.Delete(ctx, bsInfo, selectRows.GetPrimaryKeyValues());
                    if (!deleteResult.IsSuccess)
                    {
                        throw new ApplicationException(ResManager.LoadKDString("错误：", "016002000000779", SubSystemType.K3Cloud) + Environment.NewLine + string.Join(Environment.NewLine, deleteResult.GetFatalErrorResults().Select(p => p.Message)));
                    }
                }
                else if (OpType == "S")
                {
                    var listDataService = Kingdee.BOS.Contracts.ServiceFactory.GetListDataService(ctx);
                    // Split: only the selected entry rows are deleted, by their entry key, from
                    // the given entry table, so tableName and primaryKey are needed on this path.
                    listDataService.DeleteTableRows(ctx, tableName, primaryKey, selectRows.Select(p => p.EntryPrimaryKeyValue).ToArray());
                    var primaryKeyValues = selectRows.Select(p => p.PrimaryKeyValue).ToArray();
                    // resortBillEntryRows must be supplied for a split. It gets the primary keys
                    // of the source documents that now have fewer rows, and the renumbered
                    // documents it returns are saved.
                    var bills = resortBillEntryRows(ctx, primaryKeyValues);
                    saveService.Save(ctx, bsInfo, bills);
                }

                // Any OpType other than M or S also reaches this point, with only the conversion
                // and the save done.
                scope.Complete();
            }
            return Bills;

        }

        /// <summary>
        /// 顺次重排主键为primaryKeyValues的集合中分录单据体的分录序号
        /// </summary>
        /// <param name="primaryKeyValues"></param>
        protected DynamicObject[] ResortBillEntryRow(Context ctx, string formId, string entryProp, string[] primaryKeyValues)
        {
            // Keys arrive as strings and are parsed as Int64, so a key that is not numeric throws
            // FormatException.
            List<object> objlist = new List<object>();
            foreach (string keyvalue in primaryKeyValues)
            {
                objlist.Add(Convert.ToInt64(keyvalue));
            }
            DynamicObject[] objects = GetBills(ctx, objlist, formId);

            // The entry collection under entryProp is renumbered in place in each loaded document.
            // The documents come back unsaved, and the caller saves them.
            foreach (DynamicObject obj in objects)
            {
                DynamicObjectCollection entry = obj[entryProp] as DynamicObjectCollection;
                ResortEntry(entry);
            }
            return objects;
        }

        private DynamicObject[] GetBills(Context ctx, List<object> objlist, string formId)
        {
            // Loads the metadata for formId, then reads the full documents by primary key with
            // that form's dynamic object type.
            IMetaDataService service = Kingdee.BOS.Contracts.ServiceFactory.GetMetaDataService(ctx);
            FormMetadata WorkSheetMetadata = (FormMetadata)service.Load(ctx, formId, true);
            BusinessInfo prdoinfo = WorkSheetMetadata.BusinessInfo;
            DynamicObjectType Type = prdoinfo.GetDynamicObjectType();
            IViewService viewlsv = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            return viewlsv.Load(ctx, objlist.ToArray(), Type);
        }

        /// <summary>
        /// 重排行号
        /// </summary>
        /// <param name="entry"></param>
        private void ResortEntry(DynamicObjectCollection entry)
        {
            // Numbering restarts at 1 for each collection and follows its current order, so
            // remaining rows that had seq 1, 3 and 4 become 1, 2 and 3.
            int seq = 1; //序号顺序号

            foreach (DynamicObject entrRow in entry)
            {
                entrRow["Seq"] = seq++;
            }
        }
    }
}
