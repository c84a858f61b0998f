// Stand-in for the host platform: the flex (aux property) service. The flex items in use are the
// audited rows of T_BD_FLEXAUXPROPERTY; a combination of values is the row of the flex form's
// header table whose columns (named as the flex item's number, "F" + the value's key) hold them.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.ServiceHelper
{
    public static class FlexServiceHelper
    {
        /// <summary>The flex items in use (FFlexNumber), in their order (the form is not regarded).</summary>
        public static List<DynamicObject> GetInUseFlexItemInfo(Context ctx, string formId)
        {
            return DBUtils.ExecuteDynamicObject(ctx, "SELECT FID, FFLEXNUMBER AS FFlexNumber FROM T_BD_FLEXAUXPROPERTY WHERE FDOCUMENTSTATUS = 'C' AND FFLEXNUMBER <> ' ' ORDER BY FID").ToList();
        }

        /// <summary>The id of the saved combination holding the values (an empty value matches a blank column); 0 when none does.
        /// The "_Id" twins of the values are not regarded.</summary>
        public static long GetFlexDataId(Context ctx, DynamicObject flexData, string formId)
        {
            var head = MetaDataServiceHelper.Load(ctx, formId).BusinessInfo.Entrys[0];
            var keys = flexData.DynamicObjectType.Properties.Select(p => p.Name).Where(n => !n.EndsWith("_Id")).ToList();
            var ps = keys.Select((k, n) => new SqlParam("@v" + n, KDDbType.String, System.Convert.ToString(flexData[k]) ?? "")).ToArray();
            string where = keys.Count == 0 ? "1 = 1" : string.Join(" AND ", keys.Select((k, n) => string.Format("COALESCE(TRIM(F{0}), '') = @v{1}", k, n)));
            return DBUtils.ExecuteScalar<long>(ctx, string.Format("SELECT {0} FROM {1} WHERE {2} ORDER BY {0} LIMIT 1", head.EntryPkFieldName, head.TableName, where), 0L, ps);
        }
    }
}
