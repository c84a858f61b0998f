// Stand-in for the host platform: the view a bill is opened in when the import fills it; the stand-in
// host opens no form for an import, so no view is one.
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Import
{
    public interface IImportView : IDynamicFormView
    {
    }
}
