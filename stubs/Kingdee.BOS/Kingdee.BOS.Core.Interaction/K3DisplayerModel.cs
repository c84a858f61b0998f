// Stand-in for the host platform: the model of the message list form a prompt shows: its title,
// options (form variables such as _FormTitle_), the lines and the captions of its two buttons.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm;

namespace Kingdee.BOS.Core.Interaction
{
    public class K3DisplayerModel
    {
        private readonly List<string> messages = new List<string>();

        public static K3DisplayerModel Create(Context ctx, string title)
        {
            return new K3DisplayerModel { Title = title };
        }

        public string Title { get; private set; }
        public OperateOption Option { get; } = OperateOption.Create();
        public K3DisplayerButton OKButton { get; } = new K3DisplayerButton();
        public K3DisplayerButton CancelButton { get; } = new K3DisplayerButton();
        public string[] Messages { get { return messages.ToArray(); } }

        public void AddMessage(string message)
        {
            messages.Add(message);
        }
    }

    public class K3DisplayerButton
    {
        public LocaleValue Caption { get; set; }
        public bool Visible { get; set; }
    }
}
