// Stand-in for the host platform: an entry under an entry row.
using System;

namespace Kingdee.BOS.Core.Metadata.EntityElement
{
    [Serializable]
    public class SubEntryEntity : EntryEntity
    {
    }
}
