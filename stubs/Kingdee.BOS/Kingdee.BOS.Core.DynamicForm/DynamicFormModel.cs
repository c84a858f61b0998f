// Stand-in for the host platform: a form's data model as a class (what plug-ins cast View.Model to).
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.DynamicForm
{
    public abstract class DynamicFormModel : AbstractDynamicFormModel
    {
        public abstract object GetValue(string key, int row);
        public abstract void SetValue(string key, object value);
        public abstract void SetValue(string key, object value, int row);
        public abstract void BeginIniti();
        public abstract void EndIniti();
        public abstract int GetEntryRowCount(string entryKey);
        public abstract void DeleteEntryRow(string entryKey, int row);
    }
}
