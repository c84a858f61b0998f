// Stand-in for the host platform: bill numbering: FORMID-yyyyMMdd-NNNN, numbered on from the
// last number this process handed out for the form and day; a bill type's parameters: the row of the
// bill type's id in the parameter form's description (its fields under their properties).
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.App.Core
{
    public class BusinessDataService
    {
        private static readonly Dictionary<string, int> last = new Dictionary<string, int>();

        /// <summary>One number per data object, in their order.</summary>
        public List<BillNoInfo> GetBillNo(Context ctx, BusinessInfo info, DynamicObject[] dataObjects, Dictionary<string, object> options, string ruleId = null)
        {
            var result = new List<BillNoInfo>();
            string prefix = info.GetForm().Id + "-" + DateTime.Now.ToString("yyyyMMdd") + "-";
            lock (last)
            {
                int n;
                last.TryGetValue(prefix, out n);
                for (int i = 0; i < dataObjects.Length; i++) result.Add(new BillNoInfo { BillNo = prefix + (++n).ToString("0000") });
                last[prefix] = n;
            }
            return result;
        }

        /// <summary>The parameters of the bill type (the parameter form's row of its id); with loadDefault,
        /// an empty object of the form when the type has none, else null.</summary>
        public DynamicObject LoadBillTypePara(Context ctx, string paraFormId, string billTypeId, bool loadDefault)
        {
            var info = Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(ctx, paraFormId).BusinessInfo;
            var model = new Kingdee.BOS.Host.HostFormModel(ctx, info);
            var head = info.Entrys[0];
            if (string.IsNullOrEmpty(billTypeId)) return loadDefault ? model.DataObject : null;
            DynamicObject row = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(ctx, string.Format("SELECT * FROM {0} WHERE {1} = @id", head.TableName, head.EntryPkFieldName),
                null, null, System.Data.CommandType.Text, new SqlParam("@id", KDDbType.String, billTypeId)).FirstOrDefault();
            if (row == null) return loadDefault ? model.DataObject : null;
            foreach (var f in head.Fields.Where(f => row.DynamicObjectType.Properties.Contains(f.FieldName))) model.Put(model.DataObject, f, f.PropertyName, row[f.FieldName] is DBNull ? null : row[f.FieldName]);
            return model.DataObject;
        }
    }
}
