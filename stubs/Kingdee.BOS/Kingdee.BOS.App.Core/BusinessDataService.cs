// Stand-in for the host platform: bill numbering: FORMID-yyyyMMdd-NNNN, numbered on from the
// last number this process handed out for the form and day; a bill type's parameters: the row of the
// bill type's id in the parameter form's description (its fields under their properties).
using System;
using System.Collections.Generic;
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
            var model = new Kingdee.BOS.Host.HostFormModel(ctx, Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(ctx, paraFormId).BusinessInfo);
            if (!string.IsNullOrEmpty(billTypeId)) model.LoadBill(billTypeId);
            return model.DataObject.PkValue != null && Convert.ToString(model.DataObject.PkValue) == billTypeId || loadDefault ? model.DataObject : null;
        }
    }
}
