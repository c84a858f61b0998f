// Stand-in for the host platform: an entry whose rows form a tree (each row may name a parent row).
using System;

namespace Kingdee.BOS.Core.Metadata.EntityElement
{
    [Serializable]
    public class TreeEntryEntity : EntryEntity
    {
    }
}
