// Stand-in for the host platform: the sub kinds of a form's model type.
namespace Kingdee.BOS.Core.Enums
{
    public partial class BOSEnums
    {
        public enum Enu_ModelTypeSub
        {
            None = 0, SysReport = 1, SysTreeReport = 2, MoveReport = 3, SQLReport = 4
        }
    }
}
