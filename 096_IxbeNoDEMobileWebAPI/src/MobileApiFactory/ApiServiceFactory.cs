/*
 * Creates service instances by reflection from type and assembly names given as strings. The two
 * overloads differ in how they fail: the first throws, while the second catches every exception
 * and returns default(T).
 */
using System;
using System.Reflection;

namespace IxbeNo.DE.Mobile.Web.API.MobileApiFactory
{
    /// <summary>
    /// API服务工厂
    /// </summary>
    public class ApiServiceFactory
    {
        /// <summary>
        /// 创建实例(支持命名空间集程序集的形式，eg：  string fullNameSpace,string assemblyName，【完整命名空间，程序集名称】)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fullName">完整命名空间</param>
        /// <param name="assemblyName">程序集名称</param>
        /// <returns></returns>
        public static T CreateInstance<T>(string fullName, string assemblyName)
        {
            string typeName = string.Format("{0},{1}", fullName, assemblyName);
            // With throwOnError and ignoreCase both true, an unknown type or assembly throws
            // instead of returning null, and the type name matches regardless of case. For
            // example, "A.B.Svc" and "MyAsm" become "A.B.Svc,MyAsm".
            Type set = Type.GetType(typeName, true, true);
            // Passing true for nonPublic lets a non-public parameterless constructor be used. A
            // type that is not a T throws InvalidCastException in the cast below.
            object instance = Activator.CreateInstance(set, true);
            return ((T)instance);
        }
        /// <summary>
        /// 创建实例( 支持分离形式【完整类名eg：IxbeNo.DIS.Core.Service.KingdeeService】，程序集名称，命名空间 )
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assemblyName">程序集名称</param>
        /// <param name="nameSpace">命名空间</param>
        /// <param name="className">类名称</param>
        /// <returns></returns>
        public static T CreateInstance<T>(string assemblyName, string nameSpace, string className)
        {
            try
            {
                string typeName = string.Format("{0}.{1}", nameSpace, className);
                // Assembly.CreateInstance matches case-sensitively and returns null when the type
                // is not found, so callers can receive null even when nothing throws.
                object ao = Assembly.Load(assemblyName).CreateInstance(typeName);
                return (T)ao;
            }
            catch
            {
                return default(T);
            }
        }
    }
}
