/*
 * Gives typed access to the SaleGroupID, SaleOrgId, SalesManID, SettleID, StockerGroupID and
 * StockerID fields of the record held in DataEntity. Each field has an _Id property that reads and
 * writes a long key. Every field except SaleGroupID also has a read-only property that returns the
 * referenced record, cast from DynamicObject to a nested wrapper type. Getters read through the
 * matching property descriptor. Setters go through the inherited SetValue, passing the descriptor,
 * a field key string, the entity and the new value.
 */
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Core;

namespace IxbeNo.DE.Common.BusinessEntity.Sales
{
    public partial class SAL_DELIVERYNOTICE : IdView
    {
        
        /// <summary>
        /// FSaleGroupID_Id
        /// 
        /// </summary>
        public long SaleGroupID_Id
        {
            get
            {
                // The result is cast from GetValue's return value to long. If the stored value is
                // not a long, the cast fails at run time instead of converting.
                return ((long)(SaleGroupID_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // The key string is passed alongside the descriptor, so it must name the same
                // field as SaleGroupID_IdProperty. "FSaleGroupID" is the property name with an F
                // prefix.
                this.SetValue(SaleGroupID_IdProperty, "FSaleGroupID", this.DataEntity, value);
            }
        }
        
        /// <summary>
        /// SaleOrgId
        /// 
        /// </summary>
        public SAL_DELIVERYNOTICE.Organization SaleOrgId
        {
            get
            {
                // The cast to the nested type goes through DynamicObject. The reference is
                // reachable only through this getter, so code that needs a different organization
                // must set SaleOrgId_Id instead.
                return ((SAL_DELIVERYNOTICE.Organization)((DynamicObject)(SaleOrgIdProperty.GetValue(this.DataEntity))));
            }
        }
        
        /// <summary>
        /// SaleOrgId_Id
        /// 
        /// </summary>
        public long SaleOrgId_Id
        {
            get
            {
                // Reads the key stored for SaleOrgId, the same field whose referenced record the
                // SaleOrgId getter returns.
                return ((long)(SaleOrgId_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // The key string here is "FSaleOrgId", spelled with the same casing as the
                // property name.
                this.SetValue(SaleOrgId_IdProperty, "FSaleOrgId", this.DataEntity, value);
            }
        }
        
        /// <summary>
        /// SalesManID
        /// 
        /// </summary>
        public SAL_DELIVERYNOTICE.V_BD_SALESMAN SalesManID
        {
            get
            {
                // The salesman reference has no setter. To point the record at another salesman,
                // assign SalesManID_Id.
                return ((SAL_DELIVERYNOTICE.V_BD_SALESMAN)((DynamicObject)(SalesManIDProperty.GetValue(this.DataEntity))));
            }
        }
        
        /// <summary>
        /// SalesManID_Id
        /// 
        /// </summary>
        public long SalesManID_Id
        {
            get
            {
                return ((long)(SalesManID_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // The write uses the same descriptor that the getter above reads, so the value
                // read back is the one stored here.
                this.SetValue(SalesManID_IdProperty, "FSalesManID", this.DataEntity, value);
            }
        }
        
        /// <summary>
        /// SettleID
        /// 
        /// </summary>
        public SAL_DELIVERYNOTICE.BD_CUSTCONTACTION SettleID
        {
            get
            {
                // The settlement reference is returned as the nested BD_CUSTCONTACTION wrapper.
                // Its key is exposed separately through SettleID_Id.
                return ((SAL_DELIVERYNOTICE.BD_CUSTCONTACTION)((DynamicObject)(SettleIDProperty.GetValue(this.DataEntity))));
            }
        }
        
        /// <summary>
        /// SettleID_Id
        /// 
        /// </summary>
        public long SettleID_Id
        {
            get
            {
                return ((long)(SettleID_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // Follows the same pattern as the other key setters: descriptor, "F"-prefixed
                // field key, entity, value.
                this.SetValue(SettleID_IdProperty, "FSettleID", this.DataEntity, value);
            }
        }
        
        /// <summary>
        /// StockerGroupID
        /// 
        /// </summary>
        public SAL_DELIVERYNOTICE.V_BD_OPERATORGROUP StockerGroupID
        {
            get
            {
                // The stocker-group reference is read-only. Change it through StockerGroupID_Id.
                return ((SAL_DELIVERYNOTICE.V_BD_OPERATORGROUP)((DynamicObject)(StockerGroupIDProperty.GetValue(this.DataEntity))));
            }
        }
        
        /// <summary>
        /// StockerGroupID_Id
        /// 
        /// </summary>
        public long StockerGroupID_Id
        {
            get
            {
                return ((long)(StockerGroupID_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // The field key "FStockerGroupID" pairs with StockerGroupID_IdProperty.
                this.SetValue(StockerGroupID_IdProperty, "FStockerGroupID", this.DataEntity, value);
            }
        }
        
        /// <summary>
        /// StockerID
        /// 
        /// </summary>
        public SAL_DELIVERYNOTICE.V_BD_WAREHOUSEWORKERS StockerID
        {
            get
            {
                // The stocker reference is returned as V_BD_WAREHOUSEWORKERS, while the stocker
                // group above uses V_BD_OPERATORGROUP.
                return ((SAL_DELIVERYNOTICE.V_BD_WAREHOUSEWORKERS)((DynamicObject)(StockerIDProperty.GetValue(this.DataEntity))));
            }
        }
        
        /// <summary>
        /// StockerID_Id
        /// 
        /// </summary>
        public long StockerID_Id
        {
            get
            {
                return ((long)(StockerID_IdProperty.GetValue(this.DataEntity)));
            }
            set
            {
                // Stores the stocker key under "FStockerID". This is the only way in this class to
                // change which stocker the StockerID getter refers to.
                this.SetValue(StockerID_IdProperty, "FStockerID", this.DataEntity, value);
            }
        }
    }
}
