// Stand-in for the platform maker's standard modules: how an on-hand stock query answers: the quantity
// it returns (ReturnQtyField, "2": base units).
namespace IxbeNo.Core.SCM.Args
{
    public class GetInvStockBusinessServiceMeta
    {
        public string ReturnQtyField { get; set; }
    }
}
