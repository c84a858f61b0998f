// Stand-in for the host platform: a field a query selects: its key and its column.
namespace Kingdee.BOS.Core.Metadata.QueryElement
{
    public class SelectField
    {
        public string Key { get; set; }
        public string FieldName { get; set; }
        public LocaleValue Caption { get; set; }

        /// <summary>The select item: the column under the field's key.</summary>
        public string GetSelectFieldName()
        {
            return GetSelectFieldName(Key);
        }

        /// <summary>The select item: the column under the alias given.</summary>
        public string GetSelectFieldName(string alias)
        {
            return FieldName + " AS " + alias;
        }
    }
}
