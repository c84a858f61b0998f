// Stand-in for the host platform: what a conversion hands its push business services: the bills
// it made, under their entities' keys.
namespace Kingdee.BOS.Core
{
    public class PushBusinessServiceArgs
    {
        public ExtendedDataEntitySet DataEntitySet { get; set; }
    }
}
