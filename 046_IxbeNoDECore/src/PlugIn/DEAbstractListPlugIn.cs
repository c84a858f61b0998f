/*
 * Empty abstract base for list plug-ins, adding nothing to AbstractListPlugIn.
 */
using Kingdee.BOS.Core.List.PlugIn;

namespace IxbeNo.DE.Core.PlugIn
{
	public abstract class DEAbstractListPlugIn : AbstractListPlugIn
	{
    }
}
