// Stand-in for the host platform: a dependency rule of a form, with the fields whose change raises it
// (the stand-in host runs the plug-in rules alone; these are kept to be read and removed).
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace Kingdee.BOS.Core.DependencyRules
{
    public class BOSRule
    {
        public List<DependencyField> DependencyFields { get; private set; } = new List<DependencyField>();
    }

    /// <summary>A field a rule depends on.</summary>
    public class DependencyField
    {
        public Field Field { get; set; }
    }
}
