// Stand-in for the host platform: the data service of a form model: runs the SQL through DBUtils in
// the model's context.
using System;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Host
{
    public class ModelDBService : IDBModelService
    {
        private IDynamicFormModel model;

        public void Initialize(IDynamicFormModel model)
        {
            this.model = model;
        }

        public DataSet ExecuteDataSet(string sql)
        {
            return DBUtils.ExecuteDataSet(model.Context, sql);
        }
    }
}
