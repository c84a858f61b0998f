// Stand-in for the host platform: the root of the host's plug-ins: it carries the session context.
using System;

namespace Kingdee.BOS.Core.Base.PlugIn
{
    [Serializable]
    public abstract class AbstractBasePlugIn
    {
    }
}
