// Stand-in for the host platform: a business object whose permissions are asked about.
using System;

namespace Kingdee.BOS.Core.Permission
{
    public class BusinessObject
    {
        public string Id { get; set; }
        public int PermissionControl { get; set; }
        public string SubSystemId { get; set; }
    }
}
