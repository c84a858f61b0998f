// Stand-in for the host platform: a message-centre message to send (sender, title, content, the
// bill it is about and its receivers), a view over its DynamicObject.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Msg
{
    [Serializable]
    public class MessageSend : DynamicObjectView
    {
        public static readonly DynamicObjectType MessageSendType = new DynamicObjectType("MessageSend");
        public static readonly DynamicObjectType ReceiverEntityType = new DynamicObjectType("MessageReceiver");

        public MessageSend(DynamicObject dataEntity) : base(dataEntity)
        {
            Receivers = new List<ReceiverEntity>();
        }

        public static explicit operator MessageSend(DynamicObject obj)
        {
            return obj == null ? null : new MessageSend(obj);
        }

        public string Title { get { return (string)DataEntity["Title"]; } set { DataEntity["Title"] = value; } }
        public string Content { get { return (string)DataEntity["Content"]; } set { DataEntity["Content"] = value; } }
        public DateTime CreateTime { get { return (DateTime)DataEntity["CreateTime"]; } set { DataEntity["CreateTime"] = value; } }
        public MsgType MsgType { get { return (MsgType)DataEntity["MsgType"]; } set { DataEntity["MsgType"] = value; } }
        public long SenderId { get { return Convert.ToInt64(DataEntity["SenderId"]); } set { DataEntity["SenderId"] = value; } }
        public string KeyValue { get { return (string)DataEntity["KeyValue"]; } set { DataEntity["KeyValue"] = value; } }
        public string ObjectTypeId { get { return (string)DataEntity["ObjectTypeId"]; } set { DataEntity["ObjectTypeId"] = value; } }
        public string ReceiversDisp { get { return (string)DataEntity["ReceiversDisp"]; } set { DataEntity["ReceiversDisp"] = value; } }
        public List<ReceiverEntity> Receivers { get; private set; }

        [Serializable]
        public class ReceiverEntity : DynamicObjectView
        {
            public ReceiverEntity(DynamicObject dataEntity) : base(dataEntity) { }

            public static explicit operator ReceiverEntity(DynamicObject obj)
            {
                return obj == null ? null : new ReceiverEntity(obj);
            }

            public MsgUser Receiver { get; set; }
            public MessageSend MessageSend { get; set; }
        }
    }
}
