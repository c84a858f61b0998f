// Stand-in for the host platform: classes named "Namespace.Class, Assembly", found once and kept.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Util
{
    public static class TypesContainer
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The class of the name, or null when no assembly holds it.</summary>
        public static Type GetOrRegister(string typeAndAssembly)
        {
            lock (types)
            {
                Type t;
                if (!types.TryGetValue(typeAndAssembly, out t))
                {
                    t = ServicesContainer.ResolveType(typeAndAssembly);
                    if (t != null) types[typeAndAssembly] = t;
                }
                return t;
            }
        }
    }
}
