// Stand-in: a file-backed message queue provider for Mono's System.Messaging, which has no queue
// of its own. Mono's provider locator loads only the provider named
// "Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ", so this assembly
// takes that name and, lying in the program's folder, is found before Debian's RabbitMQ one.
// Each queue is a folder; each message a file in it, taken by the first reader that renames it.
// Web side and consumer share the queues through the folder, across processes. The folder is
// FILEQUEUE_ROOT, or ixbeno-filequeue under the temp folder.
using System;
using System.IO;
using Mono.Messaging;

namespace Mono.Messaging.RabbitMQ
{
    public class RabbitMQMessagingProvider : IMessagingProvider
    {
        internal static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("FILEQUEUE_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "ixbeno-filequeue") : root;
            }
        }

        internal static string Folder(QueueReference qRef)
        {
            string name = qRef.Queue;
            foreach (char c in new[] { '\\', '/', ':', '$' })
            {
                name = name.Replace(c, '_');
            }
            return Path.Combine(Root, name);
        }

        public bool Exists(QueueReference qRef)
        {
            return Directory.Exists(Folder(qRef));
        }

        public IMessageQueue CreateMessageQueue(QueueReference qRef, bool transactional)
        {
            string folder = Folder(qRef);
            Directory.CreateDirectory(folder);
            if (transactional)
            {
                File.WriteAllText(Path.Combine(folder, "transactional"), "");
            }
            return new FileMessageQueue(qRef);
        }

        public IMessageQueue GetMessageQueue(QueueReference qRef)
        {
            return new FileMessageQueue(qRef);
        }

        public IMessage CreateMessage()
        {
            return new MessageBase();
        }

        public void DeleteQueue(QueueReference qRef)
        {
            Directory.Delete(Folder(qRef), true);
        }

        public IMessageQueueTransaction CreateMessageQueueTransaction()
        {
            throw new NotSupportedException("the file queue has no transactions");
        }

        public IMessageQueue[] GetPublicQueues()
        {
            throw new NotSupportedException("the file queue has no public queues");
        }
    }
}
