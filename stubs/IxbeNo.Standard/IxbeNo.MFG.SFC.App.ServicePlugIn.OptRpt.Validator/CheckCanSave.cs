// Stand-in for the platform maker's standard modules: the manufacturing module's check that an
// operation report may be saved: one whose stored copy (the operation option's OldData) is submitted
// or audited (B, C) may not. The operation infos handed in are not read (the stand-in has none).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt.Validator
{
    public class CheckCanSave : AbstractValidator
    {
        public List<DynamicObject> lstOpInfos { get; set; }
        public OperateOption option { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            List<DynamicObject> stored;
            if (option == null || !option.TryGetVariableValue("OldData", out stored)) return;
            foreach (ExtendedDataEntity bill in dataEntities)
            {
                var copy = stored.FirstOrDefault(o => Convert.ToString(o.PkValue) == Convert.ToString(bill.DataEntity.PkValue));
                string status = copy == null ? null : Convert.ToString(copy["DocumentStatus"]);
                if (status != "B" && status != "C") continue;
                validateContext.AddError(bill.DataEntity, new ValidationErrorInfo("DocumentStatus", Convert.ToString(bill.DataEntity.PkValue), bill.DataEntityIndex, 0, "CheckCanSave",
                    string.Format("工序汇报{0}已提交或审核，不能保存！", bill.BillNo), "保存检查"));
            }
        }
    }
}
