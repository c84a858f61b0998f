// Stand-in for the host platform: how an entity (an entry's grid) appears on a form's layout.
using System;
using Kingdee.BOS.Core.Metadata.EntityElement;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class EntityAppearance : Appearance
    {
        public Entity Entity { get; set; }
    }
}
