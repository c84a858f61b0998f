// Stand-in for the host platform: base view of the entities whose type is built on NameViewType.
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Util
{
    public class NameView : IdView
    {
        /// <summary>The base type the generated entity types derive from.</summary>
        public static readonly DynamicObjectType NameViewType = new DynamicObjectType("NameView", IdView.IdViewType, null, DataEntityTypeFlag.Class);

        public NameView(DynamicObject dataEntity) : base(dataEntity)
        {
        }

        public NameView(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
        {
        }
    }
}
