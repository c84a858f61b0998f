// Stand-in for the host platform: a data service bound to a form model.
using System;
using System.Data;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface IDBModelService
    {
        void Initialize(IDynamicFormModel model);
        DataSet ExecuteDataSet(string sql);
    }
}
