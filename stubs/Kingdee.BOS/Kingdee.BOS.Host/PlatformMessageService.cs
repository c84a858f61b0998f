// Stand-in for the host platform: the message centre. It delivers nothing to any user: it keeps the
// messages it was asked to send, so a caller can read them.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Msg;

namespace Kingdee.BOS.Host
{
    public class PlatformMessageService : ISMSService
    {
        private static readonly List<MessageSend> sent = new List<MessageSend>();

        /// <summary>The messages sent in this process, oldest first.</summary>
        public static List<MessageSend> Sent { get { lock (sent) return new List<MessageSend>(sent); } }

        private static readonly List<KeyValuePair<string, string>> sentSMS = new List<KeyValuePair<string, string>>();

        /// <summary>The text messages sent in this process, oldest first: mobile number and text.</summary>
        public static List<KeyValuePair<string, string>> SentSMS { get { lock (sentSMS) return new List<KeyValuePair<string, string>>(sentSMS); } }

        public void SendSMS(Context ctx, List<string> mobiles, string content)
        {
            lock (sentSMS)
            {
                foreach (string mobile in mobiles) sentSMS.Add(new KeyValuePair<string, string>(mobile, content));
            }
        }

        public bool SendMessage(Context ctx, MessageSend message, bool isSendNow)
        {
            lock (sent) sent.Add(message);
            return true;
        }
    }
}
