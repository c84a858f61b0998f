/*
 * Rebuilds the receipt entries of each receipt bill generated from receivable notes so that there
 * is one row per settlement type. In OnAfterCreateLink, a model proxy is pointed at each target
 * header and any receipt entries the conversion created are cleared. It then checks that the
 * source entries' actual receipt amounts total more than zero. Finally it adds one entry row for
 * each distinct settlement type, holding the summed amount of that type, and writes the grand
 * total to the header's receive and actual receive amounts.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.ReceivableNote
{
    /// <summary>
    /// 应收账款通知单  -- 回款单
    /// </summary>
    [Description(" 应收账款通知单—收款单，单据转换插件")]
    public class ReceivableNoteToRecBillConvert : AbstractDECommonConvert
    {
        /// <summary>
        /// 实体常量
        /// </summary>
        protected const string RECEIVEBILLENTRY = "RECEIVEBILLENTRY";

        /// <summary>
        /// 分录实体常量
        /// </summary>
        protected const string RECEIVEBILLSRCENTRY = "RECEIVEBILLSRCENTRY";


        /// <summary>
        /// 新建关联关系的表体记录之后，更新引用转换新生成的目标单据
        /// </summary>
        /// <param name="e"></param>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            var targetBillHead = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            //生成目标单据的时候, 单据体按结算方式对应单据的结算方式和金额字段下推到单据的,而多张单据下推产生一张单据时
            var modelProxy = GetModelProxy(e);
            foreach (var t in targetBillHead)
            {
                // The proxy must point at the current bill before CreateNewEntryRow, so that the
                // rows created below belong to this bill and can be read back through
                // receivebillEntry by index i.
                modelProxy.DataObject = t.DataEntity;
                var receivebillEntry = t.DataEntity[RECEIVEBILLENTRY] as DynamicObjectCollection;
                if (receivebillEntry != null && receivebillEntry.Count > 0)
                {
                    // Clearing first keeps row i created in the loop aligned with index i in
                    // receivebillEntry.
                    receivebillEntry.Clear();
                }
                var srcEntry = t.DataEntity[RECEIVEBILLSRCENTRY] as DynamicObjectCollection;
                decimal ci = srcEntry.Sum(c => Convert.ToDecimal(c["REALRECAMOUNT"]));//单据源所有金额总合计不能为0
                // A zero or net-negative total, such as source rows of 100 and -100, stops the
                // conversion with an error.
                if (ci <= 0)
                {
                    throw new KDException("", ResManager.LoadKDString("非常抱歉，不满足条件：可下推的金额合计需要大于0。。", "016025000000410", SubSystemType.DE));
                }
                //按结算方式分类分组后的单据源单据体
                var ret = srcEntry.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_Id"));
                int i = 0;
                decimal amount = 0;
                foreach (var data in ret)
                {
                    modelProxy.CreateNewEntryRow(e.TargetBusinessInfo.Entrys.FirstOrDefault(c => c.EntryName.Equals(RECEIVEBILLENTRY, StringComparison.OrdinalIgnoreCase)), i);
                    var sourceEntry = srcEntry.Where(d => d["SRCSETTLETYPEID_ID"].ToString() == data["SRCSETTLETYPEID_ID"].ToString());//相同属性的行需要合并
                    var sum = sourceEntry.Sum(d => Convert.ToDecimal(d["REALRECAMOUNT"]));

                    receivebillEntry[i]["SETTLETYPEID_ID"] = data["SRCSETTLETYPEID_ID"];
                    receivebillEntry[i]["SETTLETYPEID"] = data["SRCSETTLETYPEID"];
                    // The same per-type sum goes into the total, settlement and actual receipt
                    // amounts of the new row.
                    receivebillEntry[i]["RECTOTALAMOUNTFOR"] = sum;
                    receivebillEntry[i]["SETTLERECAMOUNTFOR"] = sum;
                    receivebillEntry[i]["REALRECAMOUNTFOR"] = sum;
                    amount += sum;
                    i++;
                }
                //汇总金额付值
                modelProxy.DataObject["RECEIVEAMOUNTFOR"] = amount;
                modelProxy.DataObject["REALRECAMOUNTFOR"] = amount;
            }
        }
    }
}
