// Stand-in for the host platform: the header entity of a form.
using System;

namespace Kingdee.BOS.Core.Metadata.EntityElement
{
    [Serializable]
    public class HeadEntity : Entity
    {
    }
}
