/*
 * Static helpers for file-system housekeeping and small utilities: checking, creating and deleting
 * folders or files, stripping characters from file names, hashing a string with PBKDF2, building
 * random codes, removing files older than a number of days, and buffered logging. Log messages
 * collect in the shared static logs list and reach a per-day file under LogFolder only once more
 * than 30 are pending, so the latest messages stay in memory until a later call flushes them.
 * Folder creation and deletion report their own failures through WriteLine and return false
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace IxbeNo.DE.ExchangeData
{
    public class FileHelper
    {
        //日志地址
        public static string LogFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", DateTime.Now.ToString("yyyy-MM"));

        /// <summary>
        /// Shared buffer of pending log lines; WriteLine appends to it and clears it when it writes
        /// the buffer out.
        /// </summary>
        public static List<string> logs = new List<string>();
        /// <summary>
        /// 创建文件名，已经加了GUID
        /// </summary>
        /// <param name="head"></param>
        /// <returns></returns>
        public static string CreateFileName(string head = "")
        {
            // E.g. head "exp" gives "exp-" followed by a 36-character hyphenated GUID; an empty
            // head leaves a leading hyphen.
            return head + "-" + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 创建或校验目录是否存在
        /// </summary>
        /// <param name="FloderPath"></param>
        /// <param name="IsCreate">是否创建</param>
        /// <returns></returns>
        public static bool CheckAndCreateFloder(string FloderPath,bool IsCreate)
        {

            // Returns true when the folder exists or was just created, and false when it is
            // missing and IsCreate is false or creation fails.
            if (!Directory.Exists(FloderPath))
            {
                if (!IsCreate)
                    return false;
                try
                {
                    Directory.CreateDirectory(FloderPath);
                }
                catch (Exception ex)
                {
                    WriteLine("创建文件夹失败，" + ex.ToString());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 删除目录或者文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool DeleteDirectoryOrFile(string path)
        {
            try
            {
                // The path may name either a folder, removed with all its contents, or a file; a
                // path that does not exist still returns true.
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLine("删除目录或者文件时发生异常："+ ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 去除文件名中的特殊字符
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static string RemoveSpecialFileChar(string FileName)
        {
            // Removes : ; / \ | , * ? " < > wherever they occur, e.g. "a:b?.txt" becomes "ab.txt".
            string pattern = @"\:|\;|\/|\\|\||\,|\*|\?|\""|\<|\>";
            System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(pattern);
            string newFileName = rg.Replace(FileName, "");
            return newFileName;
        }

        /// <summary>
        /// 生成HASH值
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string CommonCreateHash(string source)
        {
            //字节转换
            var saltBuffer = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");
            //进行PKDF2进行散列
            byte[] result = PBKDF2(source, saltBuffer, 1, 24); //采用Sha1加密方式

            // The 24 derived bytes encode as 32 Base64 characters; with a fixed salt and one
            // iteration the same source always yields the same hash.
            return Convert.ToBase64String(result); //返回base64字符
        }

        /// <summary>
        /// This Rfc2898DeriveBytes constructor derives with HMAC-SHA1; the iteration count is set
        /// before GetBytes so it applies to the derivation.
        /// </summary>
        private static byte[] PBKDF2(string password, byte[] salt, int iterations, int outputBytes)
        {
            Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, salt);
            pbkdf2.IterationCount = iterations;
            return pbkdf2.GetBytes(outputBytes);
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="message"></param>
        public static void WriteLine(string message)
        {
            // Each entry is timestamped and followed by a blank line in the file.
            var logStr = DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]    ") + message + "\r\n\r\n";
            logs.Add(logStr);
            // The file name follows the current day, while LogFolder's month part was fixed when
            // the class was first used.
            string logFilename = System.DateTime.Now.ToString("yyyyMMdd") + ".log";
            try
            {
                if (!Directory.Exists(LogFolder))
                {
                    Directory.CreateDirectory(LogFolder);
                }
                // The buffer is written only when it holds more than 30 entries, so the 31st call
                // appends all 31 in one write, encoded as GB2312.
                if (logs.Count > 30)
                {
                    string allLog = "";
                    foreach (string _log in logs)
                    {
                        allLog += _log;
                    }
                    logs.Clear();
                    File.AppendAllText(Path.Combine(LogFolder, logFilename), allLog, Encoding.GetEncoding("GB2312"));
                }

            }
            catch (Exception ex)
            {
                // Folder or file errors surface as a new exception carrying only the original
                // message.
                throw new Exception("日志文件操作异常，请联系管理员！" + ex.Message);
            }
        }

        /// <summary>
        /// 创建一个随机字符串
        /// </summary>
        /// <param name="NumCount"></param>
        /// <returns></returns>
        public static string CreateRandomNum(int NumCount)
        {
            // The list has 55 entries, but indexes 0 to 34 reach only the digits, the capitals and
            // a, b, c.
            string allChar = "0,1,2,3,4,5,6,7,8,9,A,B,C,D,E,F,G,H,I,J,K,O,P,Q,R,S,T,U,W,X,Y,Z,a,b,c,d,e,f,g,h,i,j,k,m,n,o,p,q,s,t,u,w,x,y,z"; ;
            string[] allCharArray = allChar.Split(',');
            string randomCode = "";
            int temp = -1;
            using (RandomNumberGenerator rand = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < NumCount; i++)
                {
                    rand.GetBytes(buffer);
                    // The 4 random bytes are read as an unsigned integer and reduced modulo 35 to
                    // pick an index.
                    int t = (int)(BitConverter.ToUInt32(buffer, 0) % 35);
                    // Two equal indexes in a row restart the whole code recursively, so no
                    // character repeats next to itself; a NumCount of zero or less returns an
                    // empty string.
                    if (temp == t)
                    {
                        return CreateRandomNum(NumCount);
                    }
                    temp = t;
                    randomCode += allCharArray[t];
                }
            }
            return randomCode;
        }

        /// <summary>
        /// 清理N天之前的文件
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="days"></param>
        public static void CleanPastFiles(string directory, int days)
        {
            // A missing folder is logged and the method returns without throwing.
            if (!Directory.Exists(directory))
            {
                WriteLine("要清理的目录不存在：" + directory);
                return;
            }
            try
            {
                var DirInfo = new DirectoryInfo(directory);
                var files = DirInfo.GetFiles("*.*");
                // Sorting oldest first lets the loop stop at the first file created at or after
                // midnight today minus days, e.g. days 7 removes only files created before
                // midnight seven days back; subfolders are not examined.
                Array.Sort(files, (x, y) => x.CreationTime.CompareTo(y.CreationTime));
                foreach (var file in files)
                {
                    var time = file.CreationTime;
                    //主要循环终结条件
                    if (time.CompareTo(DateTime.Today.AddDays(-days)) >= 0)
                    {
                        return;
                    }
                    File.Delete(file.FullName);
                }

            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception; files deleted before the
                // failure stay deleted.
                throw new Exception("清理文件时发生异常！", ex);
            }
        }
    }
}
