// Stand-in for the host platform: description and category of a generated entity property, as
// shown by the host's designers.
using System.ComponentModel;

namespace Kingdee.BOS
{
    public class SRDescriptionAttribute : DescriptionAttribute
    {
        public SRDescriptionAttribute(string description) : base(description) { }
    }

    public class SRCategoryAttribute : CategoryAttribute
    {
        public SRCategoryAttribute(string category) : base(category) { }
    }
}
