// Stand-in for the host platform: a business service an operation or a conversion runs (its name and
// action id), and, for a conversion, the class that does its push step ("Namespace.Class,Assembly").
using System;

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    [Serializable]
    public class FormBusinessService
    {
        public string Name { get; set; }
        public long ActionId { get; set; }
        public string PushClassName { get; set; }
    }
}
