// Stand-in for the host platform: base view of the entities whose type is built on NameNumberMasterIdViewType.
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Util
{
    public class NameNumberMasterIdView : NameNumberView
    {
        /// <summary>The base type the generated entity types derive from.</summary>
        public static readonly DynamicObjectType NameNumberMasterIdViewType = new DynamicObjectType("NameNumberMasterIdView", NameNumberView.NameNumberViewType, null, DataEntityTypeFlag.Class);

        public NameNumberMasterIdView(DynamicObject dataEntity) : base(dataEntity)
        {
        }

        public NameNumberMasterIdView(IDynamicFormModel model, DynamicObject dataEntity) : base(model, dataEntity)
        {
        }
    }
}
