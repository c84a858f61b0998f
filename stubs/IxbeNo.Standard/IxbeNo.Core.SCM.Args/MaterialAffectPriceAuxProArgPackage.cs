// Stand-in for the platform maker's standard modules: the price-affecting auxiliary properties of
// several materials, grouped by material (master) id.
using System;
using System.Collections.Generic;

namespace IxbeNo.Core.SCM.Args
{
    [Serializable]
    public class MaterialAffectPriceAuxProArgPackage
    {
        private readonly Dictionary<long, List<MaterialAffectPriceAuxProArg>> args = new Dictionary<long, List<MaterialAffectPriceAuxProArg>>();

        public void AddArg(long materialId, long auxPropertyId, int valueType)
        {
            List<MaterialAffectPriceAuxProArg> list;
            if (!args.TryGetValue(materialId, out list))
            {
                list = new List<MaterialAffectPriceAuxProArg>();
                args[materialId] = list;
            }
            list.Add(new MaterialAffectPriceAuxProArg { AuxPropertyId = auxPropertyId, AuxPropertyValueType = valueType });
        }

        /// <summary>The material's arguments, or null when it has none.</summary>
        public List<MaterialAffectPriceAuxProArg> GetArgs(long materialId)
        {
            List<MaterialAffectPriceAuxProArg> list;
            return args.TryGetValue(materialId, out list) ? list : null;
        }
    }
}
