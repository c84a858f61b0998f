// Stand-in for the host platform: an entry whose rows sit under the rows of another entry.
using System;

namespace Kingdee.BOS.Core.Metadata.EntityElement
{
    [Serializable]
    public class SubEntryEntity : EntryEntity
    {
        public EntryEntity ParentEntity { get; set; }
    }
}
