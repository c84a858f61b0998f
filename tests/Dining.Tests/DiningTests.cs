/*
 * Drives the dining module's plug-ins through the in-process host. Each test builds a fresh host
 * from seed SQL scripts with TestHost.New, opens a form or runs an operation with one named
 * plug-in, then checks the view's recorded messages, the model's values or rows read back from the
 * database. Some tests first register form metadata parsed from inline JSON in the static
 * FormMetadataStore. The room-list tests start a local POS platform server and inspect the
 * requests it received. Records are plain strings prefixed by their kind, such as "error: ",
 * "warning: ", "message: " or "F7 list: ", so assertions compare whole texts or check a prefix.
 */
using System;
using System.IO;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Host;
using Kingdee.BOS.Orm.DataEntity;
using PosOnlinePlatform;
using Xunit;

namespace Dining.Tests
{
    /// <summary>058's jobs through BosHost's Host: the food cost card, the room list's post to the POS
    /// online platform, the report data clear form's button and plan and the business period's enable check.</summary>
    public class DiningTests
    {
        /// <summary>
        /// Both room-list tests start their server on this one address, so each disposes its server
        /// at the end of its using block before the other can bind it.
        /// </summary>
        private const string Platform = "http://127.0.0.1:8093/";

        /// <summary>
        /// The merchants file decides which credentials the platform accepts; the caller owns the
        /// returned server and disposes it.
        /// </summary>
        private static PosOnlinePlatformServer StartPlatform(string merchants)
        {
            // The path is resolved against the application base directory, so the file copied
            // beside the test assembly is found whatever the working directory.
            var server = new PosOnlinePlatformServer(Platform, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, merchants));
            server.Start();
            return server;
        }

        [Fact]
        public void FoodCostCardOpensWithoutTheGroupMealFieldsAndAMaterialGoesToItsPriceLookup()
        {
            var host = TestHost.New("food_cost_card.sql");
            // Card 100001 from the seed script is opened in edit status, so its stored entry rows
            // are loaded before the plug-in's checks run.
            HostFormView view = host.OpenForm("DE_TALNOVEL_FoodMaterialList", new[] { TestHost.PlugIn("FoodCostCardEdit") }, OperationStatus.EDIT, 100001L);
            // StyleCalls logs each visibility change as "key visible=bool", so this proves the
            // plug-in hid the food cost field on open.
            Assert.Contains("FFoodCost visible=False", view.StyleCalls);
            Assert.Equal(1, Convert.ToInt32(view.Model.GetValue("FReplaceGroup", 0)));

            // NewEntryRow returns the new row's index; the plug-in numbers rows as zero-padded
            // text, here "00002" for the card's second row.
            int row = host.NewEntryRow(view, "FEntityList");
            Assert.Equal("00002", view.Model.GetValue("FEntryRowId", row));
            // The reference cost is read by the TALNOVEL food cost card service with SQL Server's
            // two-argument ISNULL, which MariaDB refuses.
            var ex = Assert.ThrowsAny<Exception>(() => host.ChangeField(view, "FMaterialid", 30002L, row));
            Assert.Contains("ISNULL", ex.Message);
            // The failed material change leaves the row's BOM field at 0, so no BOM was filled in
            // for the new material.
            Assert.Equal(0L, Convert.ToInt64(view.Model.GetValue("FBOMID", row)));
        }

        [Fact]
        public void FoodCostCardWithAGroupWithoutAnOrderedRowIsNotSaved()
        {
            var host = TestHost.New("food_cost_card.sql");
            // Clearing the ordered flag on entry 200001 leaves its group with no ordered row, the
            // case the save check must refuse.
            Kingdee.BOS.App.Data.DBUtils.Execute(host.Context, "UPDATE t_TALNOVEL_MaterialList SET FORDERGOODS = 0 WHERE FENTRYID = 200001");
            HostFormView view = host.OpenForm("DE_TALNOVEL_FoodMaterialList", new[] { TestHost.PlugIn("FoodCostCardEdit") }, OperationStatus.EDIT, 100001L);
            // A refused save returns false; Single also proves exactly one error record was
            // written.
            Assert.False(view.InvokeFormOperation("Save"));
            Assert.Contains("项次1需选定且仅可选订一条订货物料", view.Records.Single(r => r.StartsWith("error: ")));
        }

