// Stand-in for the host platform: the host's service map: interface (by its assembly-qualified
// name) to the class that serves it ("Namespace.Class,Assembly"). The product's ServiceFactory classes
// fill it; one map is shared by the process. A platform contract (Kingdee.BOS.*) no map names is served as
// the platform serves it (Kingdee.BOS.App.ServiceHelper).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Kingdee.BOS
{
    public class ServicesContainer
    {
        private static readonly Dictionary<string, string> map = new Dictionary<string, string>();

        public void Add(string key, string implementation)
        {
            lock (map) map[key] = implementation;
        }

        /// <summary>A new instance of the class the key maps to, or default(T) when the key is not mapped.</summary>
        public T GetService<T>(string key, string url)
        {
            string name;
            lock (map)
            {
                if (!map.TryGetValue(key, out name))
                {
                    // The platform's own services stand in the same map.
                    return typeof(T).Assembly == typeof(ServicesContainer).Assembly ? Kingdee.BOS.App.ServiceHelper.GetService<T>() : default(T);
                }
            }
            Type type = ResolveType(name);
            if (type == null)
            {
                throw new KDException("ServicesContainer", "service class not found: " + name);
            }
            return (T)Activator.CreateInstance(type);
        }

        /// <summary>Finds "Namespace.Class,Assembly" among loaded assemblies, then by loading the assembly.</summary>
        public static Type ResolveType(string typeAndAssembly)
        {
            string[] parts = typeAndAssembly.Split(new[] { ',' }, 2);
            string typeName = parts[0].Trim();
            string asmName = parts.Length > 1 ? parts[1].Trim() : null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asmName != null && !string.Equals(a.GetName().Name, asmName, StringComparison.OrdinalIgnoreCase)) continue;
                Type t = a.GetType(typeName, false);
                if (t != null) return t;
            }
            return asmName == null ? Type.GetType(typeName, false) : Assembly.Load(asmName).GetType(typeName, false);
        }
    }
}
