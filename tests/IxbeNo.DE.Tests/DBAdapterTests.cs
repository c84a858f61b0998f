/*
 * Prepares a scratch table over a direct MySQL connection, then goes through DBAdapter.GetDBCmd to
 * check the chosen command type, a plain insert and select, and an insert whose generated id does
 * not fit an int. Each test drops and recreates its own table first, so a rerun starts from an
 * empty table.
 */
using System.Data;
using IxbeNo.DE.Command;
using IxbeNo.DE.DBAdapter;
using MySql.Data.MySqlClient;
using Xunit;

namespace IxbeNo.DE.Tests
{
    public class DBAdapterTests
    {
        [Fact]
        public void MysqlPrefixChoosesMySqlCommandThatSelectsAndInserts()
        {
            using (var conn = new MySqlConnection("Server=127.0.0.1;Port=3306;Uid=ixbeno;Pwd=ixbeno;SslMode=None"))
            {
                conn.Open();
                // Setup qualifies the table with ixbeno_de_test, but the commands under test use
                // bare table names, so the adapter's connection has to open on that database for
                // them to succeed.
                new MySqlCommand("CREATE DATABASE IF NOT EXISTS ixbeno_de_test; DROP TABLE IF EXISTS ixbeno_de_test.t_adapter; CREATE TABLE ixbeno_de_test.t_adapter (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(20));", conn).ExecuteNonQuery();
            }

            DBCmd cmd = DBAdapter.DBAdapter.GetDBCmd();
            Assert.Equal("MYSQLDBCmd", cmd.GetType().Name);

            Assert.Equal(ReturnCode.OK, cmd.ExecCmd("INSERT INTO t_adapter(name) VALUES ('shop1')"));
            DataSet ds;
            Assert.Equal(ReturnCode.OK, cmd.SelectCmd("SELECT name FROM t_adapter", out ds));
            Assert.Equal("shop1", ds.Tables[0].Rows[0]["name"]);
        }

        [Fact]
        public void InsertWithoutTransactionWhoseIdDoesNotFitIsNotRunTwice()
        {
            using (var conn = new MySqlConnection("Server=127.0.0.1;Port=3306;Uid=ixbeno;Pwd=ixbeno;SslMode=None"))
            {
                conn.Open();
                // AUTO_INCREMENT starts at 3000000000, which is above int.MaxValue (2147483647),
                // so the first row's LAST_INSERT_ID cannot fit the int out parameter.
                new MySqlCommand("CREATE DATABASE IF NOT EXISTS ixbeno_de_test; DROP TABLE IF EXISTS ixbeno_de_test.t_adapter_big; CREATE TABLE ixbeno_de_test.t_adapter_big (id BIGINT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(20)) AUTO_INCREMENT = 3000000000;", conn).ExecuteNonQuery();
            }

            DBCmd cmd = DBAdapter.DBAdapter.GetDBCmd();
            int id;
            // Error is expected from reading the id back, even though the insert part of the batch
            // has already run.
            Assert.Equal(ReturnCode.Error, cmd.InsertAndGetID_NoTran("INSERT INTO t_adapter_big(name) VALUES ('shop1'); SELECT LAST_INSERT_ID()", out id));
            DataSet ds;
            Assert.Equal(ReturnCode.OK, cmd.SelectCmd("SELECT COUNT(*) AS n FROM t_adapter_big", out ds));
            // A count of exactly 1 shows that the failed id read did not run the insert again;
            // Convert.ToInt64 accepts whatever numeric type the provider returns for COUNT(*).
            Assert.Equal(1L, System.Convert.ToInt64(ds.Tables[0].Rows[0]["n"]));
        }
    }
}
