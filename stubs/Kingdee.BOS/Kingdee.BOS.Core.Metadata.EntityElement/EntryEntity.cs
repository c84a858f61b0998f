// Stand-in for the host platform: an entry (row list) entity of a form.
using System;

namespace Kingdee.BOS.Core.Metadata.EntityElement
{
    [Serializable]
    public class EntryEntity : Entity
    {
    }
}
