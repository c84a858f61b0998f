/*
 * Extension method for building a field list. AddInfoField looks up a key in the business metadata
 * and appends the field only when the lookup finds it, so keys missing from the form are skipped
 * without error.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System.Collections.Generic;

namespace IxbeNo.DE.App.Utils
{
    public static class FieldUtils
    {
        public static void AddInfoField(this List<Field> lstfields, BusinessInfo info, string key)
        {
            var fld = info.GetField(key);
            if (fld != null)
            {
                lstfields.Add(fld);
            }
        }
    }
}
