/*
 * Decides when a task is due, from either a list of fixed clock times (type 0) or a daily window
 * with a wait value (type 1). The constructor parses both schedule strings from the TaskInfo.
 * CheckTime is called repeatedly with the current time: it resets per-day state on the first call
 * of each new date, marks fixed times already passed, and reports whether to run. SpecTimeStr and
 * IntervalTimeStr turn the parsed state back into the string forms the setters accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace IxbeNo.DE.BossReport.DataClear.Model
{
    public class TranTime
    {
        /// <summary>
        /// Both setters run whatever Task_TimeType is, so a task of either type needs a valid
        /// TaskSpecTime and TaskIntervalTime; a bad one makes the constructor throw.
        /// </summary>
        public TranTime(TaskInfo task)
        {
            m_TaskInfo = task;
            m_TranTimeTpye = task.Task_TimeType;
            SetSpecTime(task.TaskSpecTime);
            SetIntervalTime(task.TaskIntervalTime);
        }

        public byte m_TranTimeTpye;
        public TaskInfo m_TaskInfo;
        public List<SpecTimeEntity> _List_SpaceTimeEntity = new List<SpecTimeEntity>();
        public IntervalTimeEntity _IntervalTimeEntity = null;
        /// <summary>
        /// Accepts only two-digit HH:mm, with hours 00 to 24 and minutes 00 to 59; "8:30" fails
        /// because the hour needs two digits.
        /// </summary>
        Regex regex = new Regex(@"^(([0-1]\d)|(2[0-4])):[0-5]\d$");

        /// <summary>
        /// Holds the date, with no time part, of the last day reset; MinValue makes the first
        /// CheckTime call always count as a new day.
        /// </summary>
        public DateTime m_LastTranDate = DateTime.MinValue;

        /// <summary>
        /// Returns true when the task should run now. For type 0 it also invokes action itself when
        /// a fixed time first becomes due; for type 1 it only reports whether the time lies in the
        /// window. action is also invoked on each new date, so it may run twice in one call.
        /// </summary>
        public bool CheckTime(DateTime time, Action action)
        {
            bool IsTran = false;
            // On the first call of a new date, every fixed time is marked not yet run and this
            // fresh state is written into the task before action is invoked.
            if (time.Date > m_LastTranDate)
            {
                m_LastTranDate = time.Date;
                _List_SpaceTimeEntity.ForEach(p => p.isTran = false);
                m_TaskInfo.TaskSpecTime = SpecTimeStr;
                action();
            }

            switch (m_TranTimeTpye)
            {
                case 0:
                    string[] strSpecTimes;
                    DateTime dtTran;
                    foreach (var item in _List_SpaceTimeEntity)
                    {
                        strSpecTimes = item.strTime.Split(':');
                        // Example: entries "08:30-0" and "12:00-0" checked at 09:00 give due times
                        // 08:30 and 12:00; only 08:30 is unmarked and passed, so it is marked,
                        // IsTran becomes true and action runs once; 08:30 does not fire again
                        // until the date changes.
                        dtTran = time.Date.AddHours(int.Parse(strSpecTimes[0])).AddMinutes(int.Parse(strSpecTimes[1]));
                        if (!item.isTran && dtTran <= time)
                        {                            
                            item.isTran = true;
                            IsTran = true;
                        }
                    }
                    if (IsTran)
                    {
                        action();
                    }
                    break;
                case 1:
                    string[] strIntervalStartTimes = _IntervalTimeEntity.strStartTime.Split(':');
                    DateTime dtIntervalStartTran = time.Date.AddHours(int.Parse(strIntervalStartTimes[0])).AddMinutes(int.Parse(strIntervalStartTimes[1]));
                    string[] strIntervalStopTimes = _IntervalTimeEntity.strStopTime.Split(':');
                    DateTime dtIntervalStopTran = time.Date.AddHours(int.Parse(strIntervalStopTimes[0])).AddMinutes(int.Parse(strIntervalStopTimes[1]));
                    // Start is inclusive and stop exclusive: with "08:00-18:00-5", 08:00 qualifies
                    // but 18:00 does not. A window whose stop is at or before its start never
                    // matches.
                    if ((dtIntervalStartTran <= time) && (time < dtIntervalStopTran))
                        IsTran = true;
                    break;
                default:
                    break;
            }            

            return IsTran;
        }

        /// <summary>
        /// 规定时间点，字符串组合
        /// </summary>
        public string SpecTimeStr
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Produces, for example, "08:30-1|12:00-0|", each time followed by 1 if already
                // run today; this is the form SetSpecTime parses.
                _List_SpaceTimeEntity.ForEach(p => sb.AppendFormat("{0}-{1}|", p.strTime, p.isTran ? "1" : "0"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// 间隔时间，字符串
        /// </summary>
        public string IntervalTimeStr
        {
            get
            {
                return string.Format("{0}-{1}-{2}", _IntervalTimeEntity.strStartTime, _IntervalTimeEntity.strStopTime, _IntervalTimeEntity.WaitTimeInterval);
            }
        }

        /// <summary>
        /// 当前任务等待时间
        /// </summary>
        public int WaitTime
        {
            get 
            {
                // Interval tasks use their own wait value, raised to 1 when it is zero or
                // negative; fixed-time tasks always get 30.
                if (m_TranTimeTpye == 1)
                    return (_IntervalTimeEntity.WaitTimeInterval <= 0) ? 1 : _IntervalTimeEntity.WaitTimeInterval;
                else
                    return 30;
            }
        }

        /// <summary>
        /// 设置时间传输规则(系统设置界面调用)
        /// </summary>
        /// <param name="tranTimeTpye"></param>
        /// <param name="strTime"></param>
        public void SetTranTime(byte tranTimeTpye, string strTime)
        {
            try
            {
                // Any type other than 0 or 1 throws before the stored type or schedule changes.
                switch (tranTimeTpye)
                {
                    case 0:
                        m_TranTimeTpye = tranTimeTpye;
                        SetSpecTime(strTime);
                        break;
                    case 1:
                        m_TranTimeTpye = tranTimeTpye;
                        SetIntervalTime(strTime);
                        break;
                    default:
                        throw new Exception("传输时间类型不存在，只能为0或者1。0：规定时间发送，1：按时间间隔发送");
                        
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        private void SetSpecTime(string strTime)
        {
            // Entries are separated by | and each is HH:mm-flag. Entries without a dash or with a
            // bad time are skipped, and any flag other than "0" counts as already run. The list is
            // cleared first, and at least one valid entry must remain or it throws.
            string[] strs = strTime.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            _List_SpaceTimeEntity.Clear();
            foreach (var s in strs)
            {
                string[] strss = s.Split('-');
                if (strss.Length < 2 || !regex.IsMatch(strss[0]))
                    continue;
                _List_SpaceTimeEntity.Add(new SpecTimeEntity()
                {
                    strTime = strss[0],
                    isTran = (strss[1] == "0" ? false : true)
                });
            }
            if (_List_SpaceTimeEntity.Count <= 0)
                throw new Exception("规定时间发送字符串错误");
        }

        private void SetIntervalTime(string strTime)
        {
            // Expects start-stop-wait, such as "08:00-18:00-5"; a wait that is not a whole number
            // makes Convert.ToInt32 throw.
            string[] strs = strTime.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (strs.Length < 3 || !regex.IsMatch(strs[0]) || !regex.IsMatch(strs[1]))
                throw new Exception("时间间隔发送字符串错误");
            int tmp = Convert.ToInt32(strs[2]);
            _IntervalTimeEntity = new IntervalTimeEntity()
            {
                strStartTime = strs[0],
                strStopTime = strs[1],
                WaitTimeInterval = tmp
            };
        }

        /// <summary>
        /// 已传输实体
        /// </summary>
        public class SpecTimeEntity
        {
            /// <summary>
            /// 应该传输时间值HH:mm
            /// </summary>
            public string strTime;
            /// <summary>
            /// 是否已传输
            /// </summary>
            public bool isTran = false;
        }

        /// <summary>
        ///  间隔时间实体
        /// </summary>
        public class IntervalTimeEntity
        {
            /// <summary>
            /// 间隔开始时间
            /// </summary>
            public string strStartTime;
            /// <summary>
            /// 间隔结束时间
            /// </summary>
            public string strStopTime;
            /// <summary>
            /// 间隔等待时间
            /// </summary>
            public int WaitTimeInterval;
        }
    }
}
