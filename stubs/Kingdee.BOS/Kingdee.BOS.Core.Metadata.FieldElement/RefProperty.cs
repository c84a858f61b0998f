// Stand-in for the host platform: a property of a looked-up object that a base data field carries.
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    [Serializable]
    public class RefProperty
    {
        public string Key { get; set; }
    }
}
