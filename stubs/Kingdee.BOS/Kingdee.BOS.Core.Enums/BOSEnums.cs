// Stand-in for the host platform: the platform's enum families (partial, so each family can sit in
// its own file).
using System;

namespace Kingdee.BOS.Core.Enums
{
    public partial class BOSEnums
    {
        /// <summary>What a flex (auxiliary) field's values are.</summary>
        public enum Enu_FlexValueType
        {
            Basedata = 0, Fixval = 1, NoSet = 2,
            // the names 096's attribute service reads (a base data value is the same kind as Basedata)
            BASEDATA = 0, DATETIME = 3, TEXT = 4
        }

        /// <summary>The business functions of an organization.</summary>
        public enum Enu_OrgFuncs
        {
        }

        /// <summary>The kinds of list.</summary>
        public enum Enu_ListType
        {
            BaseList = 1
        }

        /// <summary>How a report column is summed (callers write some names in two spellings; the
        /// report's own GetSummaryColumsSQL gives the kinds past COUNT their SQL).</summary>
        public enum Enu_SummaryType
        {
            NONE = 0,
            NoSUMMARY = 0,
            None = 0,
            NOTSUMMARY = 0,
            SUM = 1,
            Sum = 1,
            AVG = 2,
            AGV = 2,
            AVERAGE = 2,
            Avg = 2,
            MAX = 3,
            Max = 3,
            MIN = 4,
            Min = 4,
            COUNT = 5,
            Count = 5,
            SQLAVG = 6,
            AUTO = 7,
            CUSTOMIZE = 8,
            EXTEND = 9,
            LIST = 10,
            NotSupport = 11,
            DIFF = 12,
            /// <summary>Summed by the report's own expression (GetSummaryColumsSQL).</summary>
            CUSTOM = 8,
            SELFDEFINE = 8,
            SUMNOLINK = 12,
            AvgDecimal = 13,
            FORMULA = 14,
            CUSTOMIZE_FORMULA = 15,
            PRIVATESQL = 16,
            SUBTOTAL = 17,
            TOTAL = 18,
            UNGROUP = 19
        }
    }
}
