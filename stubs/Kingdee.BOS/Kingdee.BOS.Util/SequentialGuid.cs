// Stand-in for the host platform: ids for new pages and rows. The stand-in's are plain new GUIDs.
using System;

namespace Kingdee.BOS.Util
{
    public static class SequentialGuid
    {
        public static Guid NewGuid()
        {
            return Guid.NewGuid();
        }
    }
}
