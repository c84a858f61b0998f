// Stand-in for the platform maker's standard modules: what the manufacturing module's date
// calculation by work calendar reads and writes on a row: the date it starts from and the one it sets,
// forward or back, the field of the calendar's owner (and its kind), the organisation, the material and
// the base quantity its lead time is counted for.
using IxbeNo.Core.MFG.EnumConst;

namespace IxbeNo.Core.MFG.BizService.ServiceExpr
{
    public class DateCalcByCalendarExpr
    {
        public string DstDateFieldKey { get; set; }
        public string SrcDateFieldKey { get; set; }
        public bool IsForwardCalc { get; set; }
        public string CalRefIdFieldKey { get; set; }
        public Enu_CalendarOwnerLayerType CalRefIdFieldType { get; set; }
        public string MainOrgFieldKey { get; set; }
        public string MaterialFieldKey { get; set; }
        public string SrcEntryIdFieldKey { get; set; }
        public string BaseQtyFieldKey { get; set; }
    }
}
