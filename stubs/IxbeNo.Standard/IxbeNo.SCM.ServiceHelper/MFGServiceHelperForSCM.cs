// Stand-in for the platform maker's standard modules: the manufacturing services the supply chain calls.
// A forward BOM expansion: each source row is a top row (level 0) expanded through its BOM's rows
// (T_ENG_BOM, T_ENG_BOMCHILD), and each child in turn through the newest approved, unforbidden BOM of its
// material, down to the option's level. A row's quantity is its immediate parent's base quantity times its
// BOM row's numerator / denominator (that rate and the rate accumulated from the top beside it; the scrap
// rate and fixed scrap given, not added), taken to the material's base unit when asked. The rows are the
// entity BomExpandResult of the form description MFG_BomExpandResult, their materials read as it reads them;
// the result is kept under the option's id until it is cleared. The valid date is not regarded: the BOM
// rows here carry no effective dates.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxbeNo.Core.SCM.Args;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.SCM.ServiceHelper
{
    public static class MFGServiceHelperForSCM
    {
        private static readonly Dictionary<string, DynamicObject> results = new Dictionary<string, DynamicObject>();

        public static DynamicObject ExpandBomForward(Context ctx, List<DynamicObject> sourceRows, MemBomExpandOption option)
        {
            var result = new DynamicObject(MetaDataServiceHelper.GetFormMetaData(ctx, "MFG_BomExpandResult").BusinessInfo.GetDynamicObjectType());
            var rows = (DynamicObjectCollection)result["BomExpandResult"];
            foreach (DynamicObject source in sourceRows)
            {
                DynamicObject top = NewRow(rows, null, 0, Convert.ToInt64(source["MaterialId_Id"]), 1, Convert.ToDecimal(source["NeedQty"]));
                top["SRCSEQNO"] = source["SrcSeqNo"];
                top["AuxPropId_Id"] = source["AuxPropId"];
                top["NeedDate"] = source["NeedDate"];
                Expand(ctx, rows, top, Convert.ToInt64(source["BomId_Id"]), option);
            }
            DBServiceHelper.LoadReferenceObject(ctx, rows.ToArray(), rows.DynamicCollectionItemPropertyType, false);
            lock (results) results[option.BomExpandId ?? string.Empty] = result;
            return result;
        }

        public static void ClearBomExpandResult(Context ctx, MemBomExpandOption option)
        {
            lock (results) results.Remove(option.BomExpandId ?? string.Empty);
        }

        private static void Expand(Context ctx, DynamicObjectCollection rows, DynamicObject parent, long bomId, MemBomExpandOption option)
        {
            int level = Convert.ToInt32(parent["BOMLEVEL"]) + 1;
            if (bomId == 0 || level > option.ExpandLevelTo) return;
            var children = DBUtils.ExecuteDynamicObject(ctx, "SELECT FMATERIALID, FUNITID, FNUMERATOR, FDENOMINATOR, FSCRAPRATE, FFIXSCRAPQTY FROM T_ENG_BOMCHILD WHERE FID = @bom ORDER BY FENTRYID",
                null, null, CommandType.Text, new SqlParam("@bom", KDDbType.Int64, bomId));
            foreach (DynamicObject child in children)
            {
                long material = Convert.ToInt64(child["FMATERIALID"]);
                decimal denominator = Convert.ToDecimal(child["FDENOMINATOR"]);
                decimal rate = denominator == 0 ? 0 : Convert.ToDecimal(child["FNUMERATOR"]) / denominator;
                decimal toBase = option.IsConvertUnitQty ? Kingdee.BOS.Host.PlatformConvertService.UnitToBase(ctx, material, Convert.ToInt64(child["FUNITID"])) : 1;
                DynamicObject row = NewRow(rows, parent, level, material, rate, Convert.ToDecimal(parent["BASEQTY"]) * rate);
                row["BASEQTY"] = Convert.ToDecimal(row["QTY"]) * toBase;
                row["ScrapRate"] = Convert.ToDecimal(child["FSCRAPRATE"]);
                row["BaseFixScrapQty"] = Convert.ToDecimal(child["FFIXSCRAPQTY"]) * toBase;
                long next = DBUtils.ExecuteDynamicObject(ctx, "SELECT FID FROM T_ENG_BOM WHERE FMATERIALID = @material AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ORDER BY FAPPROVEDATE DESC, FID DESC",
                    null, null, CommandType.Text, new SqlParam("@material", KDDbType.Int64, material)).Select(r => Convert.ToInt64(r["FID"])).FirstOrDefault();
                Expand(ctx, rows, row, next, option);
            }
        }

        private static DynamicObject NewRow(DynamicObjectCollection rows, DynamicObject parent, int level, long material, decimal rate, decimal qty)
        {
            var row = new DynamicObject(rows.DynamicCollectionItemPropertyType);
            row["RowId"] = Guid.NewGuid().ToString();
            row["ParentEntryId"] = parent == null ? string.Empty : parent["RowId"];
            row["BOMLEVEL"] = level;
            row["MATERIALID_Id"] = material;
            row["DISASSMBLERATE"] = rate;
            row["ACCUDISASSMBLERATE"] = parent == null ? rate : Convert.ToDecimal(parent["ACCUDISASSMBLERATE"]) * rate;
            row["QTY"] = qty;
            row["BASEQTY"] = qty;
            row["ScrapRate"] = 0m;
            row["BaseFixScrapQty"] = 0m;
            if (parent != null)
            {
                row["SRCSEQNO"] = parent["SRCSEQNO"];
                row["AuxPropId_Id"] = 0L;
                row["NeedDate"] = parent["NeedDate"];
            }
            rows.Add(row);
            return row;
        }
    }
}
