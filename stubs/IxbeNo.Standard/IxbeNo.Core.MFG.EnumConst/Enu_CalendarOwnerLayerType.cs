// Stand-in for the platform maker's standard modules: whose work calendar a date is counted on (the
// manufacturing module's calendars belong to an organisation or to a department of it).
namespace IxbeNo.Core.MFG.EnumConst
{
    public enum Enu_CalendarOwnerLayerType
    {
        OrgLayer = 1,
        DeptLayer = 2
    }
}
