// Stand-in for the platform maker's standard modules: the cost accounting plug-ins' shared functions:
// an accounting range's division basis (T_HS_ACCTGRANGE.FDIVIDEDBASIS; 0 without a range), the
// subsystem's current year and period (system profile, as IxbeNo.FIN.ServiceHelper reads it), a
// drop-down filled with values, and the names of a multi-select base data field's rows.
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeNo.FIN.ServiceHelper;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.FIN.HS.Business.PlugIn
{
    public static class CommonBusinessUtils
    {
        public static int GetDividBasic(Context ctx, long acctSystemId, long acctOrgId, long acctPolicyId)
        {
            string sql = "SELECT FDIVIDEDBASIS FROM T_HS_ACCTGRANGE WHERE FACCTGSYSTEMID = @SystemId AND FACCTGORGID = @OrgId AND FACCTPOLICYID = @PolicyId";
            return DBUtils.ExecuteScalar<int>(ctx, sql, 0, new SqlParam("@SystemId", KDDbType.Int64, acctSystemId),
                new SqlParam("@OrgId", KDDbType.Int64, acctOrgId), new SqlParam("@PolicyId", KDDbType.Int64, acctPolicyId));
        }

        /// <summary>The cost accounting's current year and period; both 0 when it has none.</summary>
        public static void GetSystemCurYearPeriod(Context ctx, long acctSystemId, long acctOrgId, long acctPolicyId, ref int curYear, ref int curPeriod)
        {
            curYear = CommonServiceHelper.Profile(ctx, acctSystemId, acctOrgId, acctPolicyId, "HS", "CurrentYear");
            curPeriod = CommonServiceHelper.Profile(ctx, acctSystemId, acctOrgId, acctPolicyId, "HS", "CurrentPeriod");
        }

        /// <summary>The drop-down of the key lists the values (each its own caption).</summary>
        public static void BindComboxByKey(Context ctx, IDynamicFormView view, List<string> values, string key)
        {
            var items = values.Select(v => new EnumItem { Value = v, Caption = new LocaleValue(v) }).ToList();
            ((ComboFieldEditor)view.GetFieldEditor(key, 0)).SetComboItems(items);
        }

        /// <summary>The Name of each row's base data object (under the key), joined by the tag.</summary>
        public static string GetMutiSelectBaseDataName(Context ctx, DynamicObjectCollection rows, string key, string tag)
        {
            if (rows == null) return string.Empty;
            return string.Join(tag, rows.Select(r => Convert.ToString(((DynamicObject)r[key])["Name"])));
        }
    }
}
