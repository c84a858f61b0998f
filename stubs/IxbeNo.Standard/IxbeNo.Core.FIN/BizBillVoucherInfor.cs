// Stand-in for the platform maker's standard modules: a business bill's voucher as the finance module
// keeps it (t_bas_Voucher): the bill, its business voucher and whether the bill may still be
// unaudited, its voucher deleted along: so while the voucher has not gone on to a general ledger
// voucher (FGlVoucherID).
namespace IxbeNo.Core.FIN
{
    public class BizBillVoucherInfor
    {
        public long BillPKID { get; set; }
        public string BillNo { get; set; }
        public long VoucherID { get; set; }
        public long GlVoucherID { get; set; }
        public bool CanUnAudit { get; set; }
    }
}
