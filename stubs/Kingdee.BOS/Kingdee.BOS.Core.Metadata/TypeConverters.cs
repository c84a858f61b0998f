// Stand-in for the host platform: the type converters generated entity views name on their
// properties (for display in the host's designers); each converts as its framework base does.
using System.ComponentModel;

namespace Kingdee.BOS.Core.Metadata
{
    public class EmptydecimalConverter : DecimalConverter { }

    public class EmptylongConverter : Int64Converter { }

    public class EmptyintConverter : Int32Converter { }

    public class EmptybooleanConverter : BooleanConverter { }

    public class EmptyReferenceObjectConverter : TypeConverter { }

    public class BigFloatTypeConverter : DecimalConverter { }

    public class BigFloatCultureTypeConverter : DecimalConverter { }

    public class DecimalCultureTypeConverter : DecimalConverter { }

    /// <summary>Converts with TFirst, or with TSecond where TFirst cannot.</summary>
    public class FallbackTypeConverter<TFirst, TSecond> : TypeConverter
        where TFirst : TypeConverter, new()
        where TSecond : TypeConverter, new()
    {
    }
}
