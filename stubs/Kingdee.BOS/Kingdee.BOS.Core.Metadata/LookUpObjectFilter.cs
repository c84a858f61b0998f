// Stand-in for the host platform: which base data forms to list as lookup objects.
using System;

namespace Kingdee.BOS.Core.Metadata
{
    public class LookUpObjectFilter
    {
        /// <summary>A condition on the platform's form table.</summary>
        public string Filter { get; set; }
        public bool IsAssistData { get; set; }
    }
}
