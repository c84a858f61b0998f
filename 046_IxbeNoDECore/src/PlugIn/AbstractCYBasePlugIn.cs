/*
 * Abstract base for plug-ins that adds nothing beyond AbstractBasePlugIn.
 */
using Kingdee.BOS.Core.Base.PlugIn;

namespace IxbeNo.DE.Core.PlugIn
{
    public abstract class AbstractCYBasePlugIn : AbstractBasePlugIn
    {
        protected AbstractCYBasePlugIn()
        {
        }
    }
}
