// Stand-in for the host platform: a registered product's version, read from its name (the first
// "major.minor" number in it, 0 when there is none).
using System.Globalization;
using System.Text.RegularExpressions;

namespace Kingdee.BOS.Security
{
    public class ProductVersion
    {
        public double Version { get; private set; }

        public static ProductVersion GetVersion(string productName)
        {
            Match m = Regex.Match(productName ?? string.Empty, @"\d+(\.\d+)?");
            return new ProductVersion { Version = m.Success ? double.Parse(m.Value, CultureInfo.InvariantCulture) : 0 };
        }
    }
}
