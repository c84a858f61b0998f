// Stand-in for the host platform: finds the DynamicProperty a generated entity view has
// registered for one of its CLR properties.
using System;
using System.Linq.Expressions;
using System.Reflection;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Util
{
    public static class RuntimeInfo
    {
        /// <summary>
        /// The property registered under the selected member's name on the view's entity type (the
        /// static field "&lt;view&gt;Type" of the view or of the class it is nested in); null while the
        /// property is not registered yet.
        /// </summary>
        public static DynamicProperty GetProperty<T>(Expression<Func<T, object>> member)
        {
            Expression body = member.Body;
            if (body is UnaryExpression) body = ((UnaryExpression)body).Operand;
            string name = ((MemberExpression)body).Member.Name;
            DynamicObjectType dt = FindEntityType(typeof(T));
            return dt == null ? null : dt.Properties[name];
        }

        private static DynamicObjectType FindEntityType(Type view)
        {
            for (Type t = view; t != null; t = t.DeclaringType)
            {
                FieldInfo f = t.GetField(view.Name + "Type", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                if (f != null) return f.GetValue(null) as DynamicObjectType;
            }
            return null;
        }
    }
}
