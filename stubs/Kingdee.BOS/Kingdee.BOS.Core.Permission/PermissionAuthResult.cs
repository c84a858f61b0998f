// Stand-in for the host platform: the answer of a function permission check.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Permission
{
    public class PermissionAuthResult
    {
        public bool Passed { get; set; }
        /// <summary>Per organisation, the permission items allowed there.</summary>
        public List<Organization> OrgActions { get; set; } = new List<Organization>();
    }
}
