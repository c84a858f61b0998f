// Stand-in for the host platform: the type of an entity, as handed to queries that build entities.
namespace Kingdee.BOS.Orm.Metadata.DataEntity
{
    public interface IDataEntityType
    {
        string Name { get; }
    }
}
