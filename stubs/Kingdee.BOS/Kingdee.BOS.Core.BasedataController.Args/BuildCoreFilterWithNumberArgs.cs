// Stand-in for the host platform: what a base data lookup by number is built from.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.BasedataController.Args
{
    public class BuildCoreFilterWithNumberArgs
    {
        public BuildCoreFilterWithNumberArgs(IDynamicFormModel model, BaseDataField field, string number, DynamicObject rowData)
        {
            Model = model;
            Field = field;
            Number = number;
            RowData = rowData;
        }

        public IDynamicFormModel Model { get; private set; }
        public BaseDataField Field { get; private set; }
        public string Number { get; private set; }
        public DynamicObject RowData { get; private set; }
    }
}