        [Fact]
        public void RoomListAsksForRoomsThenSignsInToThePlatformBeforeReadingThem()
        {
            var host = TestHost.New("pos_rooms.sql");
            using (var platform = StartPlatform("merchants.json"))
            {
                HostFormView view = host.OpenForm("POS_Rooms", new[] { TestHost.PlugIn("POSRoomList") });
                // With no row selected the button only records a warning and nothing is sent.
                host.ClickBarItem(view, "tbSendCustomerPlatform");
                Assert.Equal("warning: 请选择需发布房台！", view.Records.Last());

                // Row 101 is the room seeded by pos_rooms.sql; once it is selected the button goes
                // on to the platform.
                host.SelectListRow(view, "101");
                host.ClickBarItem(view, "tbSendCustomerPlatform");
                // Signed in: the rooms' query is the next step, with `--` comments MariaDB does not read.
                Assert.StartsWith("error: 发布异常！You have an error in your SQL syntax", view.Records.Last());
                // Received stays empty, so the failure came before any rooms reached the platform.
                Assert.Empty(platform.Received);
            }
        }

        [Fact]
        public void RoomListReportsAPlatformThatRefusesTheMerchant()
        {
            var host = TestHost.New("pos_rooms.sql");
            // This merchants file holds credentials the room list's don't match, so the platform
            // refuses the sign-in.
            using (StartPlatform("merchants_other.json"))
            {
                HostFormView view = host.OpenForm("POS_Rooms", new[] { TestHost.PlugIn("POSRoomList") });
                host.SelectListRow(view, "101");
                host.ClickBarItem(view, "tbSendCustomerPlatform");
                Assert.Equal("error: 发布异常！登录商户平台失败：AppId或Token错误", view.Records.Last());
            }
            // Read after the server is disposed: the room's sent flag stays 0, so a refused
            // sign-in marks nothing as published.
            Assert.Equal(0, Convert.ToInt32(Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<object>(host.Context, "SELECT FHASSENDPLATFORM FROM POS_Rooms WHERE FID = 101", null)));
        }

        [Fact]
        public void ReportDataClearReturnsItsDatesOnlyInOrder()
        {
            // No seed script is needed; the form only checks the dates typed into it.
            var host = TestHost.New();
            HostFormView view = host.OpenForm("JALMEREN_ReportDataClear", new[] { TestHost.PlugIn("ReportDataClear") });
            // With no start date the run button records a message and does not return.
            host.ClickButton(view, "F_JALMEREN_RUN");
            Assert.Equal("message: 营业开始日期！", view.Records.Last());

            // A start of 31 May with an end of 1 May is out of order and must be refused.
            host.ChangeField(view, "FStartDate", new DateTime(2024, 5, 31));
            host.ChangeField(view, "FEndDate", new DateTime(2024, 5, 1));
            host.ClickButton(view, "F_JALMEREN_RUN");
            Assert.Equal("message: 营业结束日期必须大于等于营业开始日期！", view.Records.Last());

            // With the end at 30 June, on or after the start, the form hands both dates back to
            // its parent as "start|end" in yyyy-MM-dd form.
            host.ChangeField(view, "FEndDate", new DateTime(2024, 6, 30));
            host.ClickButton(view, "F_JALMEREN_RUN");
            Assert.Contains("return to parent: 2024-05-31|2024-06-30", view.Records);
        }

