// Stand-in: one queue of the file-backed provider (see RabbitMQMessagingProvider). A message is
// written to a temporary name and renamed to <ticks>_<n>_<guid>.msg, so readers see it whole and
// in order; a reader takes it by renaming it away, which only one reader can do.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Messaging;

namespace Mono.Messaging.RabbitMQ
{
    /// <summary>
    /// Keeps a queue as a folder of files. Send writes a message's label, body type, correlation
    /// id, app-specific value, send time and body with a BinaryWriter. Take polls every 50 ms for
    /// the name-ordered oldest .msg file, claims it by renaming it, reads the fields back in the
    /// same order and deletes it. Transactional only reports whether a file named transactional
    /// sits in the folder.
    /// </summary>
    public class FileMessageQueue : MessageQueueBase, IMessageQueue
    {
        private static int counter;
        private QueueReference qRef;

        public FileMessageQueue(QueueReference qRef)
        {
            this.qRef = qRef;
        }

        protected override IMessageQueue Queue { get { return this; } }

        private string Folder { get { return RabbitMQMessagingProvider.Folder(qRef); } }

        public QueueReference QRef { get { return qRef; } set { qRef = value; } }

        public bool Transactional { get { return File.Exists(Path.Combine(Folder, "transactional")); } }

        public void Send(IMessage message)
        {
            if (!Directory.Exists(Folder))
            {
                throw new MonoMessagingException("Queue does not exist: " + qRef);
            }
            byte[] body = new byte[0];
            if (message.BodyStream != null)
            {
                message.BodyStream.Position = 0;
                MemoryStream ms = new MemoryStream();
                message.BodyStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string name = string.Format("{0:D19}_{1:D10}_{2:N}", DateTime.UtcNow.Ticks, Interlocked.Increment(ref counter), Guid.NewGuid());
            string tmp = Path.Combine(Folder, name + ".tmp");
            using (BinaryWriter w = new BinaryWriter(File.Create(tmp)))
            {
                w.Write(message.Label ?? "");
                w.Write(message.BodyType);
                w.Write(message.CorrelationId ?? "");
                w.Write(message.AppSpecific);
                w.Write(DateTime.Now.ToBinary());
                w.Write(body.Length);
                w.Write(body);
            }
            File.Move(tmp, Path.Combine(Folder, name + ".msg"));
        }

        /// <summary>
        /// The transaction is ignored, so the message is on disk at once. A transactional send in
        /// System.Messaging stays unseen until commit.
        /// </summary>
        public void Send(IMessage message, IMessageQueueTransaction transaction) { Send(message); }

        public void Send(IMessage message, MessageQueueTransactionType transactionType) { Send(message); }

        /// <summary>
        /// Takes the oldest message, waiting up to timeout (forever for InfiniteTimeout); none in
        /// time gives null, which System.Messaging reports as a MessageQueueException.
        /// </summary>
        private IMessage Take(TimeSpan timeout)
        {
            DateTime until = timeout == MessagingProviderLocator.InfiniteTimeout || timeout.TotalMilliseconds < 0
                ? DateTime.MaxValue : DateTime.Now + timeout;
            while (true)
            {
                if (Directory.Exists(Folder))
                {
                    foreach (string file in Directory.GetFiles(Folder, "*.msg").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        string taken = file + "." + Guid.NewGuid().ToString("N");
                        try
                        {
                            File.Move(file, taken);
                            IMessage message = Read(taken, Path.GetFileNameWithoutExtension(file));
                            File.Delete(taken);
                            return message;
                        }
                        catch (IOException)
                        {
                            // another reader took it first
                        }
                    }
                }
                if (DateTime.Now >= until)
                {
                    return null;
                }
                Thread.Sleep(50);
            }
        }

        private IMessage Read(string file, string id)
        {
            MessageBase message = new MessageBase();
            using (BinaryReader r = new BinaryReader(File.OpenRead(file)))
            {
                message.Label = r.ReadString();
                message.BodyType = r.ReadInt32();
                message.CorrelationId = r.ReadString();
                message.AppSpecific = r.ReadInt32();
                DateTime sent = DateTime.FromBinary(r.ReadInt64());
                message.BodyStream = new MemoryStream(r.ReadBytes(r.ReadInt32()));
                message.SetDeliveryInfo(Acknowledgment.None, DateTime.Now, this, id, MessageType.Normal, new byte[0], 0, sent, Environment.MachineName, null);
            }
            return message;
        }

        public IMessage Receive() { return Take(MessagingProviderLocator.InfiniteTimeout); }
        public IMessage Receive(TimeSpan timeout) { return Take(timeout); }
        /// <summary>
        /// The transaction is ignored here too, so a message taken is gone even if the transaction
        /// aborts, unlike System.Messaging, which returns it to the queue.
        /// </summary>
        public IMessage Receive(IMessageQueueTransaction transaction) { return Receive(); }
        public IMessage Receive(TimeSpan timeout, IMessageQueueTransaction transaction) { return Receive(timeout); }
        public IMessage Receive(MessageQueueTransactionType transactionType) { return Receive(); }
        public IMessage Receive(TimeSpan timeout, MessageQueueTransactionType transactionType) { return Receive(timeout); }
        public void Close() { }

        // Not used by the exchange: answered with NotSupportedException.
        private static NotSupportedException No() { return new NotSupportedException("file queue"); }
        public bool Authenticate { get { return false; } set { throw No(); } }
        public short BasePriority { get { return 0; } set { throw No(); } }
        public bool CanRead { get { return true; } }
        public bool CanWrite { get { return true; } }
        public Guid Category { get { return Guid.Empty; } set { throw No(); } }
        public DateTime CreateTime { get { return Directory.GetCreationTime(Folder); } }
        public bool DenySharedReceive { get { return false; } set { throw No(); } }
        public EncryptionRequired EncryptionRequired { get { return EncryptionRequired.None; } set { throw No(); } }
        public Guid Id { get { return Guid.Empty; } }
        public DateTime LastModifyTime { get { return Directory.GetLastWriteTime(Folder); } }
        public long MaximumJournalSize { get { return long.MaxValue; } set { throw No(); } }
        public long MaximumQueueSize { get { return long.MaxValue; } set { throw No(); } }
        public IntPtr ReadHandle { get { throw No(); } }
        public ISynchronizeInvoke SynchronizingObject { get { return null; } set { throw No(); } }
        public bool UseJournalQueue { get { return false; } set { throw No(); } }
        public IntPtr WriteHandle { get { throw No(); } }
        /// <summary>
        /// Peek throws here, whereas System.Messaging's Peek returns the next message and leaves it
        /// in the queue.
        /// </summary>
        public IMessage Peek() { throw No(); }
        public IMessage Peek(TimeSpan timeout) { throw No(); }
        public void Purge() { throw No(); }
        public IMessage PeekById(string id) { throw No(); }
        public IMessage PeekById(string id, TimeSpan timeout) { throw No(); }
        public IMessage PeekByCorrelationId(string correlationId) { throw No(); }
        public IMessage PeekByCorrelationId(string correlationId, TimeSpan timeout) { throw No(); }
        public IMessage ReceiveById(string id) { throw No(); }
        public IMessage ReceiveById(string id, TimeSpan timeout) { throw No(); }
        public IMessage ReceiveById(string id, IMessageQueueTransaction transaction) { throw No(); }
        public IMessage ReceiveById(string id, MessageQueueTransactionType transactionType) { throw No(); }
        public IMessage ReceiveById(string id, TimeSpan timeout, IMessageQueueTransaction transaction) { throw No(); }
        public IMessage ReceiveById(string id, TimeSpan timeout, MessageQueueTransactionType transactionType) { throw No(); }
        public IMessage ReceiveByCorrelationId(string correlationId) { throw No(); }
        public IMessage ReceiveByCorrelationId(string correlationId, TimeSpan timeout) { throw No(); }
        public IMessage ReceiveByCorrelationId(string correlationId, IMessageQueueTransaction transaction) { throw No(); }
        public IMessage ReceiveByCorrelationId(string correlationId, MessageQueueTransactionType transactionType) { throw No(); }
        public IMessage ReceiveByCorrelationId(string correlationId, TimeSpan timeout, IMessageQueueTransaction transaction) { throw No(); }
        public IMessage ReceiveByCorrelationId(string correlationId, TimeSpan timeout, MessageQueueTransactionType transactionType) { throw No(); }
        public IMessageEnumerator GetMessageEnumerator() { throw No(); }
    }
}
