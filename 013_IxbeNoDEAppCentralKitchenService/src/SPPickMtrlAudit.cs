/*
 * Runs after the pick-material operation's transaction ends. The operated bills are filtered by
 * SQL to those of one fixed bill type with a nonzero FDEPTSTOCKID. The remaining bills are pushed
 * through a fixed conversion rule from SP_PickMtrl to STK_MISCELLANEOUS. The resulting bills are
 * saved as drafts, and a failed draft throws a KDException that carries every result message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    public class SPPickMtrlAudit : AbstractOperationServicePlugIn
    {
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            IxbeNo.DE.Contracts.ICommonService commonService = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<IxbeNo.DE.Contracts.ICommonService>();
            string ids = GetIdString(e.DataEntitys);
            // The ids come from the entities' own Id values and form the IN list. The bill type id
            // and the zero check are fixed in the query.
            var sql = $@"SELECT FID,FSTOCKORGID,FBILLNO FROM T_SP_PICKMTRL WHERE FID in ({ids}) AND FBILLTYPE = '3b8d043c962f4d1d8d669c37314f2311' AND FDEPTSTOCKID <> 0 ";
            var list = DBUtils.ExecuteDynamicObject(this.Context, sql); 
            if (list.Count() > 0)
            {
                //调用创建其他入库单的方法
                CreateAskGoodsFromMRB(list); 
            }
        }
        /// <summary>
        /// Builds a comma-separated list of entity ids. For example, ids 5 and 7 give "5,7", and no
        /// entities give an empty string.
        /// </summary>
        private string GetIdString(DynamicObject[] objs)
        {
            if (objs.Count() < 1)
            {
                return "";
            }
            List<string> lids = new List<string>();
            foreach (var item in objs)
            {
                lids.Add(item["Id"].ToString());
            }
            var ids = string.Join(",", lids);
            return ids;
        }
        /// <summary>
        /// 创建其他入库单
        /// </summary>
        /// <param name="objs"></param>
        private void CreateAskGoodsFromMRB(DynamicObjectCollection objs)
        {
            if (objs.Count() < 1)
            {
                return;
            }
            IMetaDataService metaDataService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();

            //获取单据转换规则元数据
            List<ConvertRuleElement> converRules = metaDataService.GetConvertRules(this.Context, "SP_PickMtrl", "STK_MISCELLANEOUS");
            //获取单据转换规则ID
            ConvertRuleElement rule = converRules.FirstOrDefault(t => t.Key == "610065e1-c70c-404b-b41b-a32bc5571245");
            ServiceFactory.CloseService(metaDataService);
            if (rule == null)
            {
                return;
            }

            //选中的数据
            ListSelectedRow[] rows = new ListSelectedRow[objs.Count()];
            for (int i = 0; i < objs.Count(); i++)
            {
                var item = objs[i];
                // Each selected row is identified by the bill's FID with an empty entry key, and
                // the row also carries the bill's FBILLNO.
                ListSelectedRow lsr = new ListSelectedRow(((object)item["FID"]).ToString(), "", 0, "SP_PickMtrl");
                lsr.BillNo = ((object)item["FBILLNO"]).ToString();
                rows[i] = lsr;
            }
            IConvertService conService = Kingdee.BOS.App.ServiceHelper.GetService<IConvertService>();
            // Pushes the rows with the chosen rule; the target extended entities are then
            // unwrapped to their plain data objects.
            ConvertOperationResult convertOptResult = conService.Push(this.Context, new PushArgs(rule, rows), null, true);
            DynamicObject[] objTargetArray = convertOptResult.TargetDataEntities.Select(p => p.DataEntity).ToArray();
            ServiceFactory.CloseService(conService);
            //保存方案 其他入库单单据编码跳号
            for (int i = 0; i < objTargetArray.Length; i++)
            {
                // Blanking BillNo before drafting drops any number the push filled in.
                objTargetArray[i]["BillNo"] = "";
            }

            FormMetadata MRBmetadata = (FormMetadata)metaDataService.Load(this.Context, "STK_MISCELLANEOUS", true);
            OperateOption option = OperateOption.Create();
            // Warnings are not ignored for the draft save.
            OperateOptionUtils.SetIgnoreWarning(option, false);
            IDraftService draftService = Kingdee.BOS.App.ServiceHelper.GetService<IDraftService>();
            IOperationResult result = draftService.Draft(this.Context, MRBmetadata.BusinessInfo, objTargetArray, option, "");

            if (result != null && !result.IsSuccess)
            {
                StringBuilder msgbuilder = new StringBuilder();
                for (int i = 0; i < result.OperateResult.Count; i++)
                {
                    msgbuilder.AppendLine(result.OperateResult[i].Message);
                }
                // The operation messages are joined line by line into one exception, which
                // propagates out of EndOperationTransaction.
                throw new KDException("", msgbuilder.ToString());
            }
            ServiceFactory.CloseService(draftService);
        }
    }
}