        [Fact]
        public void ReportDataClearPlanOnAScheduleWithoutInfoRowsOpens()
        {
            var host = TestHost.New("report_data_clear_plan.sql");
            // The registered metadata maps the schedule lookup to its table and loads its
            // scheduleinfo collection through a query on FSCHEDULETYPEID; the seeded schedule has
            // no such rows, which is the case under test.
            FormMetadataStore.Register(FormMetadataStore.Parse(@"{ ""Id"": ""JALMEREN_ReportDataClearAdd"", ""Entities"": [ { ""Key"": ""FBillHead"", ""TableName"": ""T_DE_ReportDataClearPlan"", ""PkFieldName"": ""FID"",
                ""Fields"": [ { ""Key"": ""FScheduleId"", ""FieldName"": ""FSCHEDULEID"", ""PropertyName"": ""ScheduleId"", ""LookUpObjectId"": ""BOS_SCHEDULETYPE"", ""LookUpTable"": ""T_BAS_SCHEDULETYPE"",
                    ""LookUpEntries"": [ { ""Property"": ""scheduleinfo"", ""Sql"": ""SELECT FID, FSTATUS FROM T_BAS_SCHEDULEINFO WHERE FSCHEDULETYPEID = @id"" } ] },
                  { ""Key"": ""FExecProcedureName"", ""FieldName"": ""FEXECPROCEDURENAME"", ""PropertyName"": ""ExecProcedureName"" },
                  { ""Key"": ""FRemark"", ""FieldName"": ""FREMARK"", ""PropertyName"": ""Remark"" } ] } ] }"));
            // Plan 1 is opened in edit status so its stored schedule is loaded through the lookup
            // above.
            HostFormView view = host.OpenForm("JALMEREN_ReportDataClearAdd", new[] { TestHost.PlugIn("ScheduledReportDataClearEdit") }, OperationStatus.EDIT, 1L);
            // The lookup resolves to the object whose Id is "DC1", proving the open did not fail
            // on the empty collection.
            Assert.Equal("DC1", Convert.ToString((view.Model.GetValue("FScheduleId") as DynamicObject)["Id"]));
            Assert.Null(view.Model.GetValue("FRemark"));
        }

        /// <summary>
        /// Each id is a period in shop_period.sql: 100002 and 100004 overlap an already enabled
        /// period and are refused, 100003 does not and is enabled.
        /// </summary>
        [Theory]
        [InlineData(100002L, false)]
        [InlineData(100004L, false)]
        [InlineData(100003L, true)]
        public void BusinessPeriodEnablesOnlyWithoutOverlappingAnEnabledOne(long id, bool enabled)
        {
            var host = TestHost.New("shop_period.sql");
            // The entity is loaded from the database and passed to the Enable operation, so the
            // plug-in sees the stored period times.
            var result = host.RunOperation("POS_ShopPeriod", "Enable", new[] { TestHost.PlugIn("TimeSetEnablePlugin") }, new[] { host.LoadDataEntity("POS_ShopPeriod", id) });
            Assert.Equal(enabled, result.IsSuccess);
            // A refused enable carries exactly one validation error, naming the overlapping period
            // by its number and name.
            if (!enabled) Assert.Equal("时段设置与【SD01】【午市】重叠，请重新设置时段！", result.ValidationErrors.Single().Message);
        }

        [Fact]
        public void FeastLooksUpDishesNotYetOnItsRowsAndReplacementsOtherThanTheClickedDish()
        {
            var host = TestHost.New();
            HostFormView view = host.OpenForm("POS_Feast", new[] { TestHost.PlugIn("POSFeastEdit") });
            // SelectF7 with a value picks that item into the given row; without one it only opens
            // the lookup and records its filter.
            host.SelectF7(view, "FFOOD", host.NewEntryRow(view, "FENTITY"), "1001");
            host.SelectF7(view, "FFOOD", host.NewEntryRow(view, "FENTITY"), "1002");
            // Row 1 already holds 1002, yet only 1001 from row 0 is left out: the row being edited
            // does not exclude its own dish.
            host.SelectF7(view, "FFOOD", 1);
            Assert.Equal("F7 list: POS_Food filter:  FDOCUMENTSTATUS='C' and FoodID NOT IN (1001)", view.Records.Last());

            // The clicked row's dish is the one replacements are chosen for: it and the replacements
            // already chosen are left out.
            host.ClickEntryRow(view, "FENTITY", 0);
            // Replacements are picked into the sub-entry of the clicked dish row, here 2001 for
            // dish 1001.
            host.SelectF7(view, "FCHANGEFOOD", host.NewEntryRow(view, "FSubEntity"), "2001");
            // The lookup on the second replacement row leaves out the clicked dish 1001 and then
            // the replacement 2001 already chosen, each as its own NOT IN clause.
            host.SelectF7(view, "FCHANGEFOOD", host.NewEntryRow(view, "FSubEntity"));
            Assert.Equal("F7 list: POS_Food filter:  FDOCUMENTSTATUS='C' and FoodID not in (1001) and FoodID NOT IN (2001)", view.Records.Last());
        }

        [Fact]
        public void FeastDishChangeDropsTheReplacementsOfThePreviousDish()
        {
            var host = TestHost.New();
            HostFormView view = host.OpenForm("POS_Feast", new[] { TestHost.PlugIn("POSFeastEdit") });
            host.SelectF7(view, "FFOOD", host.NewEntryRow(view, "FENTITY"), "1001");
            host.ClickEntryRow(view, "FENTITY", 0);
            host.SelectF7(view, "FCHANGEFOOD", host.NewEntryRow(view, "FSubEntity"), "2001");
            // One replacement sits under dish 1001 before the dish is changed.
            Assert.Equal(1, view.Model.GetEntryRowCount("FSubEntity"));
            // Changing row 0's dish to 1003 empties its sub-entry, so 2001 does not stay attached
            // to a different dish.
            host.SelectF7(view, "FFOOD", 0, "1003");
            Assert.Equal(0, view.Model.GetEntryRowCount("FSubEntity"));
        }

        [Fact]
        public void TwoFeastsOpenAtOnceEachKeepTheirOwnDish()
        {
            var host = TestHost.New();
            HostFormView first = host.OpenForm("POS_Feast", new[] { TestHost.PlugIn("POSFeastEdit") });
            // The first feast's row 0 holds dish 1001 before a second feast opens.
            host.SelectF7(first, "FFOOD", host.NewEntryRow(first, "FENTITY"), "1001");
            HostFormView second = host.OpenForm("POS_Feast", new[] { TestHost.PlugIn("POSFeastEdit") });
            // The second feast picks 1003, the latest dish chosen in any view.
            host.SelectF7(second, "FFOOD", host.NewEntryRow(second, "FENTITY"), "1003");

            // The first feast's replacements are looked up for its own dish, not the other feast's.
            host.SelectF7(first, "FCHANGEFOOD", host.NewEntryRow(first, "FSubEntity"));
            // The filter still names 1001, so the clicked dish is kept per form and not shared
            // between open feasts.
            Assert.Equal("F7 list: POS_Food filter: FDOCUMENTSTATUS='C' and FoodID not in (1001)", first.Records.Last());
        }

        /// <summary>
        /// Joins the first column of every row with commas, for example "1,2,2", so the SQL's ORDER
        /// BY fixes the compared text.
        /// </summary>
        private static string Column(BosHost.Host host, string sql)
        {
            return string.Join(",", Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(host.Context, sql).Select(r => Convert.ToString(r[0])));
        }

        [Fact]
        public void DeletingAnOrderReconciliationRecordResetsItsDaysOrdersAndPosBills()
        {
            var host = TestHost.New("pos_bill_info.sql", "take_order_rec.sql");
            // The record carries just the organisation, shop date and takeout channel that
            // identify the reconciled day and channel.
            var type = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("JALMEREN_TakeOrderRecRecord");
            type.RegisterSimpleProperty("OrgId_Id", typeof(long));
            type.RegisterSimpleProperty("FShopDate", typeof(DateTime));
            type.RegisterSimpleProperty("FTakeoutchannel_Id", typeof(string));
            var record = new DynamicObject(type);
            record["OrgId_Id"] = 1L;
            record["FShopDate"] = new DateTime(2024, 5, 31);
            record["FTakeoutchannel_Id"] = "CY06";
            // The server runs under a day-first regional format.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Switching to a day-first culture makes 31 May format differently from month-first
            // text; the finally block restores the thread's culture so later tests keep theirs.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            try
            {
                // The delete runs on the hand-built record alone, with no stored bill behind it.
                Assert.True(host.RunOperation("JALMEREN_TakeOrderRecRecord", "Delete", new[] { TestHost.PlugIn("TakeOrderRecRecordDelete") }, new[] { record }).IsSuccess);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            // The record's day and channel go back to unchecked; the next day and the other channel stay reconciled.
            Assert.Equal("1,2,2", Column(host, "SELECT FCHECKSTATUS FROM T_TALNOVEL_MTTakeAwayOrder ORDER BY FID"));
            Assert.Equal("1,2", Column(host, "SELECT FCHECKSTATUS FROM T_TALNOVEL_ELMTakeAwayOrder ORDER BY FID"));
            Assert.Equal("1,2,2", Column(host, "SELECT FTAKEORDERRECSTATUS FROM POS_BILLINFO ORDER BY FID"));
        }

        [Fact]
        public void TakeawayOrderCheckFlagsTheMatchedMeituanOrderAloneNotTheEleMeOrderOfTheSameId()
        {
            var host = TestHost.New("pos_bill_info.sql", "take_order_rec.sql", "takeaway_order_check.sql");
            FormMetadataStore.Register(FormMetadataStore.Parse(@"{ ""Id"": ""JALMEREN_TakeAwayOrderAccountRecord"", ""Entities"": [
                { ""Key"": ""FBillHead"", ""TableName"": ""T_TALNOVEL_TakeAwayOrderAccountRecord"" }, { ""Key"": ""FEntity"", ""Entry"": true } ] }"));
            FormMetadataStore.Register(FormMetadataStore.Parse(@"{ ""Id"": ""JALMEREN_TakeAwayOrderCheck"", ""Entities"": [ { ""Key"": ""FBillHead"" },
                { ""Key"": ""FOrderEntity"", ""Entry"": true, ""Fields"": [ { ""Key"": ""FCheckFor"", ""Type"": ""bool"" }, { ""Key"": ""FOrgIdOrder"", ""LookUpObjectId"": ""ORG_Organizations"" },
                  { ""Key"": ""FTakeoutchannel"", ""LookUpObjectId"": ""BOS_ASSISTANTDATA_DETAIL"" }, { ""Key"": ""FOrderNo"" }, { ""Key"": ""FOrderID"", ""Type"": ""long"" }, { ""Key"": ""FOrderID2"", ""Type"": ""long"" },
                  { ""Key"": ""FOrderBillNo"" }, { ""Key"": ""FOrderBillNo2"" }, { ""Key"": ""FSettleType"", ""LookUpObjectId"": ""BD_SETTLETYPE"" }, { ""Key"": ""FSettleAmount"", ""Type"": ""decimal"" } ] },
                { ""Key"": ""FPOSEntity"", ""Entry"": true, ""Fields"": [ { ""Key"": ""FCheckForOrder"", ""Type"": ""bool"" }, { ""Key"": ""FOrgIdPOS"", ""LookUpObjectId"": ""ORG_Organizations"" },
                  { ""Key"": ""FBillSourceID"", ""LookUpObjectId"": ""BOS_ASSISTANTDATA_DETAIL"" }, { ""Key"": ""FOutOrderId"" }, { ""Key"": ""FPOSID"", ""Type"": ""long"" }, { ""Key"": ""FPOSID2"", ""Type"": ""long"" },
                  { ""Key"": ""FPOSBillNo"" }, { ""Key"": ""FPOSBillNo2"" }, { ""Key"": ""FShopDay"", ""Type"": ""datetime"" } ] } ] }"));
            // The grids as the query fills them: the Meituan order M100 (FID 1) and its POS bill.
            HostFormView view = host.OpenForm("JALMEREN_TakeAwayOrderCheck", new[] { TestHost.PlugIn("TakeAwayOrderCheck") }, entryRows: new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("FOrderEntity", "FCheckFor=0;FOrgIdOrder=1;FTakeoutchannel=5b50005e224e49;FOrderNo=M100;FOrderID=1;FOrderID2=1;FOrderBillNo=MT001;FOrderBillNo2=MT001;FSettleAmount=30"),
                new System.Collections.Generic.KeyValuePair<string, string>("FPOSEntity", "FCheckForOrder=0;FOrgIdPOS=1;FBillSourceID=5b50005e224e49;FOutOrderId=M100;FPOSID=7;FPOSID2=7;FPOSBillNo=P007;FPOSBillNo2=P007;FShopDay=2024-05-31"),
            });
            // The order row and the POS row share channel and order number M100 (FOutOrderId on
            // the POS side), so they are the pair the check reconciles.
            host.ClickBarItem(view, "tbCheck");
            Assert.Contains("message: 对账完毕！", view.Records);

            // The flag is written to the order table the matched row came from.
            Assert.Equal("1", Column(host, "SELECT FCHECKFOR FROM T_TALNOVEL_MTTakeAwayOrder"));
            // The POS bill behind the matched row is flagged too.
            Assert.Equal("1", Column(host, "SELECT FCHECKFORORDER FROM POS_BILLINFO"));
            // The Ele.me order E200 was not reconciled.
            Assert.Equal("0", Column(host, "SELECT FCHECKFOR FROM T_TALNOVEL_ELMTakeAwayOrder"));
        }

        private static HostFormView OpenSubstituteBatch(BosHost.Host host)
        {
            // The option JSON is read from the sql folder beside the test assembly and handed to
            // the form as its custom parameter.
            string option = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "fcc_substitute_option.json"));
            // Each call opens a new view in add status with no record id, so a second run starts
            // from an untouched form.
            return host.OpenForm("JALMEREN_SubBatchSet", new[] { TestHost.PlugIn("FCCBatchSubStitueEdit") }, OperationStatus.ADDNEW, null,
                new System.Collections.Generic.Dictionary<string, object> { { "FCCBatchSubStitueOption", option } });
        }

        /// <summary>
        /// Reads card 100011's rows in FSEQ order, so index 0 is the main row and later indexes are
        /// its substitutes.
        /// </summary>
        private static DynamicObjectCollection CardRows(BosHost.Host host)
        {
            return Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(host.Context,
                "SELECT FMATERIALID, FMATERIALTYPE, FPARENTROWID, FREPLACENO, FQTY, FNETQTY FROM t_TALNOVEL_MaterialList WHERE FID = 100011 ORDER BY FSEQ");
        }

        [Fact]
        public void SubstituteBatchSettingPutsTheSchemesSubstituteUnderTheTickedMainRow()
        {
            var host = TestHost.New("fcc_substitute.sql");
            HostFormView view = OpenSubstituteBatch(host);
            // Only row 0 of the scheme grid is ticked, so only its main row gets the substitute.
            host.ChangeField(view, "FIsSelect", true, 0);
            host.ClickButton(view, "FBTNOK");
            // The form reports success as a "result: " record.
            Assert.Contains("result: ok ", view.Records);

            // Potato at rate 50 for the card's 0.4 kg net chicken: 0.5 kg net, 1 kg gross, in jin 1 and 2.
            var rows = CardRows(host);
            // The card now holds its main row plus one substitute.
            Assert.Equal(2, rows.Count);
            // The main row takes the scheme's replace number 9001, which ties it to its substitute
            // group.
            Assert.Equal(9001L, Convert.ToInt64(rows[0]["FREPLACENO"]));
            DynamicObject sub = rows[1];
            Assert.Equal(30002L, Convert.ToInt64(sub["FMATERIALID"]));
            // Material type 2 marks the substitute, and FPARENTROWID R11 links it to the main row
            // it stands in for.
            Assert.Equal(2, Convert.ToInt32(sub["FMATERIALTYPE"]));
            Assert.Equal("R11", sub["FPARENTROWID"]);
            Assert.Equal(2m, Convert.ToDecimal(sub["FQTY"]));
            Assert.Equal(1m, Convert.ToDecimal(sub["FNETQTY"]));

            // A second run replaces the group's substitutes instead of adding them again.
            view = OpenSubstituteBatch(host);
            host.ChangeField(view, "FIsSelect", true, 0);
            host.ClickButton(view, "FBTNOK");
            // Still two rows: the earlier substitute was replaced, not duplicated.
            Assert.Equal(2, CardRows(host).Count);
        }

        [Fact]
        public void SubstituteBatchSettingWithNoRowTickedSetsNothing()
        {
            var host = TestHost.New("fcc_substitute.sql");
            HostFormView view = OpenSubstituteBatch(host);
            // Clicking OK with no row ticked records a message and writes nothing.
            host.ClickButton(view, "FBTNOK");
            Assert.Equal("message: 没有数据可进行成本卡替代关系批量设置！", view.Records.Last());
            // The card keeps only its main row.
            Assert.Equal(1, CardRows(host).Count);
        }

        [Fact]
        public void CardBatchEditOfTheNetQuantityAloneWritesItAndTheLoss()
        {
            var host = TestHost.New("fcc_substitute.sql");
            // The edited row as the batch edit hands it over: rate, gross and priority as on the card,
            // net 0.6 jin instead of 0.8.
            var type = new Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType("FEntity");
            // Every key of the handed-over row is registered as an object-typed simple property,
            // so each value keeps the type assigned below.
            foreach (string k in new[] { "ID", "EntryID", "OrderGoods", "Rate", "Numerator", "ReplacePriority", "NetQty", "FFoodAmount" })
                type.RegisterSimpleProperty(k, typeof(object), null);
            var rows = new DynamicObjectCollection(type);
            var row = new DynamicObject(type);
            row["ID"] = 100011L; row["EntryID"] = 700011L; row["OrderGoods"] = true; row["Rate"] = 80m;
            row["Numerator"] = 1m; row["ReplacePriority"] = 0; row["NetQty"] = 0.6m; row["FFoodAmount"] = 30m;
            rows.Add(row);

            // The service is called directly with the one-row collection and a new id string; the
            // edit is written straight to the database.
            new IxbeNo.DE.TALNOVEL.App.Core.FCCSubStitueService().UpdateListData(host.Context, rows, Guid.NewGuid().ToString(), null);

            DynamicObject saved = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(host.Context,
                "SELECT FNETQTY, FLOSSQTY, FUNITNETQTY, FBASELOSSQTY FROM t_TALNOVEL_MaterialList WHERE FENTRYID = 700011").Single();
            // The net quantity is saved as handed over.
            Assert.Equal(0.6m, Convert.ToDecimal(saved["FNETQTY"]));
            Assert.Equal(0.4m, Convert.ToDecimal(saved["FLOSSQTY"]));
            // The unit columns hold half the jin figures, since one jin is half a kilogram: 0.6
            // jin net gives 0.3 and 0.4 jin loss gives 0.2.
            Assert.Equal(0.3m, Convert.ToDecimal(saved["FUNITNETQTY"]));
            Assert.Equal(0.2m, Convert.ToDecimal(saved["FBASELOSSQTY"]));
        }

        [Fact]
        public void ImportPutsASetMealsMainFoodBeforeItsItemOnceAndLeavesTheNextBill()
        {
            var host = TestHost.New("pos_bill_import.sql");
            var dt = new System.Data.DataTable();
            // Columns added with no type hold strings, so the assertions below compare text.
            foreach (string c in new[] { "FSHOPID", "FBillID", "FEntityBalance", "FBlncID", "FBlncShopID", "FEntityFood", "FFoodID", "FMainFoodID", "FOrderID", "FFoodShopID" })
                dt.Columns.Add(c);
            // A bill whose set meal TC01 (its main food naming itself) comes after its item CH01, then the
            // next bill: a settlement line and a food.
            dt.Rows.Add("S001", "0", null, null, null, "1", "CH01", "TC01", "0", null);
            // The set meal's line names itself as main food, which marks it as the meal that item
            // CH01 belongs to.
            dt.Rows.Add(null, null, null, null, null, "2", "TC01", "TC01", "0", null);
            // A settlement line of the same bill, with no food.
            dt.Rows.Add("S001", "0", "1", "0", null, "", null, null, null, null);
            // The next bill's food line, whose rows must stay where they are.
            dt.Rows.Add(null, null, null, null, null, "1", "F05", null, "0", null);
            var ds = new System.Data.DataSet();
            ds.Tables.Add(dt);

            // The list opens with SQL Server statements; the import step is raised on the plug-in alone.
            var meta = FormMetadataStore.Find("JALMEREN_POSBILLINFO");
            // The view is built by hand over a ListModel, so no list-open step runs and the
            // plug-in's import step can be raised alone.
            var view = new HostFormView(host.Context, meta, new DynamicFormOpenParameter("JALMEREN_POSBILLINFO", null) { Context = host.Context }, new Kingdee.BOS.Core.List.ListModel(host.Context, meta.BusinessInfo));
            var plugIn = (Kingdee.BOS.Core.List.PlugIn.AbstractListPlugIn)BosHost.Host.Create(TestHost.PlugIn("PosBillInfoList"));
            view.AddPlugIn(plugIn);
            // The data set's single table is reordered and filled in place, so dt shows the
            // result.
            plugIn.BeforeImportData(new Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BeforeImportDataArgs(ds));

            // TC01 moves ahead of its item CH01 within its bill; the settlement line and the next
            // bill's food keep their places.
            Assert.Equal(new[] { "TC01", "CH01", "", "F05" }, dt.Rows.Cast<System.Data.DataRow>().Select(r => r["FFoodID"].ToString()));
            Assert.Equal("1", dt.Rows[2]["FEntityBalance"]);
            // The settlement line now has an id other than "0".
            Assert.NotEqual("0", dt.Rows[2]["FBlncID"]);
            // Indexes 0, 1 and 3 are the food rows; index 2 is the settlement line.
            var orderIds = new[] { 0, 1, 3 }.Select(i => dt.Rows[i]["FOrderID"].ToString()).ToList();
            Assert.DoesNotContain("0", orderIds);
            // Each food row got its own order id, so no id was reused between the set meal, its
            // item and the next bill's food.
            Assert.Equal(3, orderIds.Distinct().Count());
        }
    }
}
