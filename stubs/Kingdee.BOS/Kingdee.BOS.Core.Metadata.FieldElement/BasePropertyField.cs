// Stand-in for the host platform: a field showing a property of the base data another field of the
// row holds (its value follows that field's).
using System;

namespace Kingdee.BOS.Core.Metadata.FieldElement
{
    public class BasePropertyField : Field
    {
    }
}
