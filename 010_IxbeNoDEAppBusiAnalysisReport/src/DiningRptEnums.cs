/*
 * Declares the report's filter option values as enums nested in a class derived from BOSEnums; the
 * class itself adds only an empty constructor. Each enum except BillStatusEnum counts up by one
 * from 65.
 */
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
  public class DiningRptEnums : BOSEnums
  {
    public DiningRptEnums()
    {
    }

    public enum BillAuditStatusEnum
    {
      KdBillALLStatus = 65, // 0x00000041
      KdBillNoStatus = 66, // 0x00000042
      KdBillStatus = 67, // 0x00000043
      KdBillCloseStatus = 68, // 0x00000044
    }

    public enum BillStatusEnum
    {
      /// <summary>
      /// BillStatusEnum is the exception: its all-bills member is 0 and the rest run from 49 to 51.
      /// </summary>
      KdBillALL = 0,
      KdBillNormal = 49, // 0x00000031
      KdBillCancel = 50, // 0x00000032
      KdBillResupply = 51, // 0x00000033
    }

    public enum BusinessTypeEnum
    {
      KdALLType = 65, // 0x00000041
      KdPurType = 66, // 0x00000042
      KdOutType = 67, // 0x00000043
    }

    public enum LineStatusEnum
    {
      KdLineAllStatus = 65, // 0x00000041
      KdLineStatus = 66, // 0x00000042
      KdLineNoStatus = 67, // 0x00000043
    }

    public enum SummaryBasedEnum
    {
      KdSummaryBase = 65, // 0x00000041
      KdSummarySupplierBase = 66, // 0x00000042
      KdSummaryOrgBase = 67, // 0x00000043
      KdSummaryNull = 68, // 0x00000044
    }
  }
}
