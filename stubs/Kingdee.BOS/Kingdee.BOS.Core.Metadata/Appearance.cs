// Stand-in for the host platform: how a control of a form's layout looks; its key names it.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class Appearance
    {
        public string Key { get; set; }
    }
}
