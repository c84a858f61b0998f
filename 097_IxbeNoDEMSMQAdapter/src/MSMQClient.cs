/*
 * Wraps a private MSMQ queue, either on the local machine or reached by a direct TCP format name,
 * sending and receiving objects inside a MessageData envelope. Send stores the compression type
 * beside the payload, and ReceiveAndRemove reads it back to decide whether to decompress and
 * deserialize through CompressHelper. MessageCount reads a lazily created performance counter for
 * the same queue. Create works only on local private queues and is independent of the queue opened
 * in the constructor. Dispose closes the queue and clears the field, so a second call does
 * nothing.
 */
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.MSMQAdapter
{
    public class MSMQClient
    {
        /// <summary>
        /// MSMQ消息队列
        /// </summary>
        private System.Messaging.MessageQueue _msmq;

        /// <summary>
        /// 获取队列中消息个数
        /// </summary>
        public int MessageCount
        {
            get
            {
                try
                {
                    // Double-checked creation so concurrent readers build the counter only once.
                    if (objCounter == null)
                    {
                        lock (this)
                        {
                            if (objCounter == null)
                            {
                                // The counter instance is the format name minus its direct prefix,
                                // so "DIRECT=OS:host\private$\orders" becomes
                                // "host\private$\orders".
                                objCounter = new System.Diagnostics.PerformanceCounter("MSMQ Queue", "Messages in Queue", _msmq.FormatName.Replace("DIRECT=OS:", "").Replace("DIRECT=TCP:", ""));
                            }
                        }
                    }
                    return (int)objCounter.NextValue();
                }
                catch (Exception ex)
                {
                    IxbeNo.DE.Utils.LogHelper.WriteErrorEx(this.GetType().Name, ex); 
                    // Any failure, such as a missing counter category or a non-direct format name,
                    // is logged and reported as -1 rather than thrown.
                    return -1;
                }
            }
        }

        /// <summary>
        /// 创建队列
        /// </summary>
        /// <param name="transactional">事务消息队列返回TRUE,非事务消息队列返回FALSE</param>
        /// <param name="MSMQName"> mq名称</param>
        /// <returns></returns>
        public bool Create(bool transactional, string MSMQName)
        {
            // A null MSMQName falls back to the literal "MSMQName", the same default the
            // constructor uses, so both refer to the same queue.
            if (System.Messaging.MessageQueue.Exists(".\\private$\\" + (MSMQName ?? "MSMQName")))
            {
                return true;
            }
            System.Messaging.MessageQueue msmqCreated = null;
            if ((msmqCreated = System.Messaging.MessageQueue.Create(".\\private$\\" + (MSMQName ?? "MSMQName"), transactional)) != null)
            {
                // Grants write access to the Everyone group on newly created queues only; existing
                // queues keep their permissions.
                msmqCreated.SetPermissions("Everyone", System.Messaging.MessageQueueAccessRights.GenericWrite);
                return true;
            }
            return false;
        }

        public MSMQClient(bool isLocalComputer, string tcpAddress, string MSMQName)
        {           
            string mqFullName;

            // A local name is a path, while a remote one must use a direct TCP format name, which
            // MSMQ needs to reach a remote private queue.
            if (isLocalComputer)
                mqFullName = ".\\private$\\" + (MSMQName ?? "MSMQName");
            else
                mqFullName = "FormatName:DIRECT=TCP:" + tcpAddress + "\\private$\\" + (MSMQName ?? "MSMQName");
  
            _msmq = new System.Messaging.MessageQueue( mqFullName);
        }             

        public void Send(object message, string compresstype = "")
        {
            MessageData mqMessage = new MessageData();
            mqMessage.Compresstype = compresstype;
            // With a compression type the payload becomes a byte array of serialized, compressed
            // data; otherwise the object is stored as is.
            if (!string.IsNullOrEmpty(compresstype))
            {              
                mqMessage.Data = IxbeNo.DE.MSMQAdapter.CompressHelper.Compress(message, compresstype);
            }
            else
            {
                mqMessage.Data = message;
            }
            // The envelope itself is serialized again by BinaryMessageFormatter, which
            // ReceiveAndRemove undoes by reading BodyStream directly.
            _msmq.Send(new System.Messaging.Message(mqMessage, new System.Messaging.BinaryMessageFormatter()));
        }

        public object ReceiveAndRemove(TimeSpan? timeSpan = null)
        {
            _msmq.Formatter = new System.Messaging.BinaryMessageFormatter();
            System.Messaging.Message msg = null;           
            try
            {
                // Without a timeout Receive blocks until a message arrives; with one, a timeout
                // surfaces as a MessageQueueException, which the catch rethrows to the caller.
                if (!timeSpan.HasValue)
                {
                    msg = _msmq.Receive();
                }
                else
                {
                    msg =_msmq.Receive(timeSpan.Value);
                }               
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            if (msg != null)
            {
               // The body is deserialized through QueueBinder, so an uncompressed Data of any type
               // other than string or byte[] makes this throw; a body that is not a MessageData
               // gives null.
               var mqMessage = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new CompressHelper.QueueBinder() }.Deserialize(msg.BodyStream) as MessageData;
               if (mqMessage != null)
               {                 
                   if (!string.IsNullOrEmpty(mqMessage.Compresstype))
                   {                    
                       // Decompress returns unrecognised types unchanged, so a type such as "br"
                       // is passed straight to BytesToObject, which matches how Compress left the
                       // data.
                       return CompressHelper.BytesToObject(CompressHelper.Decompress(mqMessage.Data as byte[], mqMessage.Compresstype));
                   }
                   else
                   {
                       return mqMessage.Data;
                   }
               }
            }
            return null;
        }  

        /// <summary>
        /// Envelope stored on the queue; Compresstype is empty for raw payloads and otherwise names
        /// the algorithm applied to Data.
        /// </summary>
        [Serializable]
        public class MessageData
        {
            /// <summary>
            /// 压缩类型
            /// </summary>
            public string Compresstype { get; set; }
            /// <summary>
            /// 数据
            /// </summary>
            public object Data { get; set; }

        }

        /// <summary>
        /// Created on first read of MessageCount and reused by later reads.
        /// </summary>
        private System.Diagnostics.PerformanceCounter objCounter  ;
        public void Dispose()
        {
            // The null check and reset make repeated calls harmless, but any later Send or Receive
            // on this instance will fail on the null queue.
            if (_msmq!=null)
            {
                _msmq.Close();
                _msmq.Dispose();
                _msmq = null;
            }
        }
    }
}
