// Stand-in for the host platform: marks a plug-in or service class the host may reload while
// running; the stand-in loads classes once, so it has no effect here.
using System;

namespace Kingdee.BOS.Util
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class HotUpdateAttribute : Attribute
    {
    }
}
