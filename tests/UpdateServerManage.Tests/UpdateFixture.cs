using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using MySql.Data.MySqlClient;
using PatchPlatform;
using Xunit;

namespace IxbeNo.DE.UpdateServerManage.Tests
{
    /// <summary>
    /// Creates the test database ixbeno_update_test from the DAL's UpdateSchema.sql and starts the
    /// patch platform stand-in with its data file on a free loopback port.
    /// </summary>
    public class UpdateFixture : IDisposable
    {
        /// <summary>
        /// This string names no database, so text passed to Exec must USE the test database itself;
        /// Scalar appends one instead.
        /// </summary>
        public const string Server = "Server=127.0.0.1;Port=3306;Uid=ixbeno;Pwd=ixbeno;SslMode=None;CharSet=utf8mb4";
        public const string Db = "ixbeno_update_test";
        public string Host { get; private set; }
        private readonly PatchPlatformServer platform;

        public UpdateFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // One batch drops and recreates the database and switches to it, with the schema
            // script appended so that its tables land in the new database.
            Exec(string.Format("DROP DATABASE IF EXISTS {0}; CREATE DATABASE {0} CHARACTER SET utf8mb4; USE {0};", Db)
                + File.ReadAllText(Path.Combine(dir, "UpdateSchema.sql")));

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Host = "http://127.0.0.1:" + port;
            platform = new PatchPlatformServer(Host + "/", Path.Combine(dir, "platform.json"));
            platform.Start();
        }

        public static void Exec(string sql)
        {
            using (MySqlConnection conn = new MySqlConnection(Server))
            {
                conn.Open();
                new MySqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        public static object Scalar(string sql)
        {
            // Appending Database lets queries name tables unqualified. The result is the first
            // column of the first row.
            using (MySqlConnection conn = new MySqlConnection(Server + ";Database=" + Db))
            {
                conn.Open();
                return new MySqlCommand(sql, conn).ExecuteScalar();
            }
        }

        /// <summary>
        /// Empties every table and puts in six shops (101-106; 104 and 106 not taking updates).
        /// </summary>
        public static void Reset()
        {
            // USE comes first because Exec's connection has no default database. Shops 104 and 106
            // get enableStatus '0', so four shops count as enabled.
            Exec("USE " + Db + @"; DELETE FROM sys_shop; DELETE FROM sys_patchgrouporg; DELETE FROM sys_currentpatch; DELETE FROM sys_patchstatus;
DELETE FROM sys_patchlog; DELETE FROM sys_shoppatchver; DELETE FROM sys_patchprogramversion; DELETE FROM sys_foldmap;
INSERT INTO sys_shop(shopId, shopNumber, shopName, enableStatus) VALUES (101, 'MD001', '广东一店', '1'), (102, 'MD002', '广东二店', '1'),
 (103, 'MD003', '深圳东门店', '1'), (104, 'MD004', '深圳南山店', '0'), (105, 'MD005', '北京国贸店', '1'), (106, 'MD006', '上海徐汇店', '0');");
        }

        public void Dispose()
        {
            platform.Dispose();
        }
    }

    /// <summary>
    /// Test classes marked [Collection("update")] share one UpdateFixture, and so one database and
    /// one platform server. xUnit runs them one after another rather than in parallel.
    /// </summary>
    [CollectionDefinition("update")]
    public class UpdateCollection : ICollectionFixture<UpdateFixture> { }
}
