// Stand-in for the host platform: base of the typed views over a DynamicObject.
using System;

namespace Kingdee.BOS.Orm.DataEntity
{
    [Serializable]
    public class DynamicObjectView
    {
        public DynamicObjectView(DynamicObject dataEntity)
        {
            DataEntity = dataEntity;
        }

        /// <summary>The entity the view reads and writes.</summary>
        public DynamicObject DataEntity { get; private set; }
    }
}
