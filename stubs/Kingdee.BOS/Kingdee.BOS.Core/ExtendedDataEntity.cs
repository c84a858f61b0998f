// Stand-in for the host platform: one data entity (or one entry row of it) handed to a validator.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Core
{
    [Serializable]
    public struct ExtendedDataEntity
    {
        public ExtendedDataEntity(DynamicObject dataEntity, int dataEntityIndex, int rowIndex)
        {
            DataEntity = dataEntity;
            DataEntityIndex = dataEntityIndex;
            RowIndex = rowIndex;
            billNo = null;
        }

        /// <summary>A row made for a bill whose number is given.</summary>
        public ExtendedDataEntity(DynamicObject dataEntity, int dataEntityIndex, int rowIndex, int subRowIndex, string billNo) : this(dataEntity, dataEntityIndex, rowIndex)
        {
            SubRowIndex = subRowIndex;
            this.billNo = billNo;
        }

        private string billNo;

        public DynamicObject DataEntity { get; set; }
        public int DataEntityIndex { get; set; }
        public int RowIndex { get; set; }
        public int SubRowIndex { get; set; }

        /// <summary>The bill number of the data entity (empty when it has none).</summary>
        public string BillNo
        {
            get { return billNo != null ? billNo : DataEntity.DynamicObjectType.Properties.Contains("BillNo") ? Convert.ToString(DataEntity["BillNo"]) : string.Empty; }
        }

        public object this[string propertyName]
        {
            get { return DataEntity[propertyName]; }
            set { DataEntity[propertyName] = value; }
        }

        public T GetValue<T>(string propertyName)
        {
            object v = DataEntity[propertyName];
            if (v == null) return default(T);
            if (v is T) return (T)v;
            return (T)Convert.ChangeType(v, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
    }
}
