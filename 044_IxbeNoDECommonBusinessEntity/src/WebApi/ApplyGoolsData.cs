namespace IxbeNo.DE.Common.BusinessEntity.WebApi
{
    /// <summary>
    /// An ask-goods bill (DE_SCMS_ApplyGools) as a web API save sends it: its id (0 for a new bill)
    /// and the applying organisation by number.
    /// </summary>
    public class ApplyGoolsData
    {
        public long FID { get; set; }

        public WebApiNumber FApplicationOrgId { get; set; }
    }
}
