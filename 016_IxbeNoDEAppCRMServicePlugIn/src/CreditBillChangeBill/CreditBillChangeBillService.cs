/*
 * Holds one lookup method, which returns a new DataTable with no columns or rows whatever context
 * and numbers it receives.
 */
using System.Data;
using Kingdee.BOS;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.CreditBillChangeBill
{
    public class CreditBillChangeBillService
    {
        public DataTable GetAgreemanageEntryID(Context ctx, string GuestNO, string AgreemanageNO)
        {
            DataTable dt = new DataTable();

            return dt;
        }

    }
}
