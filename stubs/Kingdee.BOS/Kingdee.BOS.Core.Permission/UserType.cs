// Stand-in for the host platform: the kinds of users.
using System;

namespace Kingdee.BOS.Core.Permission
{
    public enum UserType
    {
        Normal = 0,
        Super = 1
    }
}
