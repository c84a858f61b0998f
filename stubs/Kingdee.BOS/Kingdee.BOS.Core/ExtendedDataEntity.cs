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
        }

        public DynamicObject DataEntity { get; set; }
        public int DataEntityIndex { get; set; }
        public int RowIndex { get; set; }
        public int SubRowIndex { get; set; }

        /// <summary>The bill number of the data entity (empty when it has none).</summary>
        public string BillNo
        {
            get { return DataEntity.DynamicObjectType.Properties.Contains("BillNo") ? Convert.ToString(DataEntity["BillNo"]) : string.Empty; }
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
