/*
 * Audit check for the material mapping table that rejects entities on two grounds. First, two or
 * more entities in the same batch share a use organisation. Second, the table already holds a row
 * for that organisation with document status 'C' and forbid status 'A'. The first check groups the
 * batch by UseOrgId_Id. The second sends one SQL query over all batch org IDs and maps each
 * returned org back to a batch entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.MaterielMapping
{
    /// <summary>
    /// 映射关系表审核时校验：不允许存在相同组织单据状态为已审核或提交的方案
    /// </summary>
    class MaterielMappingAuditValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Kingdee.BOS.Context ctx)
        {
            if (dataEntities == null || dataEntities.Length <= 0)
            {
                return;
            }
            var list = dataEntities.GroupBy(p => Convert.ToInt64(p["UseOrgId_Id"]));
            string strError;
            ValidationErrorInfo valErrorInfo;
            foreach (var item in list)
            {
                // Example: with orgs 100, 100 and 200, both entities in group 100 get the error
                // and 200 passes this step.
                if (item.Count() > 1)
                {
                    foreach (var itemData in item)
                    {
                        strError = string.Format("方案编码为“{0}”的物料关系映射表,存在同组织的待审核方案。",
                                itemData.BillNo);
                        valErrorInfo = new ValidationErrorInfo("",
                            itemData["Id"].ToString(), itemData.DataEntityIndex, itemData.RowIndex, "0",
                            strError, "", ErrorLevel.Error);
                        validateContext.AddError(itemData, valErrorInfo);
                    }
                }
            }
            // The list may repeat an ID, which is harmless inside IN. It is never empty here
            // because the empty case returned above.
            List<long> orgList = dataEntities.Select(p => Convert.ToInt64(p["UseOrgId_Id"])).ToList();
            //查询已经有正常的方案
            string strSql = string.Format("SELECT FUSEORGID FROM T_SCMS_MATERIELMAP WHERE FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' and fuseorgid in ({0})"
                , string.Join(",", orgList));
            DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(this.Context, strSql, null, null, CommandType.Text);
            if (objs != null && objs.Count > 0)
            {
                foreach (var orgId in objs)
                {
                    // FirstOrDefault picks only the first batch entity with that org, so when
                    // several share it, only that one gets this error. Each duplicate row in the
                    // result adds the same error again.
                    var drs = dataEntities.FirstOrDefault(
                        p => Convert.ToInt64(p["UseOrgId_Id"]) == Convert.ToInt64(orgId["FUSEORGID"]));
                    strError = string.Format("方案编码为“{0}”的物料关系映射表,已存在该组织的有效方案。",
                            drs.BillNo);
                    valErrorInfo = new ValidationErrorInfo("",
                        drs["Id"].ToString(), drs.DataEntityIndex, drs.RowIndex, "0",
                        strError, "", ErrorLevel.Error);
                    validateContext.AddError(drs, valErrorInfo);


                }
            }
        }
    }
}
