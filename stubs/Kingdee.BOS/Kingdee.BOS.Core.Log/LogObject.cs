// Stand-in for the host platform: an entry of the operation log: what was done on which business
// object, and where.
using System;

namespace Kingdee.BOS.Core.Log
{
    public class LogObject
    {
        public OperatingEnvironment Environment { get; set; }
        public string OperateName { get; set; }
        public string ObjectTypeId { get; set; }
        public string Description { get; set; }
        public string SubSystemId { get; set; }
    }
}
