// Stand-in for the platform maker's standard modules: the supply chain's check that each row's
// material is allocated to the bill's production organisation: where that organisation is not the
// bill's main one, some material of the row's material's master (T_BD_MATERIAL: FMATERIALID, FMASTERID,
// FUSEORGID) must be used by it; else the row is an error.
using System;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using IxbeNo.SCM.App.Validator;

namespace IxbeNo.SCM.App.Stock.ServicePlugIn.SP.Validators
{
    public class MtrlHasAllocatedToPrdOrgValidator : AbstractValidator
    {
        public string ORM_MainOrgId { get; set; }
        public string ORM_PrdOrgId { get; set; }
        public string ORM_Entity { get; set; }
        public string ORM_MaterialId { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                object prdOrg = ValidatorRows.Value(bill.DataEntity, null, ORM_PrdOrgId);
                if (ValidatorRows.IsEmpty(prdOrg) || Convert.ToString(prdOrg) == Convert.ToString(ValidatorRows.Value(bill.DataEntity, null, ORM_MainOrgId))) continue;
                var rows = ValidatorRows.Of(bill.DataEntity, validateContext.BusinessInfo, ORM_Entity);
                for (int i = 0; i < rows.Count; i++)
                {
                    object material = ValidatorRows.Value(rows[i], null, ORM_MaterialId);
                    if (ValidatorRows.IsEmpty(material)) continue;
                    int used = DBUtils.ExecuteScalar(ctx, @"SELECT COUNT(1) FROM T_BD_MATERIAL M JOIN T_BD_MATERIAL A ON A.FMASTERID = M.FMASTERID
                        WHERE M.FMATERIALID = @m AND A.FUSEORGID = @org", 0, new SqlParam("@m", KDDbType.Int64, Convert.ToInt64(material)), new SqlParam("@org", KDDbType.Int64, Convert.ToInt64(prdOrg)));
                    if (used > 0) continue;
                    validateContext.AddError(bill.DataEntity, new ValidationErrorInfo(ORM_MaterialId, Convert.ToString(bill.DataEntity.PkValue), bill.DataEntityIndex, i, "MtrlHasAllocatedToPrdOrg",
                        string.Format("第{0}行：物料未分配到生产组织！", i + 1), "分配至生产组织检查"));
                }
            }
        }
    }
}
