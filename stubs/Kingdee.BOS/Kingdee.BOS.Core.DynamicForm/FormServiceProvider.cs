// Stand-in for the host platform: the services a form model is given, by contract type.
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.DynamicForm
{
    public class FormServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void Add(Type serviceType, object service)
        {
            services[serviceType] = service;
        }

        public object GetService(Type serviceType)
        {
            object s;
            return services.TryGetValue(serviceType, out s) ? s : null;
        }
    }
}
