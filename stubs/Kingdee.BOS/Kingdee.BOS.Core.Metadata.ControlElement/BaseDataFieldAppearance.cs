// Stand-in for the host platform: how a base data field (one looked up with F8) appears on a form's layout.
using System;

namespace Kingdee.BOS.Core.Metadata.ControlElement
{
    [Serializable]
    public class BaseDataFieldAppearance : FieldAppearance
    {
    }
}
