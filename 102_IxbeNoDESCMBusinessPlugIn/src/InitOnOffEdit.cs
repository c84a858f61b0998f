/*
 * After the form binds its data, every FEntityAction row whose stock organization is not a shop
 * organization is removed, and the entry is redrawn. Each row is checked with its own database
 * count.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Linq;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 门店库存初始化反初始化表单插件
    /// </summary>
    [System.ComponentModel.Description("门店库存初始化反初始化表单插件")]
    public class InitOnOffEdit : AbstractCYDynamicFormPlugIn
    {
        /// <summary>
        /// 绑定后填充单据体数据
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            Entity entity = this.View.Model.BusinessInfo.GetEntity("FEntityAction");
            var entityCol = View.Model.GetEntityDataObject(entity).ToList();
            // Rows are deleted from last to first, so a deletion shifts only rows already visited.
            // The indices into the separate list still match the model's rows.
            for (int i = entityCol.Count - 1; i >= 0; i--)
            {
                //当前组织是否门店,非门店的行需要删除
                if (!IsShop(Convert.ToInt32(entityCol[i]["StockOrgId"])))
                {
                    View.Model.DeleteEntryRow("FEntityAction", i);
                }
            }
            View.UpdateView("FEntityAction");
        }
        /// <summary>
        /// 是否门店
        /// </summary>
        private bool IsShop(int orgId)
        {
            // A row counts as a shop only when an organization matches the id, the document and
            // forbid status filters, and the organization form filter.
            var sql = string.Format(@"select count(*) from T_ORG_ORGANIZATIONS where FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' and FORGFORMID=109 and FOrgID={0}", orgId);
            int result = DBUtils.ExecuteScalar<int>(this.Context, sql, 0);
            return result > 0;
        }

    }
}
