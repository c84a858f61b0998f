/*
 * Maps between enum members and the text of their DescriptionAttribute through reflection. One
 * direction finds the member name for a value and reads its attribute. The other scans the fields
 * of an enum type for a matching description. Neither throws when nothing matches: they return ""
 * or default(T).
 */
using System;


using System.Reflection;



using System.ComponentModel;



namespace IxbeNo.DE.Utils

{
    /// <summary>

    /// 枚举助手类，用于专门处理枚举类型

    /// </summary>

    public class EnumHelper

    {

        /// <summary>

        /// 根据枚举的成员获取其上Description特性的描述，若enum未定义该特性则返回空

        /// </summary>

        /// <param name="type">需要获取描述的枚举类型</param>

        /// <param name="value">需要获取描述的枚举值</param>

        /// <returns></returns>

        public static string GetDescriptionByValue(Type type, object value)

        {

            // Enum.GetName returns null when the value matches no declared member, for example a
            // cast integer outside the enum, and the empty check below turns that into "".
            string name = Enum.GetName(type, value);



            if (string.IsNullOrEmpty(name)) { return ""; }

            else

            {

                var field = type.GetField(name);



                var fd = (DescriptionAttribute)field.GetCustomAttribute(typeof(DescriptionAttribute), false);



                if (fd == null) { return ""; }



                return fd.Description;

            }

        }



        /// <summary>

        /// 根据枚举的Description描述获取枚举值

        /// </summary>

        /// <typeparam name="T">需要遍历的枚举类型</typeparam>

        /// <param name="description">枚举的Description特性的值</param>

        /// <returns></returns>

        public static T GetValueByDescription<T>(string description)

        {

            Type type = typeof(T);



            // GetFields with no flags returns the public static members and also the instance
            // value__ field; value__ has no Description, so only real members can match, and
            // GetValue(null) reads the static member's value.
            foreach (var field in type.GetFields())

            {

                var attribute = (DescriptionAttribute)field.GetCustomAttribute(typeof(DescriptionAttribute), false);

                // The comparison uses string ==, which is ordinal and case-sensitive, so the text
                // must match the attribute exactly.
                if (attribute != null && attribute.Description == description)

                    return (T)field.GetValue(null);

            }

            // With no match the result is default(T), which for an enum is the value 0, whether or
            // not a member with that value is declared.
            return default(T);

        }

    }

}
