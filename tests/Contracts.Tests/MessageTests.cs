/*
 * Sends a bill notice through MessageCenterService against a real MariaDB database built by the
 * test. It creates a user table and a user–organization table, posts a JSON notice for
 * organization 100, and inspects the single message added to PlatformMessageService.Sent. The
 * assertions cover receivers, sender and display text.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Msg;
using Kingdee.BOS.Host;
using IxbeNo.DE.Common;
using Xunit;

namespace Contracts.Tests
{
    /// <summary>043's message centre notice (MessageCenterService): a bill's notice goes to every user
    /// of the organization, through the platform's message service. Needs MariaDB.</summary>
    public class MessageTests
    {
        [Fact]
        public void ANoticeGoesToEveryUserOfTheOrganization()
        {
            // This context has no DBId, so it is used only to create the test database before the
            // context that targets it.
            var admin = new Context();
            DBUtils.Execute(admin, "CREATE DATABASE IF NOT EXISTS ixbeno_contracts_test");
            var ctx = new Context { DBId = "ixbeno_contracts_test", UserId = 7, UserName = "store" };
            DBUtils.Execute(ctx, "DROP TABLE IF EXISTS T_SEC_USER");
            DBUtils.Execute(ctx, "DROP TABLE IF EXISTS T_SEC_USERORG");
            DBUtils.Execute(ctx, "CREATE TABLE T_SEC_USER (FUSERID BIGINT PRIMARY KEY, FNAME VARCHAR(80))");
            DBUtils.Execute(ctx, "CREATE TABLE T_SEC_USERORG (FUSERID BIGINT, FORGID BIGINT)");
            DBUtils.Execute(ctx, "INSERT INTO T_SEC_USER VALUES (1, 'Li'), (2, 'Wang'), (3, 'Zhao')");
            // User 2 is linked to organization 100 twice and user 3 belongs to 200. The expected
            // receivers {1, 2} show that duplicates collapse and other organizations are left out.
            DBUtils.Execute(ctx, "INSERT INTO T_SEC_USERORG VALUES (1, 100), (2, 100), (2, 100), (3, 200)");
            // Sent is a static list that may already hold messages, so only the entries after this
            // count are examined.
            int before = PlatformMessageService.Sent.Count;

            var reply = new MessageCenterService().HandleMessage(ctx, "{\"orgId\":100,\"billId\":\"5001\",\"billNo\":\"DRB0001\",\"msgType\":1}");

            // The reply is keyed by the bill id taken from the JSON.
            Assert.Equal(true, reply["5001"]);
            MessageSend sent = PlatformMessageService.Sent.Skip(before).Single();
            Assert.Equal("DE_SCMS_DRB", sent.ObjectTypeId);
            Assert.Equal("退货单DRB0001退款成功", sent.Content);
            // The sender is the calling context's user id, 7.
            Assert.Equal(7, sent.SenderId);
            Assert.Equal(new long[] { 1, 2 }, sent.Receivers.Select(r => r.Receiver.Id).OrderBy(x => x).ToArray());
            // The receivers' display names are joined with '、', so two names split into two parts.
            Assert.Equal(2, sent.ReceiversDisp.Split('、').Length);
        }
    }
}
