// Stand-in for the host platform: what ties the platform's XML data format to a form's entity
// types, with the culture values are read in.
using System;
using System.Globalization;

namespace Kingdee.BOS.Serialization
{
    public abstract class DcxmlBinder
    {
        public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;

        /// <summary>The type new objects are made of.</summary>
        public abstract Kingdee.BOS.Orm.Metadata.DataEntity.DynamicObjectType RootType { get; }
    }
}
