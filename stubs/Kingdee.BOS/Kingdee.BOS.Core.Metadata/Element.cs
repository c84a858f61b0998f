// Stand-in for the host platform: an element of a form's metadata (an entity or a field): its key,
// its id, which is its key unless the description gives another, and its caption.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class Element : AbstractElement
    {
        private string id;

        public string Id
        {
            get { return id ?? Key; }
            set { id = value; }
        }

        public LocaleValue Name { get; set; }
        /// <summary>The help topic of the element (empty: its key).</summary>
        public string HelpContextId { get; set; }
    }
}
