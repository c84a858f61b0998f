/*
 * Drives the bill merge two ways against the shared MariaDB fixture. Through the queue, the
 * fixture's running consumer picks messages up and the test polls the database until the row
 * appears. Directly, the test deserializes an upload and hands it to the process the factory picks
 * for its task id. BillUpload builds the JSON both paths use, and Merge returns the single state
 * the merge reports. Tests in the collection share one database and queue, so each test uses its
 * own bill ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeNo.DE.Command;
using IxbeNo.DE.Exchange.Business;
using IxbeNo.DE.Exchange.Command;
using IxbeNo.DE.Exchange.Data.ProcessFactory;
using IxbeNo.DE.Exchange.ExchangeStatePool;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Utils;
using Newtonsoft.Json;
using Xunit;

namespace Exchange.Tests
{
    /// <summary>
    /// The queue consumer and the bill merge it runs, on MariaDB.
    /// </summary>
    [Collection("exchange")]
    public class ConsumerTests
    {
        private readonly ExchangeFixture fx;

        public ConsumerTests(ExchangeFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// A bill upload as the POS sends it (task 103): one bill with its POS_BILL and
        /// POS_BILLINFO rows.
        /// </summary>
        private static string BillUpload(long billId, int shopId, string remark)
        {
            // Anonymous objects keep the field names the deserializer expects. The serialized text
            // contains "task_Id":103, which the task-id test rewrites by plain string replacement,
            // so the property name and default formatting must stay as they are.
            return JsonConvert.SerializeObject(new
            {
                UserKey = shopId.ToString(),
                task_Id = 103,
                requestType = "POS_Bill_UP",
                CloudDBId = "cloud1",
                Data = new[]
                {
                    new
                    {
                        // Both rows carry the same BILLID, and SeqUID and BillMD5 are built from
                        // it. For example, bill 9101 gives seq9101, which the repeat test reads
                        // back from the returned state.
                        BillID = billId,
                        SeqUID = "seq" + billId,
                        BillMD5 = "md5" + billId,
                        ShopDay = new DateTime(2026, 12, 1),
                        BillInfo = new object[]
                        {
                            new { TableName = "POS_BILL", Action = "Other", InfoType = "BASIC", Data = new[] { new { BILLID = billId, FSHOPID = shopId } } },
                            new { TableName = "POS_BILLINFO", Action = "Other", InfoType = "BASIC", Data = new[] { new { BILLID = billId, FSHOPID = shopId, REMARK = remark } } },
                        }
                    }
                }
            });
        }

        private static BillExchangeState Merge(string json)
        {
            var request = JSONHelper.DeserializeObject<RequestMessage<List<PosBillData>>>(json);
            List<BillExchangeState> states;
            // The factory chooses the process by task_Id, and the merge reports its outcome
            // through the out list rather than a return value.
            ExchangeDataProcessFactory.GetDealPosBillDataV2Process(request.task_Id).DealPosBillDataV2(request, out states);
            // Single throws unless exactly one state came back, which holds here because each
            // upload holds one bill.
            return states.Single();
        }

        [Fact]
        public void AMalformedQueuedMessageDoesNotStopTheConsumer()
        {
            // A message with no '|' between type and body goes first, so the valid message behind
            // it only lands if the consumer gets past the bad one.
            MQ_Oper.Send(MQConstant.Exchange_QueneName, "no type separator here");
            MQ_Oper.Send(MQConstant.Exchange_QueneName, "UpBillDataV2|" + BillUpload(9002, 502, "after"));

            // WaitFor polls for up to 30 seconds and returns null on timeout; Convert.ToInt32
            // turns that null into 0, so the assert fails rather than throwing.
            Assert.Equal(502, Convert.ToInt32(fx.WaitFor("SELECT FSHOPID FROM POS_BILL WHERE BILLID = 9002")));
        }

        [Fact]
        public void ABillSentAgainIsUpdatedWhenChangedAndLeftAloneWhenNot()
        {
            Assert.Equal(ReturnCode.OK, Merge(BillUpload(9101, 601, "one")).Status);
            // The same bill is sent with a new shop and remark, so the rows are expected to be
            // updated in place; the count of 1 below checks that no second POS_BILL row was added.
            Assert.Equal(ReturnCode.OK, Merge(BillUpload(9101, 602, "two")).Status);
            Assert.Equal(602, Convert.ToInt32(fx.Scalar("SELECT FSHOPID FROM POS_BILL WHERE BILLID = 9101")));
            Assert.Equal("two", fx.Scalar("SELECT REMARK FROM POS_BILLINFO WHERE BILLID = 9101"));
            Assert.Equal(1L, Convert.ToInt64(fx.Scalar("SELECT COUNT(*) FROM POS_BILL WHERE BILLID = 9101")));

            // An identical third upload changes nothing, so the merge reports Empty while still
            // carrying the bill's SeqUID.
            BillExchangeState same = Merge(BillUpload(9101, 602, "two"));
            Assert.Equal(ReturnCode.Empty, same.Status);
            Assert.Equal("seq9101", same.SeqUID);
        }

        [Fact]
        public void ABillUploadForATaskWithoutTheBillStepsFailsWithoutWriting()
        {
            // Only the task id changes, to one that has no bill process, so the call throws and
            // the lookup below checks that no POS_BILL row was written.
            string json = BillUpload(9301, 801, "x").Replace("\"task_Id\":103", "\"task_Id\":999");
            Assert.ThrowsAny<Exception>(() => Merge(json));
            Assert.Null(fx.Scalar("SELECT BILLID FROM POS_BILL WHERE BILLID = 9301"));
        }

        [Fact]
        public void AMergeBatchThatFailsPartWayIsNotRunASecondTime()
        {
            // The note table shows whether the first statement of the batch ran.
            fx.Exec("CREATE TABLE IF NOT EXISTS T_MERGE_NOTE (NOTE VARCHAR(20) NULL)");
            // Run as the bill merge runs its SQL: a SqlCommand without a transaction. The second
            // statement fails on the bill's key after the first was applied.
            var cmd = new System.Data.SqlClient.SqlCommand("INSERT INTO T_MERGE_NOTE (NOTE) VALUES ('bill 9401'); INSERT INTO POS_BILL (BILLID, FSHOPID) VALUES (9401, 901), (9401, 901);");
            // The duplicate (9401, 901) pair fails on the bill key after the note insert, so the
            // batch reports Error.
            Assert.Equal(ReturnCode.Error, IxbeNo.DE.Exchange.DBAdapter.DBCmdPoolFactory.GetDBCmdPool("shopA").ExecCmd_NoTran(cmd));
            // Exactly one note row means the first statement was applied once and was not repeated
            // after the failure.
            Assert.Equal(1L, Convert.ToInt64(fx.Scalar("SELECT COUNT(*) FROM T_MERGE_NOTE WHERE NOTE = 'bill 9401'")));
        }
    }
}
