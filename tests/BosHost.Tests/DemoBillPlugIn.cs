using System;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.Metadata;

namespace BosHost.Tests
{
    /// <summary>A bill plug-in on the product's CY bill base, as the product's bills are; it notes the
    /// state the form was bound in.</summary>
    public class DemoBillPlugIn : AbstractCYBillPlugIn
    {
        public static OperationStatus? BoundStatus;

        public override void AfterBindData(EventArgs e)
        {
            BoundStatus = View.OpenParameter.Status;
        }
    }
}
