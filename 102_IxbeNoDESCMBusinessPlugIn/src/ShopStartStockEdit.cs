/*
 * After the data is bound, removes from FEntity every row whose StockOrgId fails the organization
 * check in IsShop, then refreshes the grid. Each row costs one database query.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    [Description("门店库存启用表单插件")]
    public class ShopStartStockEdit : AbstractCYDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            Entity entity = this.View.Model.BusinessInfo.GetEntity("FEntity");
            List<DynamicObject> list = this.View.Model.GetEntityDataObject(entity).ToList();
            // Rows are walked from the end, so deleting row i leaves the indices of the rows still
            // to visit unchanged.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (!IsShop(Convert.ToInt32(list[i]["StockOrgId"])))
                {
                    this.View.Model.DeleteEntryRow("FEntity", i);
                }
            }
            this.View.UpdateView("FEntity");
        }

        /// <summary>
        /// 是否门店
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        private bool IsShop(int orgId)
        {
            // Counts T_ORG_ORGANIZATIONS rows that have the given FOrgID, bound as @OrgId, and
            // fixed FDOCUMENTSTATUS, FFORBIDSTATUS and FORGFORMID values. A count above zero
            // returns true.
            string sql = @"select count(*) from T_ORG_ORGANIZATIONS 
                        where FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' and FORGFORMID=109 and FOrgID=@OrgId";
            int cnt = DBUtils.ExecuteScalar<int>(this.Context, sql, 0, new SqlParam("@OrgId", KDDbType.Int32, orgId));

            return cnt > 0;
        }
    }
}
