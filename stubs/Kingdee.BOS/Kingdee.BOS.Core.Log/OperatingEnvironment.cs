// Stand-in for the host platform: where an operation logged in the operation log ran.
using System;

namespace Kingdee.BOS.Core.Log
{
    public enum OperatingEnvironment
    {
        Client = 0,
        Server = 1,
        BizOperate = 2,
        MPP = 3
    }
}
