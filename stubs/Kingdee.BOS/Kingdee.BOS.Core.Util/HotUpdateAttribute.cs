// Stand-in for the host platform: marks a generated entity view the host may reload while running.
using System;

namespace Kingdee.BOS.Core.Util
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class HotUpdateAttribute : Attribute
    {
    }
}
