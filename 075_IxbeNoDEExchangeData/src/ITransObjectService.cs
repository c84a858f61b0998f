/*
 * Declares a key-addressed object store where objects are uploaded under a string key, read back
 * through an optional callback, and removed one key or a list of keys at a time.
 */
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.ExchangeData
{

    /// <summary>
    /// 对象传输接口
    /// </summary>
    public interface ITransObjectService
    {
        void UploadObject(string key, object obj);
        void ReadObject(string key, Action<object> streamHandler = null);
        void RemoveObject(string key);
        void RemoveObject(List<string> keys);
    }
}
