/*
 * Static entry points for getting service objects. GetService<T> registers this module's service
 * map the first time it is called, then resolves T from the platform container by its
 * assembly-qualified name. The unit-conversion and finance helpers resolve through the platform's
 * own ServiceHelper instead.
 */
using IxbeNo.Core.BD;
using IxbeNo.BD.Contracts;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App
{
    /// <summary>服务助手类</summary>
    public class ServiceHelper
    {
        public static T GetService<T>()
        {
            // Registration happens lazily, only while the factory's map is still null, so later
            // calls skip it.
            if (IxbeNo.DE.Contracts.ServiceFactory._mapServer == null)
            {
                IxbeNo.DE.Contracts.ServiceFactory.RegisterService();
            }

            string url = string.Empty;
            return new Kingdee.BOS.ServicesContainer().GetService<T>(typeof(T).AssemblyQualifiedName, url);
        }

        public static UnitConvert getUnitConvert(Kingdee.BOS.Context ctx, long lMsterId, long lsourceUnitId, long ldestUnitId)
        {
            // Packs the three ids into the argument object; for example, material 1001 with source
            // unit 10 and destination unit 20 asks for the rate from unit 10 to unit 20.
            return GetUnitConvertService().GetUnitConvertRate(ctx,
                new IxbeNo.Core.BD.ServiceArgs.GetUnitConvertRateArgs()
                {
                    MasterId = lMsterId,
                    SourceUnitId = lsourceUnitId,
                    DestUnitId = ldestUnitId
                });
        }


        public static IUnitConvertService GetUnitConvertService()
        {
            return Kingdee.BOS.App.ServiceHelper.GetService<IUnitConvertService>();
        }


        public static IxbeNo.FIN.Contracts.ICommonService GetFinCommonService()
        {
            return Kingdee.BOS.App.ServiceHelper.GetService <IxbeNo.FIN.Contracts.ICommonService>();
        }
    }
}
