/*
 * Resolves CRM service interfaces through a shared static ServicesContainer. RegisterService fills
 * the container by pairing each contract's assembly-qualified name with an implementation type
 * name in IxbeNo.DE.CRM.App.Core. GetService then looks up the interface by that same name against
 * the context's server URL. CloseService disposes a returned instance when it implements
 * IDisposable.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.DE.Common.BusinessEntity.CRM;

namespace IxbeNo.DE.CRM.Contracts
{
    /// <summary>
    /// Pairs a success flag with an untyped payload; ICommonService.UnFreeze returns it.
    /// </summary>
    public  class ResInfo
    {
        public Boolean Result { get; set; }
        public Object ReturnValue { get; set; }

    }
    public class ServiceFactory
    {

        /// <summary>
        /// Stays true until RegisterService has added the mappings, so GetService registers on
        /// first use.
        /// </summary>
        private static bool notRegistered = true;

        public static ServicesContainer _mapServer;

        /// <summary>
        /// 根据参数获取服务实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static T GetService<T>(Context ctx)
        {
            // Uses the server URL carried by the context, so the contract resolves against
            // whichever server ctx points at.
            return GetService<T>(ctx, ctx.ServerUrl);
        }
        public static T GetLocalService<T>()
        {
            if (_mapServer == null)
            {
                ServiceFactory.RegisterService();
            }
            return  new ServicesContainer().GetService<T>(typeof(T).AssemblyQualifiedName, "");
        }

        private static T GetService<T>(Context ctx, string url)
        {
            // A null context fails before any lookup, and a null result from the container becomes
            // a KDException rather than reaching the caller.
            if (ctx == null) throw new Exception("{ctx == null}");
            if (notRegistered) RegisterService();

            T obj = _mapServer.GetService<T>(typeof(T).AssemblyQualifiedName, url);
            if (obj == null) throw new KDException("???", "instance==null");
            return obj;
        }

        public static void CloseService(Object service)
        {
            // Objects that are not IDisposable are left untouched, so any returned service may be
            // passed in.
            IDisposable disposable = service as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        public static void RegisterService()
        {
            _mapServer = new ServicesContainer();

            // The guard keeps the mappings from being added twice; each Add pairs an interface
            // name with a "Namespace.Type,Assembly" implementation string.
            if (notRegistered)
            {
                //根据传入的服务的类型typeof(CICItemPublicService).AssemblyQualifiedName来获取实例
                //这里的Add 应该根据实际情况来进行添加，否则会对性能有影响。
                _mapServer.Add(
               typeof(ICommonService).AssemblyQualifiedName,
               "IxbeNo.DE.CRM.App.Core.CommonService,IxbeNo.DE.CRM.App.Core");

                _mapServer.Add(
               typeof(IBatchService).AssemblyQualifiedName,
               "IxbeNo.DE.CRM.App.Core.BatchService,IxbeNo.DE.CRM.App.Core");

                _mapServer.Add(
               typeof(ICouponService).AssemblyQualifiedName,
               "IxbeNo.DE.CRM.App.Core.CouponService,IxbeNo.DE.CRM.App.Core");

                _mapServer.Add(
             typeof(ICustomerCareService).AssemblyQualifiedName,
             "IxbeNo.DE.CRM.App.Core.CustomerCareService,IxbeNo.DE.CRM.App.Core");

           
                _mapServer.Add(
                 typeof(ISchemeCalendarService).AssemblyQualifiedName,
                 "IxbeNo.DE.CRM.App.Core.SchemeCalendarService,IxbeNo.DE.CRM.App.Core");
                _mapServer.Add(
               typeof(IMemberAndUserService).AssemblyQualifiedName,
               "IxbeNo.DE.CRM.App.Core.MemberAndUserService,IxbeNo.DE.CRM.App.Core");
                notRegistered = false;
            }
        }
        /// <summary>
        ///获取接口ICommonService服务实例
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public static ICommonService GetCommonService(Context ctx)
        {
            //ICommonService为接口，下面CommonService为继承ICommonService接口的类
              return GetService<ICommonService>(ctx);
        }

     

        public static ICustomerCareService CustomerCareService(Context ctx)
        {
            return GetService<ICustomerCareService>(ctx);
        }
    }
}
