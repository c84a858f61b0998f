/*
 * A thin wrapper over Newtonsoft.Json. Serialize writes every DateTime in one fixed pattern with
 * milliseconds. DeserializeObject parses JSON into the requested type and lets parse errors reach
 * the caller.
 */
using System;



namespace IxbeNo.DE.Utils

{

    /// <summary>

    /// JSON辅助类

    /// 序列化的时候用IsoDateTimeConverter规范化DateTime类型的输出格式

    /// </summary>

    public class JSONHelper

    {



        /// <summary>

        /// 将给定对象序列化成JSON字符串

        /// </summary>

        /// <param name="value"></param>

        /// <returns></returns>

        public static string Serialize(object value)

        {

            // Null input gives an empty string, not the JSON text null.
            if (value == null) { return string.Empty; }



            // The pattern has no offset or Z, so the zone is dropped: a value at 5:07:09.042 PM is
            // written with 17:07:09.042 after its date, whatever its Kind.
            var timeConverter = new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff" };

            return Newtonsoft.Json.JsonConvert.SerializeObject(value, timeConverter);

        }



        /// <summary>

        /// 将json字符串反序列化成指定的对象

        /// </summary>

        /// <typeparam name="T"></typeparam>

        /// <param name="json"></param>

        /// <returns></returns>

        public static T DeserializeObject<T>(string json)

        {

            try

            {

                // Malformed JSON throws a JsonException, which the catch passes on to the caller.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);



            }

            catch (Exception ex)

            {

                throw ex;

            }

        }

    }

}
