using IxbeNo.DE.MC.App;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.MC.App.ServiceValidate;
using Kingdee.BOS.ServiceHelper;
using Xunit;

namespace BosHost.Tests
{
    /// <summary>
    /// 091's service term as the management centre runs it before installing a patch, on the host
    /// stand-in's unregistered demo product; the patch service setting points at this machine, where
    /// nothing answers.
    /// </summary>
    public class ServiceTermTests
    {
        [Fact]
        public void ServiceTermRefusesAPatchOnTheUnlicensedDemoProduct()
        {
            var host = CoreTests.NewHost();

            ServiceTermResult result = host.CheckServiceTerm("IxbeNo.DE.MC.App.ServiceValidate.JALMERENServiceTerm, IxbeNo.DE.MC.App");

            Assert.False(result.IsSuccessfull);
            Assert.Equal("ServiceTerm", result.Code);
            Assert.Equal("当前环境已超过服务期，不能安装补丁", result.Message);
        }

        [Fact]
        public void APatchServiceOutOfReachLeavesItToTheLocalCheckWhereTheDemoLicenceHasExpired()
        {
            var host = CoreTests.NewHost();
            KDSimpleProduct product = DataCenterService.GetSimpleProductInfo(host.Context);

            Assert.Equal(4, JALMERENSimpleProductHelper.ServiceDeadlineValidate(host.Context, product, true));
            Assert.Equal(1, JALMERENSimpleProductHelper.ServiceDeadlineValidate(host.Context, product));
        }
    }
}
