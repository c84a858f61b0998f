/*
 * Exposes read-only, typed properties for a nested warehouse-worker view over the underlying
 * DataEntity, reading each value through a matching property descriptor. The entry list is wrapped
 * once and cached in a field, while the department object, its id and the record id are read from
 * the entity on every access.
 */
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_RETURNNOTICE : IdView
    {
        #region V_BD_WAREHOUSEWORKERS
        public partial class V_BD_WAREHOUSEWORKERS : NameNumberView
        {
            #region Property Infomation
            
            [SimpleProperty,
            SysDataEntity]
            public DynamicObjectViewCollection<BD_WHYENTRY> BD_WHYENTRYList
            {
                get
                {
                    // The first read wraps the entity's collection and stores the wrapper, so
                    // later reads return that same wrapper instead of fetching the property again.
                    _BD_WHYENTRYList = _BD_WHYENTRYList ??  new DynamicObjectViewCollection<BD_WHYENTRY>((DynamicObjectCollection)BD_WHYENTRYListProperty.GetValue(this.DataEntity));
                    return _BD_WHYENTRYList;
                }
            }
            
            [SysDataEntity]
            public BD_Department DEPTID
            {
                get
                {
                    return (BD_Department)(DynamicObject)DEPTIDProperty.GetValue(this.DataEntity);
                }
            }
            
            [SysDataEntity]
            public long DEPTID_Id
            {
                get
                {
                    // Unboxing to long fails if the stored value is null or boxed as another type.
                    return (long)DEPTID_IdProperty.GetValue(this.DataEntity);
                }
            }
            
            [SysDataEntity]
            public long Id
            {
                get
                {
                    return (long)IdProperty.GetValue(this.DataEntity);
                }
            }
            #endregion
        }
        #endregion
    }
}
