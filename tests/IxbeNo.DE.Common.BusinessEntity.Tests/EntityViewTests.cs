/*
 * Checks that a SaleOrder made from a DynamicObject of SaleOrderType writes its properties into
 * that object's fields, that the reference property returns the nested customer object placed in
 * the bill, and that unset reference and date properties read as null.
 */
using IxbeNo.DE.Common.BusinessEntity.Sales;
using Kingdee.BOS.Orm.DataEntity;
using Xunit;

namespace IxbeNo.DE.Common.BusinessEntity.Tests
{
    /// <summary>The generated bill views read and write their bill's DynamicObject.</summary>
    public class EntityViewTests
    {
        [Fact]
        public void SaleOrderHeaderMapsOntoItsDynamicObject()
        {
            var bill = new DynamicObject(SaleOrder.SaleOrderType);
            var customer = new DynamicObject(SaleOrder.BD_CUSTOMERType);
            bill["CustId"] = customer;
            // The conversion wraps the same DynamicObject, so the assertions on bill below see the
            // writes made through order.
            SaleOrder order = bill;

            order.BillNo = "XSDD000001";
            order.CustId_Id = 100L;

            Assert.Equal("XSDD000001", bill["BillNo"]);
            Assert.Equal(100L, bill["CustId_Id"]);
            Assert.Same(customer, order.CustId.DataEntity);
            Assert.Null(order.ApproverId);
            Assert.Null(order.ApproveDate);
        }
    }
}
