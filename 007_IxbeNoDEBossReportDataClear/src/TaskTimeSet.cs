using System;
using System.Linq;
using System.Windows.Forms;
using IxbeNo.DE.BossReport.DataClear.Model;
using IxbeNo.DE.BossReport.DataClear.BLL;

namespace IxbeNo.DE.BossReport.DataClear
{
    /// <summary>
    /// 任务执行日期与执行时间规则的编辑区(任务配置、批量任务配置共用)
    /// </summary>
    public partial class TaskTimeSet : UserControl
    {
        public TaskTimeSet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示任务的执行日期与时间规则
        /// </summary>
        public void LoadTask(TaskInfo task)
        {
            dtp_Begin.Value = Clamp(task.TaskBeginDate);
            dtp_End.Value = Clamp(task.TaskEndDate);
            rb_Interval.Checked = task.Task_TimeType == 1;
            rb_Spec.Checked = !rb_Interval.Checked;
            txt_SpecTime.Text = string.Join("|", task._TranTime._List_SpaceTimeEntity.Select(p => p.strTime));
            var interval = task._TranTime._IntervalTimeEntity;
            txt_IntervalStart.Text = interval.strStartTime;
            txt_IntervalStop.Text = interval.strStopTime;
            num_Interval.Value = Math.Min(num_Interval.Maximum, Math.Max(num_Interval.Minimum, interval.WaitTimeInterval));
        }

        private DateTime Clamp(DateTime date)
        {
            return date < dtp_Begin.MinDate ? dtp_Begin.MinDate : (date > dtp_Begin.MaxDate ? dtp_Begin.MaxDate : date);
        }

        public byte TimeType { get { return rb_Interval.Checked ? (byte)1 : (byte)0; } }

        /// <summary>
        /// 间隔时间字符串 "开始-结束-间隔"
        /// </summary>
        public string IntervalTime { get { return string.Format("{0}-{1}-{2}", txt_IntervalStart.Text.Trim(), txt_IntervalStop.Text.Trim(), num_Interval.Value); } }

        /// <summary>
        /// 规定时间字符串 "HH:mm-标记|": 输入的时间点以 | , 或空格分隔; 当天已执行过的时间点(current
        /// 中标记为已传输的)保留标记1, 其余为0, 保存后不会当天重复执行.
        /// </summary>
        public string GetSpecTime(TranTime current)
        {
            var times = txt_SpecTime.Text.Split(new char[] { '|', ',', '，', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Concat(times.Select(t => string.Format("{0}-{1}|", t,
                current != null && current._List_SpaceTimeEntity.Any(p => p.strTime == t && p.isTran) ? "1" : "0")));
        }

        /// <summary>
        /// 校验规定时间与间隔时间(两者都须有效), 返回错误信息, 有效时返回null
        /// </summary>
        public string Check()
        {
            try
            {
                new TranTime(new TaskInfo() { Task_TimeType = TimeType, TaskSpecTime = GetSpecTime(null), TaskIntervalTime = IntervalTime });
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// 保存到数据库, 成功后改写内存中的任务(运行中的任务线程随即按新规则执行). 失败返回-1.
        /// </summary>
        public int Save(TaskInfo task)
        {
            string specTime = GetSpecTime(task._TranTime);
            string intervalTime = IntervalTime;
            DTS_Task_Oper oper = new DTS_Task_Oper();
            if (oper.UadateTaskRunDate(task.Task_ID, dtp_Begin.Value, dtp_End.Value) == -1)
                return -1;
            if (oper.ModifyTaskTime(task.Task_ID, specTime, intervalTime, TimeType) == -1)
                return -1;
            task.TaskBeginDate = dtp_Begin.Value;
            task.TaskEndDate = dtp_End.Value;
            task.TaskSpecTime = specTime;
            task.TaskIntervalTime = intervalTime;
            task.Task_TimeType = TimeType;
            // The rule not chosen is set first, so the chosen one's type is the one left in force.
            task._TranTime.SetTranTime((byte)(1 - TimeType), TimeType == 0 ? intervalTime : specTime);
            task._TranTime.SetTranTime(TimeType, TimeType == 0 ? specTime : intervalTime);
            return 1;
        }
    }
}
