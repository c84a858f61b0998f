/*
 * Exercises the in-memory request-connection pool and the exchange-state pool directly, with pool
 * size and connection mode taken from the test App.config.
 */
using System.Collections.Generic;
using IxbeNo.DE.Command;
using IxbeNo.DE.Exchange.ExchangeStatePool;
using IxbeNo.DE.Exchange.RequestPool;
using Xunit;

namespace Exchange.Tests
{
    /// <summary>
    /// The in-memory pools the web actions rest on.
    /// </summary>
    public class PoolTests
    {
        [Fact]
        public void RequestIdsMatchOnlyTheirOwnUserAndTypeAndRunOutAtThePoolSize()
        {
            // The pool is a shared static, so at the end the test pushes back every id it took to
            // leave the pool full for other tests.
            IRequestConnectPool pool = RequestConnectFactory.ConPool;
            string a = pool.PopRequestConnect("u1", "Junior");
            string b = pool.PopRequestConnect("u2", "Junior");
            // An id checks true only for the user and request type it was popped with.
            Assert.True(pool.CheckRequestConnect(a, "u1", "Junior"));
            Assert.False(pool.CheckRequestConnect(a, "u2", "Junior"));
            Assert.False(pool.CheckRequestConnect(a, "u1", "Senior"));

            // MaxRequestConnectPoolNum is 2 in App.config.
            Assert.True(string.IsNullOrEmpty(pool.PopRequestConnect("u3", "Junior")));

            // Pushing an id back invalidates it for its old owner. The freed slot is the next one
            // handed out, so u3 now receives a.
            pool.PushRequestConnect(a);
            Assert.False(pool.CheckRequestConnect(a, "u1", "Junior"));
            Assert.Equal(a, pool.PopRequestConnect("u3", "Junior"));
            pool.PushRequestConnect(a);
            pool.PushRequestConnect(b);
        }

        [Fact]
        public void WithOneDatabaseEveryDbIdReadsTheSameStates()
        {
            // dbConnetionType is false: all dbIds share the direct connection's pool.
            ExchangeStateFactory.ExchangeState("shopA").SetBillExchangeState("u9", new List<BillExchangeState> { new BillExchangeState { BillID = 1, Status = 3 } });
            List<BillExchangeState> states;
            // The state set under shopA is read under shopB. Asking for bills 1 and 2 gives OK
            // with only bill 1's state, while asking for bill 2 alone gives NotExist.
            Assert.Equal(ReturnCode.OK, ExchangeStateFactory.ExchangeState("shopB").GetBillExchangeState("u9", new List<long> { 1, 2 }, out states));
            Assert.Equal(3, Assert.Single(states).Status);
            Assert.Equal(ReturnCode.NotExist, ExchangeStateFactory.ExchangeState("shopB").GetBillExchangeState("u9", new List<long> { 2 }, out states));
        }
    }
}
