using System;
using System.IO;
using System.Threading;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.Thrd;
using MySql.Data.MySqlClient;
using Xunit;

namespace Exchange.Tests
{
    /// <summary>
    /// One run of the exchange's lower half: a fresh MariaDB database with the shipped schema, a
    /// fresh queue folder, and the consumer thread started on the exchange queue as the web start
    /// does. No web service listens: the consumer's posts of exchange states are only logged.
    /// </summary>
    public class ExchangeFixture : IDisposable
    {
        public const string Database = "ixbeno_exchange_lower_tests";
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

            new IxbeNo.DE.Log.LogMotion().Start();

            Consumer = new ConsumeWordThrd(MQConstant.Exchange_QueneName, 500, 50, 10, null);
            Consumer.Start();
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
            try { Directory.Delete(queueRoot, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("exchange")]
    public class ExchangeCollection : ICollectionFixture<ExchangeFixture>
    {
    }
}
