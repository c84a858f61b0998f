/*
 * Declares an empty class with no members or behavior.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    public class ConvertCommon
    {
    }
}
