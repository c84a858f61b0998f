// Stand-in for the host platform: the model of a list form: the organisation it is isolated to.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.Core.List
{
    public class ListModel : Kingdee.BOS.Host.HostFormModel, ITreeListModel
    {
        public ListModel(Context ctx, Kingdee.BOS.Core.Metadata.BusinessInfo info) : base(ctx, info)
        {
            IsolationOrgList = new List<long>();
        }

        /// <summary>The chosen rows' bills, loaded by their primary keys.</summary>
        public Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetData(ListSelectedRowCollection rows)
        {
            var result = new Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection(BusinessInfo.GetDynamicObjectType());
            object[] pks = rows.Select(r => (object)r.PrimaryKeyValue).Distinct().ToArray();
            foreach (var o in Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(Context, pks, BusinessInfo.GetDynamicObjectType())) result.Add(o);
            return result;
        }

        public long IsolationOrgId { get; set; }
        public List<long> IsolationOrgList { get; private set; }
    }
}
