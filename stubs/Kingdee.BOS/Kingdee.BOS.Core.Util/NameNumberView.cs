// Stand-in for the host platform: base view of the entities whose type is built on NameNumberViewType.
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Util
{
    public class NameNumberView : NameView
    {
        /// <summary>The base type the generated entity types derive from.</summary>
        public static readonly DynamicObjectType NameNumberViewType = new DynamicObjectType("NameNumberView", NameView.NameViewType, null, DataEntityTypeFlag.Class);

        public NameNumberView(DynamicObject dataEntity) : base(dataEntity)
        {
        }

        public NameNumberView(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
        {
        }
    }
}
