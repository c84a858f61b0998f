// Stand-in for the platform maker's standard modules: an accounting year and period.
using System;

namespace IxbeNo.FIN.Core.Object
{
    [Serializable]
    public class YearPeriod
    {
        public int Year { get; set; }
        public int Period { get; set; }
    }
}
