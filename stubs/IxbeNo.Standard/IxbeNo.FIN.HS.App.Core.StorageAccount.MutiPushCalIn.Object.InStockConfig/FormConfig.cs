// Stand-in for the platform maker's standard modules: the form an in-stock bill configuration is for.
namespace IxbeNo.FIN.HS.App.Core.StorageAccount.MutiPushCalIn.Object.InStockConfig
{
    public class FormConfig
    {
        public string BillFromId { get; set; }
    }
}
