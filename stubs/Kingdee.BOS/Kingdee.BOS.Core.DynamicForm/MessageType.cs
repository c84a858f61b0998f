// Stand-in for the host platform: how a line of an operation's result is shown.
namespace Kingdee.BOS.Core.DynamicForm
{
    public enum MessageType
    {
        Normal = 0,
        Warning = 1,
        Error = 2,
        Simple = 3,
        InnerMsg = 4,
        KDMessageBox = 5
    }
}
