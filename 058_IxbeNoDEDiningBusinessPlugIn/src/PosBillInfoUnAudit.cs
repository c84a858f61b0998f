/*
 * Operation plug-in that stops un-auditing POS bills which already feed a food sales list. At the
 * start of the transaction it looks up each entity's downstream sales bill through the link table.
 * It collects the matching bill numbers, then cancels and throws one exception that lists them
 * all.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System.Linq;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 主要功能：POS账单反审核，如果该单据已生成下游【食品销售清单】，不允许反审核操作
    /// </summary>

    [Description("POS账单反审核插件")]
    public class PosBillInfoUnAudit : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 操作事务开始插件
        /// </summary>
        /// <param name="e"></param> 
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            if (e.DataEntitys.Count() > 0)
            {
                string billNos = "";
                foreach (DynamicObject dyObj in e.DataEntitys)
                {
                    //是否已生成下游食品销售清单
                    var sql = string.Format(
                        @"select distinct a.fbillno  from pos_billinfo a
inner join t_talnovel_postopossalebill b on a.billid=b.POSBILLID and a.fshopid=b.SHOPID
inner join T_TALNOVEL_POSSalesBill c on b.POSSALEBILLID=c.fid
where a.fid ={0} and a.fdocumentstatus='C'",
                        Convert.ToInt64(dyObj["Id"]));

                    DynamicObjectCollection dy = DBUtils.ExecuteDynamicObject(this.Context, sql);

                    if (dy != null && dy.Count > 0)
                    {
                        //存在下游单据，取消反审核
                        billNos += dy[0]["fbillno"].ToString() + ",";
                    }

                }
                if (!string.IsNullOrEmpty(billNos))
                {
                    e.CancelOperation = true;
                    var message = string.Format("单据编号为{0}的POS账单已生成食品销售清单，请先删除食品销售清单！！", billNos.TrimEnd(','));
                    // Throwing leaves the method here, so base.BeginOperationTransaction runs only
                    // when no bill has a downstream sales list.
                    throw new Exception(message);
                }
            }

            base.BeginOperationTransaction(e);
        }
    }
}
