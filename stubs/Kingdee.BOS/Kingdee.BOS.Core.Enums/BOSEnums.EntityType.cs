// Stand-in for the host platform: the kinds of a form's entities.
using System;

namespace Kingdee.BOS.Core.Enums
{
    public partial class BOSEnums
    {
        public enum Enum_EntityType
        {
            HeadEntity = 0,
            EntryEntity = 1,
            OptionalEntryEntity = 2,
            SubEntryEntity = 3
        }
    }
}
