/*
 * Traces bills two levels up through business flow instances. From a bill id it finds the bill's
 * entry ids and loads the flow instances that hold them. It then collects the linked entries of
 * the source form, repeats this once more for the next source form, and finally maps those entries
 * back to bill header ids. DoSearchSrcPO stores the caller's context in the thread-static ccc,
 * which every private helper reads, so the helpers work only after it is set on the same thread.
 * The result is either a comma-separated id list or a message ending in "false".
 */
using Kingdee.BOS;
using Kingdee.BOS.BusinessEntity.BusinessFlow;
using Kingdee.BOS.Core.BusinessFlow.ServiceArgs;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace IxbeNo.DE.Common
{
    /// <summary>
    /// 跨级查找上上级单据信息 公共方法
    /// </summary>
    public class DoSearchUpperAndUpperBill
    {
        /// <summary>
        /// Static per thread and set on each DoSearchSrcPO call; each thread uses the context
        /// passed to its own call.
        /// </summary>
        [Description("跨级查找上上级单据信息")]
        [ThreadStatic]
        private static Context ccc = new Context();

        /// <summary>
        /// 查找上上级单据
        /// </summary>
        /// <param name="BillId">上级单据ID</param>
        /// <param name="ctx">上下文</param>
        /// <param name="bjdjmc">单据名称：上级单据名称</param>
        /// <param name="bjdjbz">上级单据表标识：上级单据表标识</param>
        /// <param name="bjmxbz">上级单据明细表表标识-上级单据明细表表标识</param>
        /// <param name="sjdjmc">单据名称：上级单据名称</param>
        /// <param name="sjdjbz">上级单据表标识-上级单据表标识</param>
        /// <param name="sjmxbz">上级单据明细表表标识-上级单据明细表表标识</param>
        /// <param name="ssjdjmc">单据名称-上上级单据名称</param>
        /// <param name="ssjdjbz">上上级单据表标识-上上级单据表标识</param>
        /// <param name="ssjmxbz">上上级单据明细表表标识-上上级单据明细表表标识</param>
        /// <returns>返回上上级单据ID集合</returns>
        public static string DoSearchSrcPO(long BillId, Context ctx, string bjdjmc, string bjdjbz, string bjmxbz,
                                              string sjdjmc, string sjdjbz, string sjmxbz, string ssjdjmc,
                                              string ssjdjbz, string ssjmxbz)
        {
            // Callers can tell success from failure only by the text. Each failure message here
            // ends in "false", while success is a comma-joined id list such as "3001,3002".
            string sReturn = string.Empty;
            // This must come before any helper call, since all helpers query through ccc. Because
            // ccc is [ThreadStatic], its initializer runs only for the first thread that touches
            // it; on other threads it is null until this assignment.
            ccc = ctx;
            //1.根据上级单据单据ID获取单据体主键id
            HashSet<long> entityIds = LoadEntityIds(bjdjbz, bjmxbz, new long[] { BillId });
            // For an entry key of FBillHead, LoadEntityIds returns BillId itself. Otherwise this
            // is empty only when the bill has no rows in that entry.
            if (entityIds.Count == 0)
            {
                sReturn = bjdjmc + "的明细单据体没有数据，没有源单！false";
                return sReturn;
            }
            //2. 查找上级单据业务流程实例的数据
            BusinessFlowInstanceCollection insts_bj = LoadBFInstances(bjdjbz, bjmxbz, entityIds.ToArray());
            if (insts_bj.Count == 0)
            {
                sReturn = bjdjmc + "的明细单据体是手工创建的，没有源单！false";
                return sReturn;
            }
            //3. 查找上级单据的源单的上级单据的单据体主键ids
            HashSet<long> srcEntityIds_sj = GetSrcEntityIdsByInsts(insts_bj, sjdjbz, sjmxbz, bjdjbz, bjmxbz, entityIds);
            if (srcEntityIds_sj.Count == 0)
            {
                sReturn = string.Format("没有找到源头的{0},线索中断，不能继续追查{1}false", sjdjmc, ssjdjmc); ;
                return sReturn;
            }
            //4. 查出上级单据的上级单据
            BusinessFlowInstanceCollection insts_sj = LoadBFInstances(sjdjbz, sjmxbz, srcEntityIds_sj.ToArray());
            //5. 查找上级单据的单据体
            HashSet<long> srcEntityIds_ssj = GetSrcEntityIdsByInsts(insts_sj, ssjdjbz, ssjmxbz, sjdjbz, sjmxbz, srcEntityIds_sj);
            if (srcEntityIds_ssj.Count == 0)
            {
                sReturn = "没有找到源头的！" + ssjdjmc + "false"; ;
                return sReturn;
            }
            //6. 查找上上级单据的单据的单据头Id
            HashSet<long> srcBillIds_ssj = LoadBillIds(ssjdjbz, ssjmxbz, srcEntityIds_ssj.ToArray());
            //7. 数据转换
            sReturn = string.Join(",", srcBillIds_ssj);

            return sReturn;
        }

        /// <summary>
        /// 根据单据体的主键Ids查找单据体所属的单据ID
        /// </summary>
        /// <param name="formId">Why：bill字段中不是平台标识名称，所以只能传入formId</param>
        private static HashSet<long> LoadBillIds(string formId, string entityKey, long[] entityIds)
        {
            HashSet<long> ids = new HashSet<long>();
            // On the header entity the entry id and the bill id are the same key, so the ids are
            // copied without a query.
            if (StringUtils.EqualsIgnoreCase(entityKey, "FBillHead"))
            {
                foreach (long id in entityIds)
                {
                    ids.Add(id);
                }
            }
            else
            {
                //1. 查询出帐套信息FormMetadata以及找到单据体实体Entity
                //Why：bill字段中不是平台标识名称，所以只能传入formId
                FormMetadata meta = MetaDataServiceHelper.Load(ccc, formId, true) as FormMetadata;
                Entity entity = meta.BusinessInfo.GetEntity(entityKey);
                QueryBuilderParemeter param = new QueryBuilderParemeter();
                //2. 查出来的字段是单据体的上级单据ID。当然前提是这个上级单据已经保存了。
                param.FormId = formId; //Why：bill字段中不是平台标识名称，所以只能传入formId
                param.BusinessInfo = meta.BusinessInfo;
                // Selects the form's primary key and filters on the entry key joined to the
                // entry's primary key field. Example: entity FEntity with key field FEntryID and
                // ids [11,12] gives "FEntity_FEntryID in (11,12)".
                param.SelectItems.Add(new SelectorItemInfo(meta.BusinessInfo.GetForm().PkFieldName));
                //Why：bill字段中不是平台标识名称，所以只能传入formId
                param.FilterClauseWihtKey = string.Format("{0}_{1} in ({2})", entityKey, entity.EntryPkFieldName, string.Join(",", entityIds));
                //3. 执行查询。查询出结果集合。
                DynamicObjectCollection dyns = QueryServiceHelper.GetDynamicObjectCollection(ccc, param);
                foreach (DynamicObject dyn in dyns)
                {
                    long id = Convert.ToInt64(dyn[0]);
                    // Several entries of one bill return the same header id; the set keeps each id
                    // once.
                    if (!ids.Contains(id))
                    {
                        ids.Add(id);
                    }
                }
            }
            return ids;
        }

        private static HashSet<long> LoadEntityIds(string formId, string entityKey, long[] billIds)
        {
            HashSet<long> ids = new HashSet<long>();
            // Mirror of LoadBillIds. The header key returns the bill ids unchanged. Otherwise the
            // query selects entity_entryPk for rows whose form primary key is in billIds, for
            // example "FID in (5001)" when that key is FID.
            if (StringUtils.EqualsIgnoreCase(entityKey, "FBillHead"))
            {
                foreach (long id in billIds)
                {
                    ids.Add(id);
                }
            }
            else
            {
                FormMetadata meta = MetaDataServiceHelper.Load(ccc, formId, true) as FormMetadata;
                Entity entity = meta.BusinessInfo.GetEntity(entityKey);
                QueryBuilderParemeter param = new QueryBuilderParemeter();
                param.FormId = formId; //Why：bill字段中不是平台标识名称，所以只能传入formId
                param.BusinessInfo = meta.BusinessInfo;
                param.SelectItems.Add(new SelectorItemInfo(string.Format("{0}_{1}", entityKey, entity.EntryPkFieldName)));
                param.FilterClauseWihtKey = string.Format("{0} in ({1})", meta.BusinessInfo.GetForm().PkFieldName, string.Join(",", billIds));
                DynamicObjectCollection dyns = QueryServiceHelper.GetDynamicObjectCollection(ccc, param);
                foreach (DynamicObject dyn in dyns)
                {
                    ids.Add(Convert.ToInt64(dyn[0]));
                }
            }
            return ids;
        }
        /// <summary>
        /// 根据业务流程实例查找源单的单据体主键
        /// </summary>
        /// <param name="insts">查询出来的上级单据的业务流程实例</param>
        /// <param name="srcFormId">查询出的上级单据的源单的标识符号（已知）</param>
        /// <param name="srcEntityKey">查询出的上级单据的源单的单据体标识符（未知）</param>
        /// <param name="targetFormId">上级单据的标识符（已知）</param>
        /// <param name="targetEntityKey">上级单据的单据体的标识符（已知）</param>
        /// <param name="targetEntityIds">上级单据的单据体的标识（已知）</param>
        /// <returns>查找查询出的上级单据的源单的单据体标识符（未知）</returns>
        private static HashSet<long> GetSrcEntityIdsByInsts(BusinessFlowInstanceCollection insts, string srcFormId, string srcEntityKey,
            string targetFormId, string targetEntityKey, HashSet<long> targetEntityIds)
        {
            HashSet<long> ids = new HashSet<long>();
            //1. 以防万一做一个非空判断。
            if (insts == null || insts.Count == 0)
            {
                return ids;
            }
            //2. 获取出上级实体在数据中的tableNumber
            string targetTableNumber = LoadTableNumber(targetFormId, targetEntityKey);

            //3. 上面目的仅仅是获取出上级实体在数据中的tableNumber。继续把上级找到，通过它来查询出源单。
            List<RouteTreeNode> allNodes = new List<RouteTreeNode>();
            foreach (BusinessFlowInstance inst in insts)
            {
                //3.1 根据上级单据的一个单据体ID查询出上级（表格式）的一个单据头
                List<RouteTreeNode> nodes = inst.SerarchTargetFormNodes(targetTableNumber);

                //3.2 接受出查询出来的单据头的一行。如果它是查询出来的上级单据的单据体的ID中的其中的一个。
                foreach (RouteTreeNode node in nodes)
                {
                    long id = node.Id.EId;
                    if (targetEntityIds.Contains(id))
                    {
                        allNodes.Add(node);
                    }
                }
            }

            string srcTableNumber = LoadTableNumber(srcFormId, srcEntityKey);

            // Each kept node is walked up to the root. Example: if bj entry 11 has sj entry 7 as
            // its parent, 7 is collected; any further ancestor in the same table is added too.
            foreach (RouteTreeNode itemNode in allNodes)
            {
                for (RouteTreeNode node = itemNode.ParentNode; node != null; node = node.ParentNode)
                {
                    if (StringUtils.EqualsIgnoreCase(node.Id.Tbl, srcTableNumber) && !ids.Contains(node.Id.EId))
                    {
                        ids.Add(node.Id.EId);
                    }
                }
            }
            return ids;
        }
        /// <summary>
        /// 查找上级单据的业务流程实例
        /// </summary>
        /// <param name="formId">上级单据的标识符</param>
        /// <param name="entityKey">上级单据的单据体的标识符</param>
        /// <param name="entityIds">上级单据的单据体的ids</param>
        private static BusinessFlowInstanceCollection LoadBFInstances(string formId, string entityKey, long[] entityIds)
        {
            LoadInstancesByEntityIdArgs args = new LoadInstancesByEntityIdArgs(formId, entityKey, entityIds);

            //加载实例对象
            return BusinessFlowDataServiceHelper.LoadInstancesByEntityId(ccc, args);
        }
        /// <summary>
        /// 返回实体在数据库里的真实表名
        /// </summary>
        private static string LoadTableNumber(string formId, string entityKey)
        {
            // A missing table definition yields an empty string instead of a table number.
            TableDefine td = BusinessFlowServiceHelper.LoadTableDefine(ccc, formId, entityKey);
            if (td == null)
            {
                return string.Empty;
            }
            return td.TableNumber;
        }

        /// <summary>
        /// 展示采购订单待选择列表
        /// </summary>
        private static void ShowPOList(long[] poBillIds)
        {
            ListShowParameter listParam = new ListShowParameter();
            listParam.FormId = "PUR_PurchaseOrder";
            listParam.ListFilterParameter.Filter = string.Format(" FID in ({0}) ", string.Join(",", poBillIds));
        }
    }
}
