// Stand-in for the platform maker's standard modules: a row to expand forward through its BOM (the
// material, its BOM, the quantity and date it is needed, the source row it stands for), its values held
// in an entity (DataEntity) as the expansion reads them.
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.Core.SCM.Args
{
    public class BomForwardSourceDynamicRow
    {
        public DynamicObject DataEntity { get; private set; }

        public static BomForwardSourceDynamicRow CreateInstance()
        {
            return new BomForwardSourceDynamicRow { DataEntity = new DynamicObject() };
        }

        public long MaterialId_Id { get { return Get<long>("MaterialId_Id"); } set { DataEntity["MaterialId_Id"] = value; } }
        public long BomId_Id { get { return Get<long>("BomId_Id"); } set { DataEntity["BomId_Id"] = value; } }
        public decimal NeedQty { get { return Get<decimal>("NeedQty"); } set { DataEntity["NeedQty"] = value; } }
        public DateTime? NeedDate { get { return Get<DateTime?>("NeedDate"); } set { DataEntity["NeedDate"] = value; } }
        public string TimeUnit { get { return Get<string>("TimeUnit"); } set { DataEntity["TimeUnit"] = value; } }
        public long UnitId_Id { get { return Get<long>("UnitId_Id"); } set { DataEntity["UnitId_Id"] = value; } }
        public long SrcInterId { get { return Get<long>("SrcInterId"); } set { DataEntity["SrcInterId"] = value; } }
        public long SrcEntryId { get { return Get<long>("SrcEntryId"); } set { DataEntity["SrcEntryId"] = value; } }
        public int SrcSeqNo { get { return Get<int>("SrcSeqNo"); } set { DataEntity["SrcSeqNo"] = value; } }
        public long AuxPropId { get { return Get<long>("AuxPropId"); } set { DataEntity["AuxPropId"] = value; } }

        private T Get<T>(string name)
        {
            return DataEntity.DynamicObjectType.Properties.Contains(name) ? (T)DataEntity[name] : default(T);
        }
    }
}
