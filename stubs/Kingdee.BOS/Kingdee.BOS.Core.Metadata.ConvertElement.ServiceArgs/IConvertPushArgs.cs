// Stand-in for the host platform: what a push is asked (PushArgs), as the conversion service takes it.
namespace Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs
{
    public interface IConvertPushArgs
    {
    }
}
