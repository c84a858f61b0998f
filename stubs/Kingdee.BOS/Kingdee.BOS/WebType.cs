// Stand-in for the host platform: the kind of client a session works in.
namespace Kingdee.BOS
{
    public enum WebType
    {
        Web = 0,
        BusinessWeb = 1
    }
}
