/*
 * Starts the management application. It starts the LogMotion logger and sends unhandled
 * exceptions, from UI threads and from the app domain, to handlers that show a formatted error
 * box. It then runs FrmMain and stops the logger once the main form closes. Both handlers use
 * GetExceptionMsg to build the message text.
 */
using System;
using IxbeNo.DE.Log;
using System.Windows.Forms;
using System.Text;
using System.Threading;

namespace IxbeNo.DE.Update.ServerManage
{
    static class Program
    {
        /// <summary>
        /// 日志写入
        /// </summary>
        private static LogMotion m_LogMotion = new LogMotion();

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            m_LogMotion.Start();
            // CatchException makes Windows Forms raise ThreadException for UI-thread exceptions
            // instead of ending the process. It must be set before any window is created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
            // This is reached only after Application.Run returns, once the main form is closed.
            m_LogMotion.Stop();
        }
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            string msg = GetExceptionMsg(e.Exception, e.ToString());
            MessageBox.Show(msg, @"系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception. The as cast then yields null, and the
            // event args' own text is used instead.
            string msg = GetExceptionMsg(e.ExceptionObject as Exception, e.ToString());
            MessageBox.Show(msg, @"系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        /// <summary>
        /// 生成自定义异常消息
        /// </summary>
        /// <param name="ex">异常对象</param>
        /// <param name="backStr">备用异常消息：当ex为null时有效</param>
        ///<returns>异常字符串文本</returns>
        private static string GetExceptionMsg(Exception ex, string backStr)
        {
            // Builds a framed block with the current time, followed by the exception's type name,
            // message and stack trace, or by the fallback string when ex is null.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("****************************异常文本****************************");
            sb.AppendLine("【出现时间】：" + DateTime.Now.ToString());
            if (ex != null)
            {
                sb.AppendLine("【异常类型】：" + ex.GetType().Name);
                sb.AppendLine("【异常信息】：" + ex.Message);
                sb.AppendLine("【堆栈调用】：" + ex.StackTrace);
            }
            else
            {
                sb.AppendLine("【未处理异常】：" + backStr);
            }
            sb.AppendLine("***************************************************************");
            return sb.ToString();
        }
    }
}
