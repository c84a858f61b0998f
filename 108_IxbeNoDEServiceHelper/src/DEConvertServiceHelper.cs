/*
 * Static wrappers over IDEConvertService: each method gets the service for the context, forwards
 * its arguments unchanged and closes it in a finally block. The Set methods return nothing, so any
 * result reaches the caller only through side effects, such as changes to the bill objects passed
 * in; they also take field metadata and ORM property names as strings. The Get methods look up
 * customers, suppliers or organization business relations by organization ids. Some overloads take
 * single ids and return one long, while others take a dictionary or a string and return a
 * collection. No state is kept between calls.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.ServiceHelper
{
    /// <summary>
    /// 业务转换辅助服务类
    /// </summary>
    public class DEConvertServiceHelper
    {
        public static void SetcontactUnitField(Context ctx, ExtendedDataEntity[] bills, List<string> listCustomerId, Field contactUnitField, string actOrgIdOrm)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                // contactUnitField and actOrgIdOrm are passed as given; the helper does not check
                // that they match the bills' metadata.
                service.SetcontactUnitField(ctx, bills, listCustomerId, contactUnitField, actOrgIdOrm);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static void SetCustmorByRecOrgId(Context ctx, IEnumerable<ExtendedDataEntity> bills, Dictionary<long, long> dicOrgId, string actOrgIdOrm, string OrgIdOrm, Field SupplierField)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                // bills is an IEnumerable here, unlike the arrays the other Set methods take, and
                // it is forwarded without being materialized, so any enumeration happens inside
                // the service.
                service.SetCustmorByRecOrgId(ctx, bills, dicOrgId, actOrgIdOrm, OrgIdOrm, SupplierField);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static void SetSupplierByDeliveryOrgId(Context ctx, DynamicObject billHead, string actOrgIdOrm, string recOrgIdOrm, Field contactUnitField)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                // Works on a single bill head object rather than an array of bills.
                service.SetSupplierByDeliveryOrgId(ctx, billHead, actOrgIdOrm, recOrgIdOrm, contactUnitField);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }


        public static void SetCostId(Context ctx, ExtendedDataEntity[] bills, List<long> listSettleTypeId, Field fCostIdField)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                service.SetCostId(ctx, bills, listSettleTypeId, fCostIdField);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static void SetCurrencyIdAndExchangeType(Context ctx, ExtendedDataEntity[] billHeadDataArry, BusinessInfo businessInfo, string baseCurrencyKey, string currencyOrm, string exchangeTypeKey, string exchangeRateOrm, string orgIdOrm)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                // All seven arguments pass through in the service's own order; because the keys
                // are all strings, swapping two of them would still compile but would name the
                // wrong fields.
                service.SetCurrencyIdAndExchangeType(ctx, billHeadDataArry, businessInfo, baseCurrencyKey, currencyOrm, exchangeTypeKey, exchangeRateOrm, orgIdOrm);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static long GetCustmorByOrgId(Context ctx, long RecOrg, long StockOrg)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                // Single-value overload: both organization ids go to the service and one long
                // comes back. The overload below takes a dictionary of id pairs and returns a
                // collection instead.
                return service.GetCustmorByOrgId(ctx, RecOrg,StockOrg);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static DynamicObjectCollection GetCustmorByOrgId(Context ctx, Dictionary<long, long> dicOrgId)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                return service.GetCustmorByOrgId(ctx, dicOrgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static long GetSupplierByOrgId(Context ctx, long RecOrg, long StockOrg)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                // Takes the same two organization ids as GetCustmorByOrgId, but calls the supplier
                // lookup.
                return service.GetSupplierByOrgId(ctx, RecOrg, StockOrg);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static long GetOrgBizRelation(Context ctx, string BrtypeId, long OrgId)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                // The overload is chosen by OrgId's static type: a long selects this version,
                // which returns one long.
                return service.GetOrgBizRelation(ctx, BrtypeId, OrgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static DynamicObjectCollection GetOrgBizRelation(Context ctx,string BrtypeId,string strOrgId)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                // A string strOrgId selects this version, which returns a collection instead of a
                // single long.
                return service.GetOrgBizRelation(ctx,BrtypeId, strOrgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static void SetRelationOrgByOrg(Context ctx, ExtendedDataEntity[] bills, List<long> listOrgId, Field actOrgIdField, Field relationOrgField,string BrtypeId)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                // BrtypeId comes last here but first in GetOrgBizRelation, so keep that order when
                // editing calls.
                service.SetRelationOrgByOrg(ctx, bills, listOrgId, actOrgIdField, relationOrgField,BrtypeId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static void IsCanGetValidOrgId(Context ctx, string filter, string tableName)
        {
            IDEConvertService service = ServiceFactory.GetService<IDEConvertService>(ctx);
            try
            {
                // Returns void, so the caller learns the outcome only if the service throws or
                // changes data.
                service.IsCanGetValidOrgId(ctx, filter, tableName);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
