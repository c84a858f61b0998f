// Stand-in for the host platform: the base of a form's metadata elements: its key.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public abstract class AbstractElement
    {
        public string Key { get; set; }
    }
}
