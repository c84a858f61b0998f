/*
 * Blocks unaudit of scheme center records when any of them already has a generated calendar.
 * BeginOperationTransaction joins the records' Ids into a comma list, IsCreatedCalendar looks for
 * a calendar header whose FSCHEMECALRULEID is in that list, and a hit cancels the operation and
 * throws a validation exception before the base method runs.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.CRM.ServicePlugIn
{
    /// <summary>
    /// 方案中心反审核操作插件
    /// </summary>
    [Description("方案中心反审核操作插件")]
    public class UnAudit : AbstractOperationServicePlugIn
    {
        private const string ORMENTITYKEY_RULEDATA = "SchemeCenterEntry";
        private const string ENTITYKEY_RULEDATA = "FEntity";

        /// <summary>开启事务调用</summary>
        /// <remarks>基类先开启事务,然后调用此方法</remarks>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            string FIDS = "";
            e.DataEntitys.ToList().ForEach(obj =>
            {
                // Ids 5 and 7 give the list 5,7.
                FIDS = FIDS.Length == 0 ? obj["Id"].ToString() : FIDS + "," + obj["Id"].ToString();
            });

            if (this.IsCreatedCalendar(FIDS))
            {
                // Throwing here rejects the whole batch, not only the record that has a calendar.
                e.CancelOperation = true;
                string description = ResManager.LoadKDString("该方案计划已经生成方案日历，不允许反审核，如一定要反审核计划，请先将对应生成日历删除！","016025000000413");
                throw new KDExceptionValidate("convert", description, description);
            }

            base.BeginOperationTransaction(e);
        }

        /// <summary>
        /// 判断方案计划是否有生成日历
        /// </summary>
        /// <param name="FIDS">方案ID：多个,分割</param>
        /// <returns></returns>
        private bool IsCreatedCalendar(string FIDS)
        {
            StringBuilder sbSQL = new StringBuilder();
            sbSQL.AppendLine(string.Format("SELECT TOP 1 1 FROM t_CRM_SchemeCalendar WHERE FSCHEMECALRULEID IN ({0})", FIDS));
            // ExecuteScalar yields null when no row matches; Convert.ToInt32(null) gives 0, so the
            // method returns false.
            if (Convert.ToInt32(Kingdee.BOS.App.Data.DBUtils.ExecuteScalar(this.Context, sbSQL.ToString(), null)) == 1)
            {
                return true;
            }
            return false;
        }
    }
}
