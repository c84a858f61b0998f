// Stand-in for the host platform: a registered user of the product's licence file.
using System;

namespace Kingdee.BOS.ProductModel
{
    public class RegUser
    {
        public string ProductInstanceID { get; set; }
    }
}
