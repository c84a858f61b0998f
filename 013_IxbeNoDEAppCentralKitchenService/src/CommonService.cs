/*
 * Looks up one field of an organization's stored parameter set for a given parameter form. It
 * reads the serialized parameter text from T_BAS_SYSPARAMETER by org ID and form ID, loads that
 * form's metadata, and deserializes the text into a DynamicObject that is indexed by key. The
 * default comes back only when no row exists or the key is empty.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Serialization;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    public class CommonService
    {
        /// <summary>
        /// 獲取系統參數
        /// </summary>
        public static object GetSystemProfile(Context ctx, long orgId, string category, string key, object defvalue)
        {
            string sql = string.Format("select fparameters from {0} where forgid=@orgId and fparameterobjid=@objId", "T_BAS_SYSPARAMETER");
            var sqlparams = new List<SqlParam>()
                {
                    new SqlParam("@orgId", DbType.Int64, orgId),
                    new SqlParam("@objId", DbType.String, category),
                };
            // A null result means the org has no stored row for this form, so no metadata is
            // loaded at all.
            object retval = DBUtils.ExecuteScalar<object>(ctx, sql, null, sqlparams.ToArray());
            if (retval == null)
            {
                return defvalue;
            }
            else
            {
                IMetaDataService metaService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
                FormMetadata meta = (FormMetadata)metaService.Load(ctx, category, true);
                BusinessInfo businessInfo = meta.BusinessInfo;
                DcxmlBinder binder = new DynamicObjectDcxmlBinder(businessInfo);
                DcxmlSerializer serializer = new DcxmlSerializer(binder);
                CultureInfo ci = new CultureInfo(2052);
                binder.Culture = ci;
                DynamicObject profile = serializer.DeserializeFromString(retval.ToString(), null) as DynamicObject;
                if (!string.IsNullOrEmpty(key))
                {
                    // The stored value is returned as it is; it is not converted to the type of
                    // defvalue.
                    return profile[key];
                }
                return defvalue;
            }
        }
    }
}
