/*
 * Registers properties of nested view types of several sales entities on their DynamicObjectType,
 * in static constructors that run once before each type is first used. Keys are registered as Id,
 * aliased to their table column. A base-data reference is registered twice: as a complex property
 * that DbIgnoreAttribute keeps out of the table, and as a long _Id property mapped to the column.
 * Collections link child types such as unit conversion rates.
 */
using System;
using System.Data;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    // 以下视图只声明了属性字段，未注册到其 DynamicObjectType；注册方式与同名视图在其它单据中的注册一致
    public partial class SaleOrder : IdView
    {
        public partial class UNIT : NameNumberMasterIdView
        {
            static UNIT()
            {
                IdProperty = UNITType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FUNITID" });
                // Precision is registered as a long mapped to FPRECISION, without the true
                // argument given to the key.
                PrecisionProperty = UNITType.RegisterSimpleProperty("Precision", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FPRECISION" });
                UNITCONVERTRATEListProperty = UNITType.RegisterCollectionProperty("UNITCONVERTRATE", UNITCONVERTRATEType, null);
            }
        }
    }

    public partial class SAL_DELIVERYNOTICE : IdView
    {
        public partial class BD_SALESMANENTRY : IdView
        {
            static BD_SALESMANENTRY()
            {
                // The property is a bool, but its column is declared as a fixed-length string.
                ISDEFAULTProperty = BD_SALESMANENTRYType.RegisterSimpleProperty("ISDEFAULT", typeof(bool), null, false, new SimplePropertyAttribute { Alias = "FISDEFAULT", DbType = DbType.StringFixedLength });
                // This property holds the loaded group object and never maps to a column; the next
                // line keeps its id in FOPERATORGROUPID.
                OPERATORGROUPIDProperty = BD_SALESMANENTRYType.RegisterComplexProperty("OPERATORGROUPID", BD_OperatorGroupType, false, new DbIgnoreAttribute());
                OPERATORGROUPID_IdProperty = BD_SALESMANENTRYType.RegisterSimpleProperty("OPERATORGROUPID_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FOPERATORGROUPID" });
            }
        }
    }

    public partial class SAL_OUTSTOCK : IdView
    {
        public partial class BD_Saler : NameNumberView
        {
            static BD_Saler()
            {
                // BD_Saler and the outbound V_BD_SALESMAN register only their key, both on FID.
                IdProperty = BD_SalerType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            }
        }

        public partial class V_BD_SALESMAN : NameNumberView
        {
            static V_BD_SALESMAN()
            {
                IdProperty = V_BD_SALESMANType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            }
        }
    }

    public partial class SAL_RETURNNOTICE : IdView
    {
        public partial class V_BD_WAREHOUSEWORKERS : NameNumberView
        {
            static V_BD_WAREHOUSEWORKERS()
            {
                BD_WHYENTRYListProperty = V_BD_WAREHOUSEWORKERSType.RegisterCollectionProperty("BD_WHYENTRY", BD_WHYENTRYType);
                // The department reference is registered as the usual pair: an ignored object and
                // an _Id long on FDEPTID.
                DEPTIDProperty = V_BD_WAREHOUSEWORKERSType.RegisterComplexProperty("DEPTID", BD_DepartmentType, false, new DbIgnoreAttribute());
                DEPTID_IdProperty = V_BD_WAREHOUSEWORKERSType.RegisterSimpleProperty("DEPTID_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FDEPTID" });
                IdProperty = V_BD_WAREHOUSEWORKERSType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            }
        }
    }

    public partial class SAL_RETURNSTOCK : IdView
    {
        public partial class BillHead : NameNumberMasterIdView
        {
            static BillHead()
            {
                // The return bill head's key is FID, and its tax type follows the object-plus-id
                // pattern, stored in FTAXTYPEID.
                IdProperty = BillHeadType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
                TaxTypeProperty = BillHeadType.RegisterComplexProperty("TaxType", BD_TAXTYPEType, false, new DbIgnoreAttribute());
                TaxType_IdProperty = BillHeadType.RegisterSimpleProperty("TaxType_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FTAXTYPEID" });
            }
        }

        public partial class V_BD_SALESMAN : NameNumberView
        {
            static V_BD_SALESMAN()
            {
                // This V_BD_SALESMAN is a separate nested type from the one in SAL_OUTSTOCK. On
                // top of the key, it adds the salesman entry collection and a department pair
                // named DeptId, which maps to the same FDEPTID column as DEPTID above.
                BD_SALESMANENTRYListProperty = V_BD_SALESMANType.RegisterCollectionProperty("BD_SALESMANENTRY", BD_SALESMANENTRYType);
                DeptIdProperty = V_BD_SALESMANType.RegisterComplexProperty("DeptId", BD_DepartmentType, false, new DbIgnoreAttribute());
                DeptId_IdProperty = V_BD_SALESMANType.RegisterSimpleProperty("DeptId_Id", typeof(long), null, false, new SimplePropertyAttribute { Alias = "FDEPTID" });
                IdProperty = V_BD_SALESMANType.RegisterSimpleProperty("Id", typeof(long), null, false, new SimplePropertyAttribute(true) { Alias = "FID" });
            }
        }
    }
}
