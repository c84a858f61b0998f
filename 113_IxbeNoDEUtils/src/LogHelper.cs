using System;

using IxbeNo.DE.Log;



namespace IxbeNo.DE.Utils

{

    /// <summary>

    /// 系统错误日志处理

    /// </summary>

    public class LogHelper

    {

        /// <summary>

        /// 测试页面打印用（打印功能太强大了，连输入的字符也打印出来，有的时候非常容易混淆）

        /// </summary>

        public static Action<string> m_PrintShow;



        /// <summary>

        /// 将错误信息写入错误日志

        /// </summary>

        /// <param name="content">需要写入的文本信息</param>

        public static void WriteErrorLog(string sender, string content)

        {

            // The sender name picks the logger, so it decides where the line ends up.
            LogFactory.GetLogger(sender).Error(content);

        }



        /// <summary>
        /// Error line with no sender of its own: it goes into the LogHelper log.
        /// </summary>
        public static void WriteErrorLog(string content)
        {
            WriteErrorLog("LogHelper", content);
        }

        public static void WriteErrorEx(string sender, Exception ex)

        {

            // Only the message and stack trace are written. The exception type and any inner
            // exception are not.
            LogFactory.GetLogger(sender).Error(string.Format("message:{0}\r\n stack:{1} \r\n", ex.Message, ex.StackTrace));

        }



        public static void WriteInfoLog(string sender, string content)

        {

            LogFactory.GetLogger(sender).Info(content);

        }



        /// <summary>
        /// Info line with no sender of its own: it goes into the LogHelper log.
        /// </summary>
        public static void WriteInfoLog(string content)
        {
            WriteInfoLog("LogHelper", content);
        }

        public static void WriteDebugLog(string sender, string content)

        {

            LogFactory.GetLogger(sender).Debug(content);

        }



        public static void WriteWarnLog(string sender, string content)

        {

            LogFactory.GetLogger(sender).Warn(content);

        }



        public static void WriteFatalLog(string sender, string content)

        {

            LogFactory.GetLogger(sender).Fatal(content);

        }



        /// <summary>

        /// 测试页面打印用

        /// </summary>

        /// <param name="content"></param>

        public static void PrintShow(string content)

        {

            // Nothing happens until a handler is assigned to m_PrintShow. Each line is prefixed
            // with the local time.
            if (m_PrintShow != null)

            {

                m_PrintShow(string.Format("{0},{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), content));

            }

        }

    }

}
