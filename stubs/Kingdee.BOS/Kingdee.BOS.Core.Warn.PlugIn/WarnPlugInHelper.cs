// Stand-in for the host platform: creates a warning object's registered plug-ins by class name.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata.FormElement;

namespace Kingdee.BOS.Core.Warn.PlugIn
{
    public static class WarnPlugInHelper
    {
        /// <summary>The enabled plug-ins in their order, each made from its "Namespace.Class, Assembly"
        /// name; a plug-in of another kind than T is left out.</summary>
        public static List<T> CreateWarnPlugIns<T>(List<Kingdee.BOS.Core.Metadata.FormElement.PlugIn> plugIns) where T : class
        {
            List<T> result = new List<T>();
            if (plugIns == null) return result;
            List<Kingdee.BOS.Core.Metadata.FormElement.PlugIn> ordered = plugIns.FindAll(p => p.IsEnabled && !string.IsNullOrEmpty(p.ClassName));
            ordered.Sort((a, b) => a.OrderId.CompareTo(b.OrderId));
            foreach (Kingdee.BOS.Core.Metadata.FormElement.PlugIn p in ordered)
            {
                T plugIn = Activator.CreateInstance(Type.GetType(p.ClassName, true)) as T;
                if (plugIn != null) result.Add(plugIn);
            }
            return result;
        }
    }
}
