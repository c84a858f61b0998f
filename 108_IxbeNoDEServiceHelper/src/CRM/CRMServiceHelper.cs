/*
 * Six static helper classes in the same namespace each forward a Process call, carrying the
 * context and a ContactInfo payload, to a different service contract and hand its ResponseInfo
 * back unchanged. Every helper follows one pattern: get the service from ServiceFactory for the
 * given context, call it, then close it in a finally block, so the service is released whether the
 * call returns or throws. The helpers keep no state of their own, so any of them can be called at
 * any time and in any order.
 */
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;

//微信会员券批量转入账户webservice接口
namespace IxbeNo.DE.ServiceHelper.CRM
{
    public class CoupouServiceHelper
    {
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            // The service is fetched before the try block, so if GetService itself throws there is
            // nothing to close and the finally block never runs.
            ICoupouService service = ServiceFactory.GetService<ICoupouService>(ctx);
            try
            {
                return service.Process(ctx, contactInfo);
            }
            finally
            {
                // Runs after the return value has been evaluated, so the ResponseInfo still
                // reaches the caller even though the service is closed first.
                ServiceFactory.CloseService(service);
            }
        }
    } 
}

//微信会员券批量转入账户webservice通讯接口
namespace IxbeNo.DE.ServiceHelper.CRM
{
    public class CRMCommonServiceHelper
    {
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            // The contract is named through the Contracts.CRM namespace path, unlike the other
            // helpers here, which use the imported short names.
            Contracts.CRM.ICommonService service = ServiceFactory.GetService<Contracts.CRM.ICommonService>(ctx);
            try
            {
                return service.Process(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

//客户信息webservice接口
namespace IxbeNo.DE.ServiceHelper.CRM
{
    public class GuestServiceHelper
    {
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            IGuestService service = ServiceFactory.GetService<IGuestService>(ctx);
            try
            {
                return service.Process(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

//营销开单webservice接口
namespace IxbeNo.DE.ServiceHelper.CRM
{
    public class MarketingManagementServiceHelper
    {
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            IMarketingManagementService service = ServiceFactory.GetService<IMarketingManagementService>(ctx);
            try
            {
                return service.Process(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

//会员中心接口服务
namespace IxbeNo.DE.ServiceHelper.CRM
{
    public class MembershipServiceHelper
    {
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            IMembershipService service = ServiceFactory.GetService<IMembershipService>(ctx);
            try
            {
                return service.Process(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}

//拉取中台单据
namespace IxbeNo.DE.ServiceHelper.CRM
{
    public class TransDataServiceHelper
    {
        public static ResponseInfo Process(Context ctx, ContactInfo contactInfo)
        {
            ITransDataService service = ServiceFactory.GetService<ITransDataService>(ctx);
            try
            {
                 return service.Process(ctx, contactInfo);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
