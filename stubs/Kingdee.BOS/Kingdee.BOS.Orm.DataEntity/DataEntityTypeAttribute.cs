// Stand-in for the host platform: maps an entity type onto its table (Alias); put on a generated
// view class it names the business object the view belongs to.
namespace Kingdee.BOS.Orm.DataEntity
{
    public class DataEntityTypeAttribute : MetadataAttributeBase
    {
        public DataEntityTypeAttribute()
        {
        }

        public DataEntityTypeAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
