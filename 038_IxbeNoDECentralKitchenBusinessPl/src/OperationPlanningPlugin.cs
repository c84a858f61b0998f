/*
 * Hides scheduling-related parts of the operation-plan edit form when the shared base class
 * reports central-kitchen mode. It works through HideControls, which AfterBindData calls so the
 * hiding happens on each data bind. The list plugin beside it adds GetQueryDatas, which builds a
 * QueryBuilderParemeter and runs it through QueryServiceHelper with the view's context.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Util;
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List.PlugIn.Args;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [Description("工序计划编辑插件")]
    public class OperationPlanningEdit : AbstractCKBillPlugin
    {
        /// <summary>
        /// 隐藏工序计划控件
        /// </summary>
        private void HideControls()
        {
            // Outside central-kitchen mode nothing is hidden, so the full form appears. In that
            // mode the schedule and outsourcing tabs and both the activity and plan-date
            // group/panel pairs are removed.
            if (IsCentralKichen)
            {
                HideControl("FTab_Schedule");
                HideControl("FTab_OutSrc");
                HideControl("FGropActivity");
                HideControl("F_JALMEREN_OPeration_activity_Panel");
                HideControl("FGropPlanDate");
                HideControl("F_JALMEREN_Plan_Date_Panel");
            }
        }
        #region 重载方法
        /// <summary>
        /// The base handler runs first; HideControls then runs on every bind, because the same form
        /// can be rebound.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            HideControls();
        }
        #endregion
    }

    [Description("工序计划列表插件")]
    public class OperationPlanningList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "":
                    break;
            }
        }
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "":
                    break;
            }
        }
        public override void PrepareFilterParameter(FilterArgs e)
        {
            e.AppendQueryFilter("");
            e.AppendQueryOrderby("");
        }

        /// <summary>
        /// Returns the collection that QueryServiceHelper builds from the form id, filter and
        /// selected fields set in the parameter.
        /// </summary>
        public DynamicObjectCollection GetQueryDatas()
        {
            QueryBuilderParemeter param = new QueryBuilderParemeter()
            {
                FormId = "",
                FilterClauseWihtKey = "",
                SelectItems = SelectorItemInfo.CreateItems("", "","")
            };

            DynamicObjectCollection result = Kingdee.BOS.ServiceHelper.QueryServiceHelper.GetDynamicObjectCollection(base.Context, param);
            return result;
        }
    }
}
