/*
 * Empty abstract base for dynamic form plug-ins, adding nothing to its parent.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace IxbeNo.DE.Core.PlugIn
{
	public abstract class DEAbstractDynamicFormPlugIn : AbstractDynamicFormPlugIn
	{
    }
}
