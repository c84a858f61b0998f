/*
 * Converts a Gregorian date to its Chinese lunisolar year, month and day using the framework's
 * ChineseLunisolarCalendar. It also builds their Chinese text: the sexagenary year name, the
 * zodiac animal, the month name with a leap marker, and the day name. All values are computed once
 * in the constructor and are read-only afterwards.
 */
using System;
using System.Globalization;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 公历日期对应的农历：年（干支、生肖）、月（含闰月）、日
    /// </summary>
    public class ChineseCalendar
    {
        private static readonly ChineseLunisolarCalendar calendar = new ChineseLunisolarCalendar();
        private static readonly string[] Stems = { "甲", "乙", "丙", "丁", "戊", "己", "庚", "辛", "壬", "癸" };
        private static readonly string[] Branches = { "子", "丑", "寅", "卯", "辰", "巳", "午", "未", "申", "酉", "戌", "亥" };
        private static readonly string[] Animals = { "鼠", "牛", "虎", "兔", "龙", "蛇", "马", "羊", "猴", "鸡", "狗", "猪" };
        private static readonly string[] Months = { "正", "二", "三", "四", "五", "六", "七", "八", "九", "十", "冬", "腊" };
        private static readonly string[] DayTens = { "初", "十", "廿", "三" };
        private static readonly string[] Digits = { "十", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

        public ChineseCalendar(DateTime date)
        {
            this.Date = date.ToString("yyyy-MM-dd");
            int year = calendar.GetYear(date);
            int month = calendar.GetMonth(date);
            // In a leap year GetMonth counts 13 months, and GetLeapMonth returns the position of
            // the leap month. For example, it returns 3 when the leap month follows the second
            // month. Month 3 is then the leap second month, and month 4 becomes the third month
            // after the decrement.
            int leapMonth = calendar.GetLeapMonth(year);
            this.IsLeapMonth = leapMonth > 0 && month == leapMonth;
            // 闰年中闰月及其后的月份序号比实际月份大 1
            if (leapMonth > 0 && month >= leapMonth)
                month--;
            int sexagenary = calendar.GetSexagenaryYear(date);
            this.LunarYear = year;
            this.LunarMonth = month;
            this.LunarDay = calendar.GetDayOfMonth(date);
            // Stem and branch numbers from the calendar start at 1, hence the -1 on each index.
            this.GanZhiYear = Stems[calendar.GetCelestialStem(sexagenary) - 1] + Branches[calendar.GetTerrestrialBranch(sexagenary) - 1];
            this.Animal = Animals[calendar.GetTerrestrialBranch(sexagenary) - 1];
            this.ChineseMonth = (this.IsLeapMonth ? "闰" : "") + Months[month - 1] + "月";
            // Days 10, 20 and 30 have fixed names. Otherwise the tens digit picks the prefix and
            // the units digit picks the number: 5 gives 初五, 15 gives 十五 and 21 gives 廿一.
            this.ChineseDay = this.LunarDay == 10 ? "初十" : this.LunarDay == 20 ? "二十" : this.LunarDay == 30 ? "三十"
                : DayTens[this.LunarDay / 10] + Digits[this.LunarDay % 10];
            this.ChineseDate = this.GanZhiYear + "年" + this.ChineseMonth + this.ChineseDay;
        }

        public string Date { get; private set; }
        public int LunarYear { get; private set; }
        public int LunarMonth { get; private set; }
        public int LunarDay { get; private set; }
        public bool IsLeapMonth { get; private set; }
        public string GanZhiYear { get; private set; }
        public string Animal { get; private set; }
        public string ChineseMonth { get; private set; }
        public string ChineseDay { get; private set; }
        public string ChineseDate { get; private set; }
    }
}
