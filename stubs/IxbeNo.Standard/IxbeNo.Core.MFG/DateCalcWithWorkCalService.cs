// Stand-in for the platform maker's standard modules: the manufacturing module's date calculation by
// work calendar. A row's destination date is its source date moved forward (or back) by the material's
// lead time for the row's base quantity (T_BD_MATERIALPLAN: FFIXLEADTIME days, plus FVARLEADTIME days
// per FVARLEADTIMELOTSIZE units, rounded up), counting only the working days (FDATESTYLE '1') of the
// calendar of the row's owner (T_ENG_WORKCAL: FUSEORGID, FCALUSERTYPE, FCALUSERID; days in
// T_ENG_WORKCALDATA: FID, FDAY); an owner without a calendar counts every day.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.MFG.BizService.ServiceExpr;

namespace IxbeNo.Core.MFG
{
    public class DateCalcWithWorkCalService : FormBusinessService
    {
        public DateCalcWithWorkCalService(DateCalcByCalendarExpr expr)
        {
            Name = "DateCalcWithWorkCal";
            Expr = expr;
        }

        public DateCalcByCalendarExpr Expr { get; private set; }

        /// <summary>The key of the entity whose rows the calculation sets.</summary>
        public string EntityKey(BusinessInfo info)
        {
            return info.GetField(Expr.DstDateFieldKey).EntityKey;
        }

        /// <summary>Sets the row's destination date.</summary>
        public void DoAction(Context ctx, BusinessInfo info, DynamicObject row)
        {
            object start = Value(info, row, Expr.SrcDateFieldKey);
            if (start == null) return;
            var lead = DBUtils.ExecuteDynamicObject(ctx, "SELECT FFIXLEADTIME, FVARLEADTIME, FVARLEADTIMELOTSIZE FROM T_BD_MATERIALPLAN WHERE FMATERIALID = @m",
                null, null, System.Data.CommandType.Text, new SqlParam("@m", KDDbType.Int64, Convert.ToInt64(Value(info, row, Expr.MaterialFieldKey) ?? 0L))).FirstOrDefault();
            decimal days = 0;
            if (lead != null)
            {
                decimal lot = Convert.ToDecimal(lead["FVARLEADTIMELOTSIZE"]);
                days = Convert.ToDecimal(lead["FFIXLEADTIME"]) + (lot > 0 ? Math.Ceiling(Convert.ToDecimal(lead["FVARLEADTIME"]) * Convert.ToDecimal(Value(info, row, Expr.BaseQtyFieldKey) ?? 0m) / lot) : 0);
            }
            var workDays = new HashSet<DateTime>(DBUtils.ExecuteDynamicObject(ctx, @"SELECT D.FDAY FROM T_ENG_WORKCAL C JOIN T_ENG_WORKCALDATA D ON D.FID = C.FID
                WHERE C.FUSEORGID = @org AND C.FCALUSERTYPE = @type AND C.FCALUSERID = @owner AND D.FDATESTYLE = '1'", null, null, System.Data.CommandType.Text,
                new SqlParam("@org", KDDbType.Int64, Convert.ToInt64(Value(info, row, Expr.MainOrgFieldKey) ?? 0L)),
                new SqlParam("@type", KDDbType.Int32, (int)Expr.CalRefIdFieldType),
                new SqlParam("@owner", KDDbType.Int64, Convert.ToInt64(Value(info, row, Expr.CalRefIdFieldKey) ?? 0L))).Select(r => Convert.ToDateTime(r["FDAY"]).Date));
            DateTime date = Convert.ToDateTime(start);
            for (int guard = 0; days > 0 && guard < 3660; guard++)
            {
                date = date.AddDays(Expr.IsForwardCalc ? 1 : -1);
                if (workDays.Count == 0 || workDays.Contains(date.Date)) days--;
            }
            Field dst = info.GetField(Expr.DstDateFieldKey);
            Owner(info, row, dst)[dst.PropertyName] = date;
        }

        /// <summary>A field's value on the row or its bill (a base data field: its id).</summary>
        private static object Value(BusinessInfo info, DynamicObject row, string key)
        {
            Field field = info.GetField(key);
            if (field == null) return null;
            DynamicObject owner = Owner(info, row, field);
            if (field is BaseDataField)
            {
                if (owner.DynamicObjectType.Properties.Contains(field.PropertyName + "_Id")) return owner[field.PropertyName + "_Id"];
                var o = owner.DynamicObjectType.Properties.Contains(field.PropertyName) ? owner[field.PropertyName] as DynamicObject : null;
                return o == null ? null : o["Id"];
            }
            return owner.DynamicObjectType.Properties.Contains(field.PropertyName) ? owner[field.PropertyName] : null;
        }

        private static DynamicObject Owner(BusinessInfo info, DynamicObject row, Field field)
        {
            return field.Entity == info.Entrys[0] && row.Parent is DynamicObject ? (DynamicObject)row.Parent : row;
        }
    }
}
