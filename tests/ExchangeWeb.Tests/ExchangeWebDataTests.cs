/*
 * Calls the exchange web service over HTTP the way a POS client does, against the database and
 * host the shared fixture starts. Each call first takes a request connection id from the pool,
 * then posts a JSON body built by the fixture, and the test reads the ReturnCode in the JSON
 * answer. Many tests then check the database directly. Some jobs are expected to reach their SQL
 * Server statement and answer Error. Others show that a request refused early still gives its
 * connection id back to the pool.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ExchangeWeb.Tests
{
    /// <summary>
    /// The jobs that read or write the exchange database (MariaDB, reached through the exchange's
    /// MySQL command class), asked over HTTP like a POS client.
    /// </summary>
    [Collection("web")]
    public class ExchangeWebDataTests
    {
        /// <summary>
        /// Return codes as the numbers that appear in the JSON answers.
        /// </summary>
        const int OK = 10200, Empty = 10400, ParameterError = 10401, Error = 10500;
        private readonly ExchangeWebFixture web;

        public ExchangeWebDataTests(ExchangeWebFixture fixture)
        {
            web = fixture;
        }

        /// <summary>
        /// Every exchange needs a fresh connection id, passed in the query string. Extra properties
        /// such as task_Id are placed at the top level of the body, next to Data.
        /// </summary>
        JObject Ask(string path, string userKey, string requestType, object data, object extra = null)
        {
            string conId = web.RequestConId(userKey, requestType);
            return web.PostJson(path + "?requestConId=" + conId, ExchangeWebFixture.Body(userKey, requestType, data, extra));
        }

        [Theory]
        [InlineData("DataDownLoad/Download/DownloadInfo", "T_DE_ExchangeDataDTS", 61)]
        [InlineData("DataDownLoad/DownloadV2/DownloadInfo", "T_DE_ExchangeDataDTS_V2", 62)]
        public void DownloadInfo_GivesTheTaskRowsNewerThanTheClientsRowVersion(string path, string taskTable, int taskId)
        {
            // Each task id gets its own goods table, so the two theory cases do not clash.
            string table = "T_TEST_Goods" + taskId;
            // The rows have versions 5, 9 and 12. Task sequence 1 pages through rows above
            // @RowVersion, and sequence 2 is marked forbidden with Ftask_IsForbid = 1.
            web.Exec(string.Format(@"DROP TABLE IF EXISTS {0}; CREATE TABLE {0} (FID INT, FName VARCHAR(50), FRowVersion BIGINT);
INSERT INTO {0} VALUES (1, '米饭', 5), (2, '面条', 9), (3, '饺子', 12);
INSERT INTO {1} (Ftask_Id, Ftask_Seq, Ftask_Table, Ftask_Table_PK, Ftask_Action, Ftask_Sql, Ftask_IsForbid, Ftask_Discription, Ftask_Target_Type)
VALUES ({2}, 1, 'goods', 'FID', 'add', 'SELECT FID, FName, FRowVersion FROM {0} WHERE FRowVersion > @RowVersion ORDER BY FRowVersion LIMIT @PageSize', 0, '菜品', 'POS'),
       ({2}, 2, 'goods_off', 'FID', 'add', 'SELECT FID FROM {0}', 1, '停用', 'POS');", table, taskTable, taskId));

            // The client reports sequence 1 as held up to version 5 and sequence 2 from 0, and
            // asks for a page size of 10.
            var r = Ask(path, "601", "Junior", new[] { new { task_seq = 1, tableRowVersion = 5L }, new { task_seq = 2, tableRowVersion = 0L } }, new { task_Id = taskId, pageSize = 10 });
            Assert.Equal(OK, (int)r["ReturnCode"]);
            // The forbidden second task gives nothing; the first gives the rows after version 5.
            var data = (JArray)r["Data"];
            Assert.Single(data);
            // Only the unforbidden task appears, under its table name goods.
            Assert.Equal("goods", (string)data[0]["task_Table"]);
            var rows = (JArray)data[0]["data"];
            // Versions 9 and 12 are newer than 5, so two rows come back ordered by version, with
            // the version-9 row first.
            Assert.Equal(2, rows.Count);
            Assert.Equal("面条", (string)rows[0]["FName"]);

            // Nothing newer than the last version: the reply is Empty.
            var none = Ask(path, "601", "Junior", new[] { new { task_seq = 1, tableRowVersion = 12L } }, new { task_Id = taskId, pageSize = 10 });
            // Version 12 is the highest, so no row qualifies.
            Assert.Equal(Empty, (int)none["ReturnCode"]);
        }

        [Fact]
        public void DownloadV2_ListsTheRequestedSequencesTheServerLacks()
        {
            // Task 69 has no rows in the V2 task table, so the request is refused as a parameter
            // error.
            var r = Ask("DataDownLoad/DownloadV2/DownloadInfo", "602", "Junior",
                new[] { new { task_seq = 1, task_Table = "a", task_Action = "add" }, new { task_seq = 2, task_Table = "b", task_Action = "add" } },
                new { task_Id = 69 });
            Assert.Equal(ParameterError, (int)r["ReturnCode"]);
            // Task 70 gets only sequence 1, which leaves sequence 2 as the one the message lists
            // as unmatched.
            web.Exec("INSERT INTO T_DE_ExchangeDataDTS_V2 (Ftask_Id, Ftask_Seq, Ftask_Table, Ftask_Table_PK, Ftask_Action, Ftask_Sql, Ftask_IsForbid, Ftask_Discription, Ftask_Target_Type) VALUES (70, 1, 'a', 'FID', 'add', 'SELECT 1', 0, '', 'POS')");
            r = Ask("DataDownLoad/DownloadV2/DownloadInfo", "602", "Junior",
                new[] { new { task_seq = 1, task_Table = "a", task_Action = "add" }, new { task_seq = 2, task_Table = "b", task_Action = "add" } },
                new { task_Id = 70 });
            // The message names each unmatched sequence, table and action, with every entry ending
            // in '|'.
            Assert.Equal("请求任务和服务器任务匹配失败序号:2,表名:b,操作:add|", (string)r["Message"]);
        }

        // The consumer takes these uploads off the queue; their merge (DB_Oper) speaks only to
        // SQL Server, so on MariaDB the job ends at the queue.
        [Theory]
        [InlineData("DataUpLoad/UpLoad/UpLoadInfo")]
        [InlineData("DataUpLoad/UpLoadV2/UpLoadInfo")]
        public void UpLoadInfo_QueuesTheUpload(string path)
        {
            // Sends one row for task 51. The reply only says the upload was accepted onto the
            // queue.
            var data = new[] { new { task_seq = 1, task_Action = "other", task_Target_Type = "POS", data = new[] { new { FID = 1, FName = "张三", RowVersion = 7L } } } };
            var r = Ask(path, "551", "Junior", data, new { task_Id = 51 });
            Assert.Equal(OK, (int)r["ReturnCode"]);
        }

        [Fact]
        public void UpBillData_IsQueuedMergedByTheConsumerAndItsStatePostedBack()
        {
            var bills = new[]
            {
                new
                {
                    BillID = 5001L, SeqUID = "seq5001", BillMD5 = "md5", ShopDay = new DateTime(2026, 12, 1),
                    BillInfo = new[] { new { TableName = "POS_BILL", Action = "Other", InfoType = "BASIC", Data = new[] { new { BILLID = 5001L, FSHOPID = 503 } } } }
                }
            };
            // The bill goes to UpBillData with task 103, the task whose bill process the consumer
            // runs.
            var r = Ask("DataUpLoad/UpLoadV2/UpBillData", "503", "POS_Bill_UP", bills, new { task_Id = 103 });
            Assert.Equal(OK, (int)r["ReturnCode"]);

            // The consumer the web start runs takes the bill into the database and posts its
            // state back to this service's BillExchangeState/SetBill.
            JObject state = null;
            // Polls up to 150 times at 200 ms, about 30 seconds in all, until the state has been
            // posted back and GetBill answers OK.
            for (int i = 0; i < 150; i++)
            {
                state = JObject.Parse(web.Get("RequestExchange/BillExchangeState/GetBill?dbId=cloud1&userKey=503&billIds=5001"));
                if ((int)state["ReturnCode"] == OK) break;
                System.Threading.Thread.Sleep(200);
            }
            Assert.Equal(OK, (int)state["ReturnCode"]);
            Assert.Equal("seq5001", (string)state["Data"][0]["SeqUID"]);
            // The merged bill row carries the shop id sent in the upload.
            Assert.Equal(503, Convert.ToInt32(web.Scalar("SELECT FSHOPID FROM POS_BILL WHERE BILLID = 5001")));
        }

        [Theory]
        [InlineData("DataDownLoad/Download/DownloadInfo")]
        [InlineData("DataDownLoad/DownloadV2/DownloadInfo")]
        public void DownloadInfo_RefusedForUnmatchedTasksGivesItsConnectionBack(string path)
        {
            // Task 71 has no task rows, so the download is refused, and the connection id must
            // still go back to the pool.
            string conId = web.RequestConId("603", "Junior");
            var r = web.PostJson(path + "?requestConId=" + conId, ExchangeWebFixture.Body("603", "Junior", new[] { new { task_seq = 1, tableRowVersion = 0L } }, new { task_Id = 71 }));
            Assert.Equal(ParameterError, (int)r["ReturnCode"]);
            // Back in the pool, the connection is the next one handed out.
            Assert.Equal(conId, web.RequestConId("603", "Junior"));
        }

        [Fact]
        public void Uploads_WithoutDataAreRefusedBeforeTheQueue()
        {
            // Null data is refused with ParameterError before anything reaches the queue.
            var r = Ask("DataUpLoad/UpLoadV2/UpBillData", "504", "Junior", null, new { task_Id = 1 });
            Assert.Equal(ParameterError, (int)r["ReturnCode"]);
            Assert.Equal("RequestConId、UserKey或数据为空", (string)r["Message"]);
        }

        [Theory]
        [InlineData("DataUpLoad/UpLoad/UpLoadInfo")]
        [InlineData("DataUpLoad/UpLoadV2/UpBillData")]
        [InlineData("DataUpLoad/UpLoadV2/UpLoadInfo")]
        public void Uploads_RefusedByTheDataCheckGiveTheirConnectionBack(string path)
        {
            // Each upload path gets null data. After the refusal the same id is handed out again,
            // which shows it went back to the pool.
            string conId = web.RequestConId("505", "Junior");
            var r = web.PostJson(path + "?requestConId=" + conId, ExchangeWebFixture.Body("505", "Junior", null, new { task_Id = 1 }));
            Assert.Equal(ParameterError, (int)r["ReturnCode"]);
            Assert.Equal(conId, web.RequestConId("505", "Junior"));
        }

        [Fact]
        public void GetExchangeRetrans_GivesTheShopsResetWindowOnceAndMarksItTaken()
        {
            // Deleting first means a rerun starts from a single pending window with status 1 for
            // shop 701.
            web.Exec("DELETE FROM T_DE_ExchangeDataReset WHERE FORGID = 701; INSERT INTO T_DE_ExchangeDataReset (FORGID, FSTATUS, FSTARTDATETIME, FENDDATETIME) VALUES (701, 1, '2026-11-01 08:00:00', '2026-11-02 08:00:00')");

            // The request carries no Data; the shop is given as the UserKey.
            var r = Ask("DataUpLoad/UpLoadV2/GetExchangeRetrans", "701", "Junior", null);
            Assert.Equal(OK, (int)r["ReturnCode"]);
            Assert.StartsWith("2026-11-01 08:00:00", (string)r["Data"]["StartTime"]);
            // The job marks the window as taken by writing its result text into FLASTEXECRESULT.
            Assert.Equal("门店已受理", web.Scalar("SELECT FLASTEXECRESULT FROM T_DE_ExchangeDataReset WHERE FORGID = 701"));

            // With the row marked as taken, a second request finds no window and answers Empty.
            var again = Ask("DataUpLoad/UpLoadV2/GetExchangeRetrans", "701", "Junior", null);
            Assert.Equal(Empty, (int)again["ReturnCode"]);
        }

        [Fact]
        public void UpExchangeExceptionLog_StoresEveryLogRow()
        {
            // Two rows for shop 801, told apart by FExType.
            var rows = new[]
            {
                new { FShopID = "801", FExMsag = "网络中断", FExTime = "2026-12-01 10:00:00", FExType = "net" },
                new { FShopID = "801", FExMsag = "打印失败", FExTime = "2026-12-01 10:05:00", FExType = "print" },
            };
            var r = Ask("DataUpLoad/UpLoadExchangeLog/UpExchangeExceptionLog", "801", "Junior", rows);
            Assert.Equal(OK, (int)r["ReturnCode"]);
            // One stored row for each element of Data.
            Assert.Equal(2L, Convert.ToInt64(web.Scalar("SELECT COUNT(*) FROM T_DE_ExchangeExceptionLog WHERE FShopID = '801'")));
            Assert.Equal("打印失败", web.Scalar("SELECT FExMsg FROM T_DE_ExchangeExceptionLog WHERE FShopID = '801' AND FExType = 'print'"));
        }

        [Fact]
        public void GzipBodiesAreReadAndGzipAnswersGivenWhenAsked()
        {
            string conId = web.RequestConId("802", "Junior");
            var rows = new[] { new { FShopID = "802", FExMsag = "压缩", FExTime = "2026-12-01 11:00:00", FExType = "zip" } };
            byte[] body = Encoding.UTF8.GetBytes(ExchangeWebFixture.Body("802", "Junior", rows));
            using (var ms = new MemoryStream())
            {
                // Disposing the GZipStream writes out its trailer, so ms.ToArray() is read only
                // after the inner using has ended.
                using (var zip = new GZipStream(ms, CompressionMode.Compress)) zip.Write(body, 0, body.Length);
                var req = new HttpRequestMessage(HttpMethod.Post, web.BaseUrl + "DataUpLoad/UpLoadExchangeLog/UpExchangeExceptionLog?requestConId=" + conId);
                req.Content = new ByteArrayContent(ms.ToArray());
                // Content-Encoding tells the service to unzip the body, and Accept-Encoding asks
                // it to zip the answer.
                req.Content.Headers.ContentEncoding.Add("gzip");
                req.Headers.AcceptEncoding.ParseAdd("gzip");
                using (var client = new HttpClient())
                {
                    var resp = client.SendAsync(req).Result;
                    // The answer must come back gzipped, and it is unzipped before its ReturnCode
                    // is read.
                    Assert.Contains("gzip", resp.Content.Headers.ContentEncoding);
                    using (var unzip = new GZipStream(resp.Content.ReadAsStreamAsync().Result, CompressionMode.Decompress))
                    using (var reader = new StreamReader(unzip))
                    {
                        Assert.Equal(OK, (int)JObject.Parse(reader.ReadToEnd())["ReturnCode"]);
                    }
                }
            }
            // The stored row shows the compressed body was read in full.
            Assert.Equal("压缩", web.Scalar("SELECT FExMsg FROM T_DE_ExchangeExceptionLog WHERE FShopID = '802'"));
        }

        // The jobs below run SQL written for SQL Server (T-SQL: UPDATE ... FROM, [name] quoting,
        // TOP, ISNULL(x, 0)). SQL Server can't be had here; on MariaDB the statement is
        // reached and refused, and each job answers with its own error result.

        [Fact]
        public void PostAction_ShopDayUpdateReachesItsSqlServerStatement()
        {
            // A plain string goes in as Data for POS_SYSSET_UP. Its update statement fails on
            // MariaDB, and the job answers Error.
            var r = Ask("DataUpLoad/UpLoad/PostAction", "901", "POS_SYSSET_UP", "2026-12-02");
            Assert.Equal(Error, (int)r["ReturnCode"]);
        }

        [Fact]
        public void GetEndDayPosData_ReachesItsSqlServerQuery()
        {
            var r = Ask("DataUpLoad/UpLoad/GetEndDayPosData", "902", "Junior", new[] { new { tableName = "POS_BILL", data = new[] { new { BILLID = "1" } } } });
            // The query for the listed bill ids fails on MariaDB, so the job answers Error.
            Assert.Equal(Error, (int)r["ReturnCode"]);
        }

        [Theory]
        [InlineData("DataUpLoad/UpLoad/GetEndDayPosData")]
        [InlineData("DataUpLoad/UpLoad/GetDeletePosData")]
        public void PosDataQueries_RefuseRowsCarryingStatementWords(string path)
        {
            // A value carrying a statement separator and keyword is caught by the input check,
            // which answers ParameterError before any query runs.
            var r = Ask(path, "903", "Junior", new[] { new { tableName = "POS_BILL", data = new[] { new { BILLID = "1; delete from POS_BILL" } } } });
            Assert.Equal(ParameterError, (int)r["ReturnCode"]);
            Assert.Equal("含有非法字符", (string)r["Message"]);
        }

        [Fact]
        public void GetDeletePosData_ReachesItsSqlServerQuery()
        {
            var r = Ask("DataUpLoad/UpLoad/GetDeletePosData", "904", "Junior", new[] { new { tableName = "POS_BILL", data = new[] { new { BILLID = "1" } } } });
            Assert.Equal(Error, (int)r["ReturnCode"]);
        }

        [Fact]
        public void EncryptSafeCheck_ReachesItsSqlServerQuery()
        {
            var r = Ask("DataUpLoad/UpLoad/EncryptSafeCheck", "905", "Junior",
                new[] { new { FshopID = 905, FDeviceCode = "DOG-1", FDeviceName = "加密狗", FLoginTime = new DateTime(2026, 12, 1) } });
            Assert.Equal(Error, (int)r["ReturnCode"]);
            // Besides the Error code, this job's failure answer carries its own message text.
            Assert.Equal("服务器内部脚本错误", (string)r["Message"]);
        }

        [Fact]
        public void GetPosMaxId_AnswersAFailureResultWithTheStatus()
        {
            // This action is posted as a form rather than JSON and answers in a different shape,
            // Status and Data. Its failure text ends with the numeric status, 10500 here.
            var r = JObject.Parse(web.Post("Pos/PosGetData/GetPosMaxId", "cloudDBId=cloud1&shopId=906", "application/x-www-form-urlencoded"));
            Assert.False((bool)r["Status"]);
            Assert.Equal("获取数据失败，状态值：" + Error, (string)r["Data"]);
        }
    }
}
