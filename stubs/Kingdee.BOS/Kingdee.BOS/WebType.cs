// Stand-in for the host platform: the kinds of web sites the host serves.
using System;

namespace Kingdee.BOS
{
    public enum WebType
    {
        BusinessWeb = 0,
        ManagementWeb = 1
    }
}
