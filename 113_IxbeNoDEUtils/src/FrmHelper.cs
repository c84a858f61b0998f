using System;
using System.ComponentModel;

namespace IxbeNo.DE.Utils
{
    /// <summary>
    /// 窗体显示帮助: 后台线程通过此类把任务状态、任务日志、异常日志交给主窗体显示
    /// </summary>
    public class FrmHelper
    {
        private static Action<string, string, DateTime?, string> m_ThrdInfoShow;
        private static Action<string> m_TaskLogShow;
        private static Action<string> m_ErrorLogShow;

        /// <summary>
        /// 加载显示方法(由主窗体在UI线程调用)
        /// </summary>
        public static void LoadFun(Action<string, string, DateTime?, string> thrdInfoShow, Action<string> taskLogShow, Action<string> errorLogShow)
        {
            m_ThrdInfoShow = thrdInfoShow;
            m_TaskLogShow = taskLogShow;
            m_ErrorLogShow = errorLogShow;
        }

        /// <summary>
        /// 显示任务状态(任务编号、状态、最后运行时间、最后异常),在UI线程上执行
        /// </summary>
        public static void ThrdInfoShow(string taskNo, string state, DateTime? lastTime, string ex)
        {
            var show = m_ThrdInfoShow;
            if (show == null)
                return;
            // The show method belongs to the main form; from a worker thread it is posted to the
            // form's UI thread.
            var ui = show.Target as ISynchronizeInvoke;
            if (ui != null && ui.InvokeRequired)
                ui.BeginInvoke(show, new object[] { taskNo, state, lastTime, ex });
            else
                show(taskNo, state, lastTime, ex);
        }

        /// <summary>
        /// 显示任务日志
        /// </summary>
        public static void TaskLogShow(string format, params object[] args)
        {
            m_TaskLogShow?.Invoke(FormatLine(format, args));
        }

        /// <summary>
        /// 显示异常日志
        /// </summary>
        public static void ErrorLogShow(string format, params object[] args)
        {
            m_ErrorLogShow?.Invoke(FormatLine(format, args));
        }

        private static string FormatLine(string format, object[] args)
        {
            string content = (args == null || args.Length == 0) ? format : string.Format(format, args);
            return string.Format("{0},{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), content);
        }
    }
}
