// Stand-in for the host platform: raised before a field's value changes.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class BeforeUpdateValueEventArgs : CancelEventArgs
    {
        public BeforeUpdateValueEventArgs(string key, object value, int row)
        {
            Key = key;
            Value = value;
            Row = row;
        }

        public string Key { get; set; }
        public object Value { get; set; }
        public int Row { get; set; }
        public Kingdee.BOS.Core.Metadata.FieldElement.Field Field { get; set; }
    }
}
