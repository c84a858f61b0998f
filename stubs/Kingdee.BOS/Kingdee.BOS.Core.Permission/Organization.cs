// Stand-in for the host platform: an organisation in a permission check's answer, with the
// permission items allowed there.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.Permission
{
    public class Organization
    {
        public long Id { get; set; }
        public List<PermissionAction> AllowAction { get; set; } = new List<PermissionAction>();
    }

    /// <summary>A permission item and how it is set.</summary>
    public class PermissionAction
    {
        public string key { get; set; }
        public PermissionActionType Setting { get; set; }
    }

    public enum PermissionActionType
    {
        Allow = 1,
        Deny = 2
    }
}
