/*
 * Takes a request naming an organization, a bill and a notice kind, and sends one task message
 * about that bill to every user linked to the organization through the platform SMS service. The
 * JSON entry point parses the fields and calls the typed overload. That overload picks a form id,
 * title and text for the kind and passes them to SendMessage. SendMessage loads the organization's
 * users, adds one receiver per user and joins their names for display. The ctx field is set before
 * GetReceivers runs, because GetReceivers reads it instead of taking a parameter.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Msg;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;
using System;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Common
{
    public class MessageCenterService
    {
        /// <summary>
        /// Assigned by HandleMessage and SendMessage on each call; GetReceivers reads it to run its
        /// query.
        /// </summary>
        private Context ctx;

        /// <summary>
        /// 处理消息请求
        /// </summary>
        public JSONObject HandleMessage(Context ctx, string posData)
        {
            // posData is expected to carry orgId, billId, billNo and msgType.
            JSONObject obj = JSONObject.Parse(posData);

            long orgId = Convert.ToInt64(obj.Get("orgId"));
            string billId = obj.Get("billId").ToString();
            string billNo = obj.Get("billNo").ToString();
            // The number is cast straight to DEMsgType, so a msgType of 2 becomes SQDTK; a number
            // with no named member is still cast.
            var msgType = (DEMsgType)Convert.ToInt16(obj.Get("msgType"));

            var result = HandleMessage(ctx, orgId, billId, billNo, msgType);
            var returnValue = new JSONObject();
            // The send result is keyed by the bill id, e.g. {"100012": true}.
            returnValue.Add(billId, result);

            return returnValue;
        }

        public bool HandleMessage(Context ctx, long orgId, string billId, string billNo, DEMsgType msgType)
        {
            this.ctx = ctx;
            string title = string.Empty;
            string content = string.Empty;
            string formId = string.Empty;
            // A kind not listed here leaves formId, title and content as empty strings, and the
            // message is still sent.
            switch (msgType)
            {
                case DEMsgType.SQDTK:
                    formId = "DE_SCMS_ApplyGools";
                    title = "订货单退款提示";
                    content = string.Format("订货单{0}退款成功", billNo);
                    break;

                case DEMsgType.THDTK:
                    formId = "DE_SCMS_DRB";
                    title = "退货单退款提示";
                    content = string.Format("退货单{0}退款成功", billNo);
                    break;

                case DEMsgType.ZDSCMS:
                    formId = "DE_SCMS_ALLOTRECEIPT";
                    title = "收货单生成提示";
                    content = string.Format("有待确认的收货单{0}，请及时确认！", billNo);
                    break;
            }

            // The current user is the sender, and the local time is the creation time.
            return SendMessage(ctx, formId, billId, title, content, DateTime.Now, ctx.UserId, orgId);
        }

        /// <summary>
        /// 发送组织所有人消息
        /// </summary>
        public bool SendMessage(Context ctx, string formId, string billId, string title, string content, DateTime dateNow, long senderId, long orgId, MsgType msgType = MsgType.Task)
        {
            bool result = false;
            this.ctx = ctx;
            // The message is a typed view over a new DynamicObject of the platform's message-send
            // type.
            MessageSend messageSend = (MessageSend)new DynamicObject(MessageSend.MessageSendType);
            messageSend.Content = content;
            messageSend.CreateTime = dateNow;
            messageSend.MsgType = msgType;
            messageSend.SenderId = senderId;
            messageSend.Title = title;
            // KeyValue and ObjectTypeId tie the message to the bill and its form.
            messageSend.KeyValue = billId;
            messageSend.ObjectTypeId = formId;

            StringBuilder receiverNames = new StringBuilder();

            // One receiver is added per returned row; with no rows the message has no receivers
            // and ReceiversDisp stays empty.
            DynamicObjectCollection receivers = GetReceivers(orgId);
            foreach (DynamicObject receiver in receivers)
            {
                messageSend.Receivers.Add(GetMessageReveivers(messageSend, receiver, receiverNames));
            }

            // For users A and B this gives "A、B".
            messageSend.ReceiversDisp = receiverNames.ToString();

            try
            {
                // Any exception from the send is logged and reported as false.
                result = Kingdee.BOS.App.ServiceHelper.GetService<ISMSService>().SendMessage(ctx, messageSend, true);
            }
            catch (Exception ex)
            {
                Logger.Error("JALMEREN", "MessageCenterService", ex);
                result = false;
            }

            return result;
        }
        /// <summary>
        /// 获取消息接收者
        /// </summary>
        private DynamicObjectCollection GetReceivers(long orgId)
        {
            // DISTINCT keeps a user once even when several user-organization rows match the same
            // organization.
            string sql = string.Format(
                @"SELECT DISTINCT TU.FUSERID,TU.FNAME 
                FROM T_SEC_USER TU
                INNER JOIN T_SEC_USERORG TUO ON TUO.FUSERID = TU.FUSERID
                WHERE TUO.FORGID = {0} ", orgId);
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        private MessageSend.ReceiverEntity GetMessageReveivers(MessageSend message, DynamicObject objReveiver, StringBuilder sBuilder)
        {
            // Builds a receiver whose MsgUser takes its Id and Name from the FUSERID and FNAME
            // columns, and appends the name to the shared list.
            MessageSend.ReceiverEntity messageReceiverEntity = (MessageSend.ReceiverEntity)new DynamicObject(MessageSend.ReceiverEntityType);
            DynamicObject obj = new DynamicObject(MsgUser.UserType);
            obj["Id"] = objReveiver["FUSERID"];
            obj["Name"] = objReveiver["FNAME"];

            // The separator goes only between names, so there is none before the first.
            if (sBuilder.Length > 0)
            {
                sBuilder.Append("、");
            }

            sBuilder.Append(objReveiver["FNAME"].ToString());

            messageReceiverEntity.Receiver = (MsgUser)obj;
            // Links the receiver back to the message that owns it.
            messageReceiverEntity.MessageSend = message;
            return messageReceiverEntity;
        }
    }

    /// <summary>
    /// THDTK is 1, SQDTK 2 and ZDSCMS 3; the msgType number in a request must match these values.
    /// </summary>
    public enum DEMsgType
    {
        THDTK = 1,
        SQDTK,
        ZDSCMS
    }
}
