using Kingdee.BOS.BusinessEntity.Refactor.Common;
using IxbeNo.Core.BD;
using IxbeNo.Core.FM;
using IxbeNo.BD.Contracts;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Core.FunctionSwitch.Contract;
using Kingdee.BOS.Config.Contract;
using Kingdee.BOS.Core.AT;

namespace IxbeNo.DE.App
{
    /// <summary>服务助手类</summary>
    public class ServiceHelper
    {
        public static T GetService<T>()
        {
            // Services are registered only on first use, while the factory map is still null.
            if (ServiceFactory._mapServer == null)
            {
                ServiceFactory.RegisterService();
            }

            string text = string.Empty;
            // The service is resolved by the interface's assembly-qualified name, so T must be the
            // contract interface the service is registered under.
            return new BOS.ServicesContainer().GetService<T>(typeof(T).AssemblyQualifiedName, text);
        }

        /// <summary>
        /// Returns the rate for converting one unit to another for the given material master id.
        /// </summary>
        public static UnitConvert getUnitConvert(Kingdee.BOS.Context ctx, long lMsterId, long lsourceUnitId, long ldestUnitId)
        {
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
            return BOS.App.ServiceHelper.GetService<IUnitConvertService>();
        }


        public static IxbeNo.FIN.Contracts.ICommonService GetFinCommonService()
        {
            return BOS.App.ServiceHelper.GetService <IxbeNo.FIN.Contracts.ICommonService>();
        }
    }
}
