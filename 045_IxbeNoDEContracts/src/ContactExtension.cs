/*
 * Newtonsoft.Json helpers for posted data. GetValue reads one property and rethrows any failure
 * with the key in front of the message. Warp wraps any object, null included, in a one-element
 * list. HandleToken turns an object or JSON text into a token and feeds it, or each array element,
 * to a callback.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System;

namespace IxbeNo.DE.Contracts
{
    public static class ContactExtension
    {
        /// <summary>
        /// 安全获取指定属性
        /// </summary>
        public static T GetValue<T>(this JToken token, string attrKey)
        {
            try
            {
                T value = token.Value<T>(attrKey);
                return value;
            }
            catch (Exception ex)
            {
                // Only the message carries over: a failed "qty" read reports "qty: " followed by
                // the original text.
                throw new Exception(attrKey + ": " + ex.Message);
            }
        }

        /// <summary>
        /// 对象封装成List对象
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static List<object> Warp(this object obj)
        {
            List<object> list = new List<object>();
            list.Add(obj);
            return list;
        }

        /// <summary>
        /// 处理提交的数据：对象（或 JSON 文本）交给 action 一次，数组则每个元素一次；null 不处理
        /// </summary>
        public static void HandleToken(this object obj, Action<JToken> action)
        {
            if (obj == null)
                return;
            JToken token = obj as JToken;
            if (token == null)
                token = obj is string ? JToken.Parse((string)obj) : JToken.FromObject(obj);
            // An empty array means the callback never runs, while a JSON string such as "[1,2]" is
            // parsed into an array and runs it twice.
            if (token.Type == JTokenType.Array)
            {
                foreach (JToken item in token)
                    action(item);
            }
            else
            {
                action(token);
            }
        }

    }
}
