// Stand-in for the host platform: a group of forms (the group tree a form belongs to).
using System;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class FormGroup
    {
    }
}
