/*
 * Nested view classes inside SAL_OUTSTOCK wrap DynamicObject data for a salesman and a warehouse
 * worker, and a DynamicObject converts to either implicitly. Both expose a long Id read through a
 * static IdProperty from the wrapped DataEntity, hiding the inherited Id. The warehouse-worker
 * view registers its own IdProperty, aliased FID, when the class is first initialized.
 */
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Runtime.CompilerServices;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_OUTSTOCK : IdView
    {
        #region 销售人
        public partial class V_BD_SALESMAN : NameNumberView
        {
            public static implicit operator V_BD_SALESMAN(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new V_BD_SALESMAN(obj);
                }
                return null;
            }
            public new long Id
            {
                // The value is unboxed, so if the stored value is null or not a long, this cast
                // throws.
                get { return (long)V_BD_SALESMAN.IdProperty.GetValue(base.DataEntity); }
            }
        }
        #endregion

        #region 仓库保管员
        public class V_BD_WAREHOUSEWORKERS : NameNumberView
        {
            public new static readonly DynamicProperty IdProperty = SAL_OUTSTOCK.V_BD_WAREHOUSEWORKERSType.RegisterSimpleProperty("Id", typeof(long), null, false, new object[]
            {
                new SimplePropertyAttribute(true)
                {
                    Alias = "FID"
                }
            });

            public V_BD_WAREHOUSEWORKERS(DynamicObject obj) : base(obj)
            {
            }

            public static implicit operator V_BD_WAREHOUSEWORKERS(DynamicObject obj)
            {
                if (obj != null)
                {
                    return new V_BD_WAREHOUSEWORKERS(obj);
                }
                return null;
            }
            public new long Id
            {
                // Reads this class's own IdProperty, not the inherited one.
                get { return (long)V_BD_WAREHOUSEWORKERS.IdProperty.GetValue(base.DataEntity); }
            }
        }
        #endregion
    }
}
