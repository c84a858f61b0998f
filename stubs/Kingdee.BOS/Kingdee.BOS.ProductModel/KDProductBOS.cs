// Stand-in for the host platform: the platform part of the installed product.
using System;

namespace Kingdee.BOS.ProductModel
{
    public class KDProductBOS
    {
        public bool IsDemoVersion { get { return true; } }

        /// <summary>A demo is not an official (registered) licence.</summary>
        public bool IsOfficialLic { get { return false; } }

        /// <summary>The registered product's name: a demo has none.</summary>
        public string ProductName { get { return string.Empty; } }
    }
}
