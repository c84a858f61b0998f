// Stand-in for the host platform: checks on an entity's properties.
namespace Kingdee.BOS.Orm.DataEntity
{
    public static class DynamicObjectUtils
    {
        /// <summary>Whether the entity's type has the property.</summary>
        public static bool Contains(DynamicObject obj, string propertyName)
        {
            return obj != null && obj.DynamicObjectType.Properties.Contains(propertyName);
        }
    }
}
