/*
 * Completes the nested Supplier view of the purchase order entity by registering its key, stored
 * as FSupplierId, and three collections on SupplierType.
 */
using System;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Purchase
{
    public partial class POOrder : IdView
    {
        // 供应商视图只声明了属性字段，在此注册到 SupplierType
        public partial class Supplier : NameNumberMasterIdView
        {
            /// <summary>
            /// A static constructor runs once, before the type is first used, so the property
            /// fields are set before any access.
            /// </summary>
            static Supplier()
            {
                IdProperty = SupplierType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FSupplierId" });
                SupplierBusinessListProperty = SupplierType.RegisterCollectionProperty("SupplierBusiness", SupplierBusinessType);
                SupplierFinanceListProperty = SupplierType.RegisterCollectionProperty("SupplierFinance", SupplierFinanceType);
                SupplierLocationListProperty = SupplierType.RegisterCollectionProperty("SupplierLocation", SupplierLocationType);
            }
        }
    }
}
