// Stand-in for the host platform: a bill form's model.
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Core.Bill
{
    public interface IBillModel : IDynamicFormModel
    {
    }
}
