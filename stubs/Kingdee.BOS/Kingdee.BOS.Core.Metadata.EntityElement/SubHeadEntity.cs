// Stand-in for the host platform: a sub-header entity (one row per bill).
using System;

namespace Kingdee.BOS.Core.Metadata.EntityElement
{
    [Serializable]
    public class SubHeadEntity : Entity
    {
        public override int ElementType { get { return 34; } }
    }
}
