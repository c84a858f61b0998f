using System;
using IxbeNo.DE.Command;
using IxbeNo.DE.Exchange.DAL;
using IxbeNo.DE.Exchange.DBAdapter;
using Xunit;

namespace Exchange.Tests
{
    /// <summary>
    /// The exchange's command pools on MariaDB.
    /// </summary>
    [Collection("exchange")]
    public class DBAdapterTests
    {
        private readonly ExchangeFixture fx;

        public DBAdapterTests(ExchangeFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void WithOneDatabaseEveryCloudDBIdGetsTheDirectConnectionPool()
        {
            // The upload actions name their queue after DBId and DBNumber.
            DBCmdPool pool = DBCmdPoolFactory.GetDBCmdPool("cloud1");
            Assert.Same(pool, DBCmdPoolFactory.GetDBCmdPool("cloud2"));
            Assert.Equal("dbDirectConnection", pool.DBId);
            Assert.Equal(ExchangeFixture.Database, pool.DBNumber);
        }

        [Fact]
        public void ASqlServerCommandOfTheDalRunsOnMariaDbWithItsParameters()
        {
            var at = new DateTime(2026, 12, 2, 8, 30, 0);
            Assert.Equal(ReturnCode.OK, new T_DE_ExchangeExceptionLog().AddEx("cloud1", "shop-77", "it's @FExType; 50%", "print", at));
            Assert.Equal("it's @FExType; 50%", fx.Scalar("SELECT FExMsg FROM T_DE_ExchangeExceptionLog WHERE FShopID = 'shop-77'"));
            Assert.Equal(at, Convert.ToDateTime(fx.Scalar("SELECT FExTime FROM T_DE_ExchangeExceptionLog WHERE FShopID = 'shop-77'")));
        }
    }
}
