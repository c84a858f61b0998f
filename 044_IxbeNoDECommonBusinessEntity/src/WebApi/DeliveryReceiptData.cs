namespace IxbeNo.DE.Common.BusinessEntity.WebApi
{
    /// <summary>
    /// A shop receipt bill (DE_SCMS_ALLOTRECEIPT) as a web API save sends it: its id (0 for a new bill),
    /// the receiving organisation by number, and the signature a signed request carries with its secret.
    /// </summary>
    public class DeliveryReceiptData
    {
        public long FID { get; set; }

        public WebApiNumber FStockOrgId { get; set; }

        public string CyMdshdSign { get; set; }

        public string CyMdshdSignSecret { get; set; }
    }
}
