// Stand-in for the platform maker's standard modules: the finance module's operation plug-in helpers:
// the keys (Id) of the bills handed to a validator, and the bill of a key.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core;

namespace IxbeNo.FIN.App.ServicePlugIn
{
    public static class ComAppFunction
    {
        public static List<long> GetBillPKID(ExtendedDataEntity[] dataEntities)
        {
            return dataEntities.Select(d => Convert.ToInt64(d.DataEntity["Id"])).Distinct().ToList();
        }

        public static ExtendedDataEntity GetDataEntityByPKID(ExtendedDataEntity[] dataEntities, long pkId)
        {
            return dataEntities.FirstOrDefault(d => Convert.ToInt64(d.DataEntity["Id"]) == pkId);
        }
    }
}
