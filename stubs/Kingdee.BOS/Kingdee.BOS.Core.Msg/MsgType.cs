// Stand-in for the host platform: the kind of a message-centre message.
namespace Kingdee.BOS.Core.Msg
{
    public enum MsgType
    {
        Task = 1,
        CommonMessage = 0
    }
}
