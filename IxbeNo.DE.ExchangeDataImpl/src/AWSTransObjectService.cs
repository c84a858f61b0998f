using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using IxbeNo.DE.ExchangeData;
using ObjectStorage;

namespace IxbeNo.DE.ExchangeDataImpl
{
    /// <summary>
    /// 转储文件的对象存储：数据表以带架构的 XML 存入存储服务，读取时还原为数据表交给处理方法
    /// </summary>
    public class AWSTransObjectService : ITransObjectService
    {
        private readonly ObjectStore store;

        public AWSTransObjectService()
            : this(new ObjectStore())
        {
        }

        public AWSTransObjectService(ObjectStore store)
        {
            this.store = store;
        }

        public void UploadObject(string key, object obj)
        {
            DataTable table = obj as DataTable;
            if (table == null)
            {
                throw new ArgumentException("只能上传数据表：" + (obj == null ? "null" : obj.GetType().Name));
            }
            using (var ms = new MemoryStream())
            {
                table.WriteXml(ms, XmlWriteMode.WriteSchema);
                ms.Position = 0;
                store.Put(key, ms);
            }
        }

        public void ReadObject(string key, Action<object> streamHandler = null)
        {
            var table = new DataTable();
            using (Stream s = store.Get(key))
            {
                table.ReadXml(s);
            }
            if (streamHandler != null)
            {
                streamHandler(table);
            }
        }

        public void RemoveObject(string key)
        {
            store.Delete(key);
        }

        public void RemoveObject(List<string> keys)
        {
            foreach (string key in keys)
            {
                store.Delete(key);
            }
        }
    }
}
