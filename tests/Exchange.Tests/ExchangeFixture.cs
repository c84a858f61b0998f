using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.DBAdapter;
using IxbeNo.DE.Exchange.HttpOper;
using IxbeNo.DE.Exchange.RequestPool;
using IxbeNo.DE.Exchange.Thrd;
using IxbeNo.DE.MSMQAdapter;
using MySql.Data.MySqlClient;
using Xunit;

namespace Exchange.Tests
{
    /// <summary>
    /// One run of the exchange's lower half: a fresh MariaDB database with the shipped schema, a
    /// fresh queue folder, the consumer thread started on the exchange queue as the web start
    /// does, and a listener in the web service's place that records what HttpManage posts.
    /// </summary>
    public class ExchangeFixture : IDisposable
    {
        public const string Database = "ixbeno_exchange_lower_tests";
        public readonly BlockingCollection<string[]> Posts = new BlockingCollection<string[]>();
        private readonly HttpListener listener = new HttpListener();
        private volatile bool closed;
        private readonly string queueRoot = Path.Combine(Path.GetTempPath(), "exchange-tests-queue-" + Guid.NewGuid().ToString("N"));
        public readonly ConsumeWordThrd Consumer;

        public ExchangeFixture()
        {
            Environment.SetEnvironmentVariable("FILEQUEUE_ROOT", queueRoot);
            using (var conn = new MySqlConnection("Server=127.0.0.1;Port=3306;Uid=ixbeno;Pwd=ixbeno;SslMode=None"))
            {
                conn.Open();
                new MySqlCommand("DROP DATABASE IF EXISTS " + Database + "; CREATE DATABASE " + Database + " CHARACTER SET utf8mb4;", conn).ExecuteNonQuery();
            }
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            Exec(File.ReadAllText(Path.Combine(root, "067_IxbeNoDEExchangeDAL/src/ExchangeDAL.sql")));
            Exec(File.ReadAllText(Path.Combine(root, "069_IxbeNoDEExchangeDataUpDealProces/src/PosBill.sql")));
            Exec("ALTER TABLE POS_BILLINFO ADD REMARK VARCHAR(200) NULL");

            listener.Prefixes.Add("http://127.0.0.1:18763/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();

            new IxbeNo.DE.Log.LogMotion().Start();

            // Outside a web server, Mono's System.Web, once used (HttpManage posts through
            // HttpUtility), swaps the process's config system for the web one, and appSettings and
            // connectionStrings read empty from then on. Everything that reads them once is read
            // here first, as it would be under xsp4 at the first request.
            Assert.False(GlobalParam.DBConnetionType);
            Assert.NotNull(MSMQFactory.Instance(MQConstant.Exchange_QueneName));
            Assert.NotNull(RequestConnectFactory.ConPool);
            Assert.Equal(Database, DBCmdPoolFactory.GetDBCmdPool("dbDirectConnection").DBNumber);
            HttpManage.SetBillExchangeState("warm-up", "0", "{\"ExchangeState\":[]}");
            Assert.True(Posts.TryTake(out string[] warmUp, 5000));

            Consumer = new ConsumeWordThrd(MQConstant.Exchange_QueneName, 500, 50, 10, null);
            Consumer.Start();
        }

        private void Listen()
        {
            while (!closed)
            {
                try
                {
                    HttpListenerContext ctx = listener.GetContext();
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    Posts.Add(new[] { ctx.Request.Url.AbsolutePath, WebUtility.UrlDecode(body) });
                    byte[] answer = Encoding.UTF8.GetBytes("{\"ReturnCode\":10200}");
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                }
                catch (Exception)
                {
                    // closed, or a client gone before the answer
                }
            }
        }

        public void Exec(string sql)
        {
            using (var conn = new MySqlConnection("Server=127.0.0.1;Port=3306;Database=" + Database + ";Uid=ixbeno;Pwd=ixbeno;SslMode=None;CharSet=utf8mb4"))
            {
                conn.Open();
                new MySqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        public object Scalar(string sql)
        {
            using (var conn = new MySqlConnection("Server=127.0.0.1;Port=3306;Database=" + Database + ";Uid=ixbeno;Pwd=ixbeno;SslMode=None;CharSet=utf8mb4"))
            {
                conn.Open();
                return new MySqlCommand(sql, conn).ExecuteScalar();
            }
        }

        /// <summary>
        /// Polls sql until it gives a value or the time runs out; null then.
        /// </summary>
        public object WaitFor(string sql, int seconds = 30)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                object value = Scalar(sql);
                if (value != null && value != DBNull.Value) return value;
                Thread.Sleep(200);
            }
            return null;
        }

        public void Dispose()
        {
            Consumer.Stop();
            closed = true;
            listener.Close();
            try { Directory.Delete(queueRoot, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("exchange")]
    public class ExchangeCollection : ICollectionFixture<ExchangeFixture>
    {
    }
}
