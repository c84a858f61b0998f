// Stand-in for the host platform: raised after a field's value changed.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class DataChangedEventArgs : EventArgs
    {
        public DataChangedEventArgs(string key, object newValue, object oldValue, int row)
        {
            Key = key;
            NewValue = newValue;
            OldValue = oldValue;
            Row = row;
        }

        public string Key { get; set; }
        public object NewValue { get; set; }
        public object OldValue { get; set; }
        public int Row { get; set; }
        public Kingdee.BOS.Core.Metadata.FieldElement.Field Field { get; set; }
    }
}
