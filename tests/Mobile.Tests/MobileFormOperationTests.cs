/*
 * Drives the form-operation helpers end to end against a throwaway database. The constructor
 * creates a uniquely named database and loads the shop order schema. It then starts a second
 * application domain with the test domain's base directory and config file, and builds a
 * HelperRunner inside it. Each test calls Run, which turns the anonymous posData into JSON and
 * passes it into that domain. There the helper runs with a fresh Context on the same DBId and an
 * HttpContext built for the call, and the answer comes back as JSON text. Status reads a bill's
 * document status from its table, and Dispose unloads the domain before dropping the database.
 */
using System;
using System.IO;
using System.Web;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using IxbeNo.DE.Mobile.Web.API.MobileApiFactory;
using IxbeNo.DE.Mobile.Web.API.MobileApiInterface;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Mobile.Tests
{
    /// <summary>
    /// 096's actions on the platform's web API form operations (CommonDraft, CommonSubmit, CommonAudit,
    /// CommonQuery, CommonDelete), the organisation switch and the base data query, each helper made by
    /// ApiServiceFactory as the business handler makes it (through the site every action stops at the
    /// licence), on a database of their own (096's sql/shop_order.sql).
    /// </summary>
    public class MobileFormOperationTests : IDisposable
    {
        /// <summary>
        /// Helper is the prefix joined to each action name to form the helper's type name, Assembly
        /// is the assembly ApiServiceFactory loads it from, and Form is the form id whose bills
        /// Status reads from T_SCMS_ApplyGools.
        /// </summary>
        private const string Helper = "IxbeNo.DE.Mobile.Web.API.Helper.", Assembly = "IxbeNo.DE.Mobile.Web.API", Form = "DE_SCMS_ApplyGools";
        /// <summary>
        /// The name takes the first 12 hex digits of a new GUID, such as
        /// ixbeno_mobops_3f2a9c0b1d4e, and xUnit builds one instance per test, so every test gets a
        /// database of its own.
        /// </summary>
        private readonly Context ctx = new Context { DBId = "ixbeno_mobops_" + Guid.NewGuid().ToString("N").Substring(0, 12) };

        public MobileFormOperationTests()
        {
            // A Context with no DBId is used to create the database because ctx names a database
            // that does not exist yet.
            DBUtils.Execute(new Context(), "CREATE DATABASE " + ctx.DBId);
            DBUtils.Execute(ctx, File.ReadAllText("sql/shop_order.sql"));
            var setup = AppDomain.CurrentDomain.SetupInformation;
            // Only the base directory and config file are copied, so the helper domain resolves
            // the same assemblies and reads the same settings file as the test domain.
            domain = AppDomain.CreateDomain("helpers", null, new AppDomainSetup { ApplicationBase = setup.ApplicationBase, ConfigurationFile = setup.ConfigurationFile });
            // HelperRunner derives from MarshalByRefObject, so runner is a proxy: its calls
            // execute inside the helper domain and only strings cross over.
            runner = (HelperRunner)domain.CreateInstanceAndUnwrap(typeof(HelperRunner).Assembly.FullName, typeof(HelperRunner).FullName);
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            // The drop also uses a server-level Context, since ctx names the database being
            // removed.
            DBUtils.Execute(new Context(), "DROP DATABASE IF EXISTS " + ctx.DBId);
        }

        /// <summary>
        /// Both fields are kept for Dispose; runner is the only way the tests reach the helper
        /// domain.
        /// </summary>
        private readonly AppDomain domain;
        private readonly HelperRunner runner;

        /// <summary>
        /// Runs helpers in a domain of their own: once an HttpContext is made outside a web site, Mono's System.Web
        /// hides the domain's config file, so the host's settings are read first and the other tests keep theirs.
        /// </summary>
        public class HelperRunner : MarshalByRefObject
        {
            /// <summary>
            /// The Context is rebuilt here from dbId, so only the name crosses the domain boundary.
            /// </summary>
            public string Run(string dbId, string action, string formId, string posData)
            {
                var ctx = new Context { DBId = dbId };
                DBUtils.ExecuteScalar<object>(ctx, "SELECT 1", null);
                // If MetadataPath is null, this assertion fails inside the helper domain, and the
                // exception reaches the calling test through the proxy.
                Assert.NotNull(Kingdee.BOS.Host.HostSettings.MetadataPath);
                var output = new StringWriter();
                // The request names Mobile.cymapi with an empty query string, and the response
                // writes into output, which is the text returned when a helper answers null.
                var http = new HttpContext(new HttpRequest("Mobile.cymapi", "http://127.0.0.1/Mobile.cymapi", ""), new HttpResponse(output));
                // The type name is the prefix plus the action, so CommonDraft resolves
                // IxbeNo.DE.Mobile.Web.API.Helper.CommonDraft in the named assembly.
                IApiServiceExecute helper = ApiServiceFactory.CreateInstance<IApiServiceExecute>(Helper + action, Assembly);
                JSONObject answer = helper.Execute(formId, posData, ctx, http);
                // Either branch hands back JSON text, so callers parse it the same way whichever
                // channel the helper answered on.
                return answer == null ? output.ToString() : KDObjectConverter.SerializeObject(answer);
            }
        }

        /// <summary>Runs the action's helper; those that write their answer to the response give it back.</summary>
        private JToken Run(string action, string formId, object posData)
        {
            // JToken.FromObject accepts both anonymous objects and arrays, so the base data
            // query's list of field pairs is sent the same way as a single Numbers object.
            return JToken.Parse(runner.Run(ctx.DBId, action, formId, JToken.FromObject(posData).ToString()));
        }

        private string Status(string billNo)
        {
            // The scalar's default is null and Convert.ToString turns null into an empty string,
            // so a bill whose row is gone reads as "".
            return Convert.ToString(DBUtils.ExecuteScalar<object>(ctx, "SELECT FDOCUMENTSTATUS FROM T_SCMS_ApplyGools WHERE FBILLNO = @no", null,
                new SqlParam("@no", KDDbType.String, billNo)));
        }

        [Fact]
        public void AShopOrderIsDraftedSubmittedAuditedAndQueried()
        {
            // The steps depend on each other: the draft's Id feeds the audit, and the submitted
            // status is read before the audit moves the same bill from B to C.
            JToken draft = Run("CommonDraft", Form, new { Model = new { FBillNo = "YH0101", FApplicationOrgId = new { FID = 101 },
                FEntity = new[] { new { FSeq = 1, FMaterialId = new { FID = 3001 }, FBaseUnitQty = 4 } } } });
            long id = (long)draft["Result"]["Id"];
            JToken submit = Run("CommonSubmit", Form, new { Numbers = new[] { "YH0101" } });
            string submitted = Status("YH0101");
            JToken audit = Run("CommonAudit", Form, new { Ids = id.ToString() });
            // Filtering on status C leaves only the audited bill. Each row comes back as an array
            // of the FieldKeys values in their listed order, here id, YH0101 and 101.
            JToken rows = Run("CommonQuery", Form, new { FormId = Form, FieldKeys = "FID,FBillNo,FApplicationOrgId", FilterString = "FDOCUMENTSTATUS = 'C'" });

            Assert.True((bool)draft["Result"]["ResponseStatus"]["IsSuccess"], draft.ToString());
            Assert.Equal("YH0101", (string)draft["Result"]["Number"]);
            Assert.Equal(4m, DBUtils.ExecuteScalar<decimal>(ctx, "SELECT FBASEUNITQTY FROM T_SCMS_ApplyGoolsEntry WHERE FID = @id", 0m, new SqlParam("@id", KDDbType.Int64, id)));
            Assert.Equal(id, (long)submit["Result"]["ResponseStatus"]["SuccessEntitys"][0]["Id"]);
            Assert.Equal("B", submitted);
            Assert.True((bool)audit["Result"]["ResponseStatus"]["IsSuccess"]);
            Assert.Equal("C", Status("YH0101"));
            Assert.Equal(new JArray { new JArray(id, "YH0101", 101) }.ToString(), rows.ToString());
        }

        [Fact]
        public void OperationsOnNoBillFailAndADeletedBillIsGone()
        {
            // This bill is only drafted, with no entry lines and no submit, and the delete below
            // still succeeds on it.
            Run("CommonDraft", Form, new { Model = new { FBillNo = "YH0102" } });
            // Numbers that match no bill give a failed status whose first error carries the
            // message, rather than an exception.
            JToken none = Run("CommonAudit", Form, new { Numbers = new[] { "NOSUCH" } });
            JToken deleted = Run("CommonDelete", Form, new { Numbers = new[] { "YH0102" } });

            Assert.False((bool)none["Result"]["ResponseStatus"]["IsSuccess"]);
            Assert.Equal("单据不存在", (string)none["Result"]["ResponseStatus"]["Errors"][0]["Message"]);
            Assert.True((bool)deleted["Result"]["ResponseStatus"]["IsSuccess"]);
            Assert.Equal("", Status("YH0102"));
        }

        [Fact]
        public void CancelOrderRunsTheFormsOperationPlugInAndItsValidator()
        {
            // two audited orders; YH0112 was pushed to a distribution outbound bill
            DBUtils.Execute(ctx, File.ReadAllText("sql/cancel_order.sql"));
            JToken refused = Run("CancelOrder", Form, new { Numbers = new[] { "YH0112" } });
            JToken passed = Run("CancelOrder", Form, new { Numbers = new[] { "YH0111" } });

            Assert.False((bool)refused["Result"]["ResponseStatus"]["IsSuccess"]);
            Assert.Equal("单据编号为“YH0112”的门店要货申请单，要货申请单已下推配送出库单，不允许取消订单", (string)refused["Result"]["ResponseStatus"]["Errors"][0]["Message"]);
            Assert.True((bool)passed["Result"]["ResponseStatus"]["IsSuccess"], passed.ToString());
            Assert.Equal(100011L, (long)passed["Result"]["Id"]);
        }

        [Fact]
        public void TheJsSdkConfigAsksThePublicAccountOrTheContextsEnterprise()
        {
            // The account table is created empty, so the MobileAppType 6 request finds no account
            // and answers with a msg instead of throwing.
            DBUtils.Execute(ctx, "CREATE TABLE T_BAS_WXOFFICIALACC (FACCID VARCHAR(50), FSECRET VARCHAR(100))");
            JToken noAccount = Run("GetJssdkConfig", null, new { MobileAppType = 6, OrgId = 101, AppId = "wx01", PageUrl = "http://127.0.0.1/m" });
            // With MobileAppType 7 and no enterprise id, the helper throws, and the exception's
            // Message survives the trip back from the helper domain.
            var noEnterprise = Assert.ThrowsAny<Exception>(() => Run("GetJssdkConfig", null, new { MobileAppType = 7, PageUrl = "http://127.0.0.1/m" }));

            Assert.Equal("请在业务云平台-微信公众号中配置当前公众号的信息", (string)noAccount["msg"]);
            Assert.Equal("企业id不存在或者为空字符串", noEnterprise.Message);
        }

        [Fact]
        public void SwitchingOrganisationAndAskingABaseDataField()
        {
            JToken org = Run("SwitchOrgService", null, new { OrgId = 101 });
            // The base data query takes a list of form and field pairs and answers one data entry
            // per pair in the same order.
            JToken field = Run("CommonBaseDataQuery", null, new[] { new { FormId = Form, FieldId = "FApplicationOrgId" }, new { FormId = Form, FieldId = "FBillNo" } });

            Assert.Equal(0, (int)org["code"]);
            Assert.Equal(101, (long)org["data"]["ID"]);
            Assert.Equal("2", (string)org["data"]["AcctOrgType"]);
            // Comparing JSON text means FunctionIds must hold exactly 101, 102 and 103 in that
            // order.
            Assert.Equal(new JArray(101L, 102L, 103L).ToString(), org["data"]["FunctionIds"].ToString());
            Assert.Equal("ORG_Organizations", (string)field["data"][0]["BaseTypeId"]);
            Assert.Equal(0, (int)field["data"][1]["Type"]);
        }

        [Fact]
        public void TheDeliveryPriceActionAsksThePriceServiceForTheShopsDispatchPrice()
        {
            // 033's ask-goods data and 100's dispatch price list 501 (dated 2024)
            foreach (string f in new[] { "ask_goods.sql", "delivery_price.sql" }) DBUtils.Execute(ctx, File.ReadAllText("sql/" + f));

            // SelectToken with $..FPrice searches the whole answer and throws if it finds more
            // than one FPrice, so the assertion also requires a single priced line.
            JToken price = Run("DeliveryPriceService", null, new { OrgId = 1, DeliveryOrgId = 2, Date = "2025-03-15",
                Materials = new[] { new { MaterialId = 3001, MasterId = 3001, LotNumber = "" } } });

            // out of the list's dates: no list, no price
            Assert.Equal(0m, (decimal)price.SelectToken("$..FPrice"));
        }
    }
}
