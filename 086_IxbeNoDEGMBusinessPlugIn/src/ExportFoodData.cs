/*
 * Holds one row of values and does no work of its own: a DateTime, five string fields and a
 * decimal price, all with public setters and no validation.
 */
using System;

namespace IxbeNo.DE.GM.Business.PlugIn
{
    public class ExportFoodData
    {
        public DateTime FDate
        {
            get;
            set;
        }

        public string FMealTimes
        {
            get;
            set;
        }

        public string FDeptName
        {
            get;
            set;
        }

        public string FFoodKindName
        {
            get;
            set;
        }

        public string FFoodNo
        {
            get;
            set;
        }

        public string FFoodName
        {
            get;
            set;
        }

        /// <summary>
        /// Decimal keeps base-10 price values exact, unlike binary floating point.
        /// </summary>
        public decimal FPrice
        {
            get;
            set;
        }
    }
}
