// Stand-in for the host platform: the base data form a base data field looks up.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class LookUpObject
    {
        public string FormId { get; set; }
        public string TableName { get; set; }
        public string PkFieldName { get; set; }
        public string NumberFieldName { get; set; }
        public string NameFieldName { get; set; }
        /// <summary>The object's entries: property name -> the query of its rows (the object's id as @id).</summary>
        public System.Collections.Generic.Dictionary<string, string> Entries { get; } = new System.Collections.Generic.Dictionary<string, string>();
    }
}
