// Stand-in for the host platform: the answer of a function permission check.
using System;

namespace Kingdee.BOS.Core.Permission
{
    public class PermissionAuthResult
    {
        public bool Passed { get; set; }
    }
}
