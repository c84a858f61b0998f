/*
 * Wraps purchase-order related DynamicObject records in two typed read-only views, one for the
 * document's creating operator and one for operator-group rows. Each view registers its extra
 * property once as a static field, reads values straight from the wrapped DataEntity, and can be
 * obtained from a DynamicObject by implicit conversion.
 */
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    #region 采购订单
    public partial class POOrder : IdView
    {
        /// <summary>
        /// 制单人
        /// </summary>
        /// <remarks>
        /// 操作员
        /// </remarks>
        public class User : IdView
        {
            /// <summary>
            /// Registered once per type load; the Alias maps Name onto the FNAME column, and the
            /// getter below reads through this descriptor.
            /// </summary>
            public static readonly DynamicProperty NameProperty = UserType.RegisterSimpleProperty("Name", typeof(string), null, false, new SimplePropertyAttribute { Alias = "FNAME" });

            #region 构造函数
            public User(DynamicObject obj) : base(obj)
            {
            }

            #endregion

            #region 隐式转换
            /// <summary>
            /// 隐式转换,当DynamicObject和POOrder.User进行转换的时候可以直接转换
            /// </summary>
            /// <param name="obj">动态对象</param>
            public static implicit operator User(DynamicObject obj)
            {
                // Returning null rather than wrapping lets a missing reference on the order
                // convert to a null User instead of a view over nothing.
                if (obj != null)
                    return new User(obj);
                return null;
            }

            #endregion

            #region 字段属性
            public string Name
            {
                // There is no setter, so changes must go through the underlying DynamicObject.
                get { return (string)NameProperty.GetValue(this.DataEntity); }
            }

            #endregion
        }

        /// <summary>
        /// 操作员组
        /// </summary>
        /// <remarks>
        /// 操作员组视图
        /// </remarks>
        public class V_BD_OPERATORGROUP : NameNumberView
        {
            /// <summary>
            /// Id is stored as a long under the FEntryId alias.
            /// </summary>
            public static readonly DynamicProperty IdProperty = V_BD_OPERATORGROUPType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FEntryId" });

            #region 构造函数
            public V_BD_OPERATORGROUP(DynamicObject obj) : base(obj)
            {
            }

            #endregion

            #region 隐式转换
            /// <summary>
            /// 隐式转换,当DynamicObject和POOrder.V_BD_OPERATORGROUP进行转换的时候可以直接转换
            /// </summary>
            /// <param name="obj">动态对象</param>
            public static implicit operator V_BD_OPERATORGROUP(DynamicObject obj)
            {
                if (obj != null)
                    return new V_BD_OPERATORGROUP(obj);
                return null;
            }

            #endregion

            #region 字段属性
            public long Id
            {
                // The unboxing cast needs the stored value to be a boxed long.
                get { return (long)IdProperty.GetValue(this.DataEntity); }
            }

            #endregion
        }
    }
    #endregion
}
