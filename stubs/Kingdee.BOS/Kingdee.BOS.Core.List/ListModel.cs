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

        /// <summary>The list's rows from startRow on, at most count of them: the form's bills in the
        /// order of their keys (the stand-in list shows every bill of its form). The last argument (whether
        /// the list pages) is not regarded.</summary>
        public Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection GetData(int startRow, int count, bool isPaging)
        {
            var form = BusinessInfo.GetForm();
            var keys = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(Context, string.Format("SELECT {0} FROM {1} ORDER BY {0}",
                form.PkFieldName, BusinessInfo.GetEntity(0).TableName));
            object[] pks = keys.Skip(startRow).Take(count).Select(k => k[0]).ToArray();
            var result = new Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection(BusinessInfo.GetDynamicObjectType());
            foreach (var o in Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(Context, pks, BusinessInfo.GetDynamicObjectType())) result.Add(o);
            return result;
        }

        public long IsolationOrgId { get; set; }
        public List<long> IsolationOrgList { get; private set; }
    }
}
