// Stand-in for the host platform: a variable a warning message's text may name in braces.
using System;

namespace Kingdee.BOS.Core.Warn.Message
{
    [Serializable]
    public class WarnMessageVeriable
    {
        public string FormName { get; set; }
        /// <summary>The run-time placeholder: ENTITYKEY.FIELDKEY.</summary>
        public string Key { get; set; }
        /// <summary>The name the designer shows.</summary>
        public string Name { get; set; }
        public string EntityKey { get; set; }
        public string EntityName { get; set; }
        public string FiledName { get; set; }
        public int ParticipantType { get; set; }
        public string GroupName { get; set; }
    }
}
