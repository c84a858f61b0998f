/*
 * Turns a task's start-date setting into a date: three fixed labels mean today, yesterday and two
 * days ago, and a matching yyyy-MM-dd string is parsed.
 */
using System;
using System.Text.RegularExpressions;

namespace IxbeNo.DE.BossReport.DataClear.Core
{
    public  class DateHelper
    {
        private static Regex regex=new Regex(@"([0-9]{3}[1-9]|[0-9]{2}[1-9][0-9]{1}|[0-9]{1}[1-9][0-9]{2}|[1-9][0-9]{3})-(((0[13578]|1[02])-(0[1-9]|[12][0-9]|3[01]))|((0[469]|11)-(0[1-9]|[12][0-9]|30))|(02-(0[1-9]|[1][0-9]|2[0-8])))");
        public static DateTime StrToDate(string strDate)
        {
            switch(strDate)
            {
                case "当  天": return DateTime.Now.Date;
                case "昨  天": return DateTime.Now.Date.AddDays(-1);
                case "前  天": return DateTime.Now.Date.AddDays(-2);
                default: break;
            }
            // Anything the pattern rejects yields yesterday, including a February 29 string, since
            // the pattern caps February at 28.
            if (regex.IsMatch(strDate))
                return Convert.ToDateTime(strDate);
            return DateTime.Now.Date.AddDays(-1);
        }
    }
}
