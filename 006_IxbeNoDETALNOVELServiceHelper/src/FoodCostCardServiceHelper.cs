/*
 * Relays food cost card requests to IFoodCostCardService. These cover default flags, organisation
 * edit rights, allocation checks, prices, material lookups and versioning. Each method gets the
 * service from the TALNOVEL ServiceFactory for the given Context, passes its arguments through
 * unchanged and returns the service's result. It closes the service in a finally block, so the
 * service is closed on both return and exception. The alias pins ServiceFactory to the TALNOVEL
 * contracts type despite the IxbeNo.DE.Contracts import.
 */
using IxbeNo.DE.Contracts;
using Kingdee.BOS;
using IxbeNo.DE.TALNOVEL.Contracts;
using ServiceFactory = IxbeNo.DE.TALNOVEL.Contracts.ServiceFactory;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;

namespace IxbeNo.DE.TALNOVEL.ServiceHelper
{
    public class FoodCostCardServiceHelper
    {
        /// <summary>
        /// 设置是否默认(菜品只有一个报价表，物料有多个时候不设置是否默认)
        /// </summary>
        public static  void setDefault(Context ctx, long USEORGID, long FOODID, long FID)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // The three ids go to the service in the order use org, food, record id; all are
                // long, so swapped arguments at a call site compile without error.
                service.setDefault(ctx, USEORGID, FOODID, FID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 设置是否默认菜品只有一个报价表，物料有多个时候不设置是否默认
        /// 根据FID获取记录  批量保存菜品报价单后相应更改为默认
        /// </summary>
        public static void setDefault(Context ctx, IEnumerable<DynamicObject> dyObjArray)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // This overload takes the saved objects themselves instead of ids, and the
                // sequence is handed over without being enumerated here.
                service.setDefault(ctx, dyObjArray);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 获取控制修改信息的组织
        /// </summary>
        public static List<long> getCanAlterInformationOrg(Context ctx, string dataTypeId, string Key)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // The org id list is the service's own result; an empty or null list is passed on
                // as is.
                return service.getCanAlterInformationOrg(ctx, dataTypeId, Key);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// 当前组织是否可以修改供应商信息
        /// </summary>
        public static bool ifCanAlterInformation(Context ctx, string dataTypeId, string Key, long OrgId)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // The decision for OrgId is made entirely by the service, and this method only
                // relays the bool.
                return service.ifCanAlterInformation(ctx, dataTypeId, Key, OrgId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        /// <summary>
        /// T carries no constraint, so any value can be passed as info.
        /// </summary>
        public static void Allotevalid<T>(Context ctx, T info, ref string errorMsg)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // errorMsg is passed by ref, so any text the service assigns lands in the caller's
                // variable, including anything assigned before an exception.
                service.Allotevalid(ctx, info, ref errorMsg);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }

        public static decimal GetPrice(Context ctx, long MaterialId, long unit)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // The price is returned exactly as the service gives it for the material and unit
                // pair, with no rounding here.
                return service.GetPrice(ctx, MaterialId, unit);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static bool hasAlloteEntry(Context ctx, List<long> lstEntryId)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // An empty lstEntryId is not short-circuited here; the service decides the answer.
                return service.hasAlloteEntry(ctx, lstEntryId);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static DynamicObjectCollection getMaterialidByKey(Context ctx, string keys)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // keys is one string passed through without parsing or splitting.
                return service.getMaterialidByKey(ctx, keys);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static DynamicObjectCollection getFoodCostCardByMaterial(Context ctx, string keys, long materialid)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // Uses the same keys string as getMaterialidByKey plus one material id, and
                // returns the service's collection as is.
                return service.getFoodCostCardByMaterial(ctx, keys, materialid);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static void updateOldVersion(Context ctx, DynamicObjectCollection dycol, DynamicObject dMaterialID)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // updateOldVersion and saveAsNewVersion take the same arguments, so the method the
                // caller picks decides how the service handles dycol and dMaterialID.
                service.updateOldVersion(ctx, dycol, dMaterialID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
        public static void saveAsNewVersion(Context ctx, DynamicObjectCollection dycol, DynamicObject dMaterialID)
        {
            var service = ServiceFactory.GetService<IFoodCostCardService>(ctx);
            try
            {
                // This class does not enforce any order between updateOldVersion and
                // saveAsNewVersion, so a caller that needs both must sequence them itself.
                service.saveAsNewVersion(ctx, dycol, dMaterialID);
            }
            finally
            {
                ServiceFactory.CloseService(service);
            }
        }
    }
}
