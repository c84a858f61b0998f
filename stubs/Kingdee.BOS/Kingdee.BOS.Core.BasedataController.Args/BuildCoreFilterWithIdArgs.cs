// Stand-in for the host platform: what a base data lookup by id is built from.
using System;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core.BasedataController.Args
{
    public class BuildCoreFilterWithIdArgs
    {
        public BuildCoreFilterWithIdArgs(IDynamicFormModel model, BaseDataField field, object id, DynamicObject rowData)
        {
            Model = model;
            Field = field;
            Id = id;
            RowData = rowData;
        }

        public IDynamicFormModel Model { get; private set; }
        public BaseDataField Field { get; private set; }
        public object Id { get; private set; }
        public DynamicObject RowData { get; private set; }
    }
}
