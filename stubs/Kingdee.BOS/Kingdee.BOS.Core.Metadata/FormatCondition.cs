// Stand-in for the host platform: how a grid row or cell is shown (its colours).
using System;

namespace Kingdee.BOS.Core.Metadata
{
    [Serializable]
    public class FormatCondition
    {
        public string BackColor { get; set; }
        public string ForeColor { get; set; }
        /// <summary>The format applies to the whole row (else to the cell).</summary>
        public bool ApplayRow { get; set; }
    }
}
