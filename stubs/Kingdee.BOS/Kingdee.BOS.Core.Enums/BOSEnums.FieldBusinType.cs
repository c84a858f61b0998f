// Stand-in for the host platform: the kinds of object a base data field looks up.
namespace Kingdee.BOS.Core.Enums
{
    public partial class BOSEnums
    {
        public enum Enu_FieldBusinType
        {
            /// <summary>A base data form (the stand-in's only kind: every base data field of a form description).</summary>
            BD_B_BASEDATA = 1
        }
    }
}
