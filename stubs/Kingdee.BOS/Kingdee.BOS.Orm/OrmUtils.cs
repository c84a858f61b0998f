// Stand-in for the host platform: ORM helpers.
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS.Orm
{
    public static class OrmUtils
    {
        /// <summary>The value of the object's primary key property (Id when its type names none).</summary>
        public static object GetPrimaryKeyValue(DynamicObject dataEntity)
        {
            var pk = dataEntity.DynamicObjectType.PrimaryKey;
            return dataEntity[pk == null ? "Id" : pk.Name];
        }

        /// <summary>The same; the second argument (the platform's own choice of key form) changes nothing here.</summary>
        public static object GetPrimaryKeyValue(DynamicObject dataEntity, bool throwOnNull)
        {
            return GetPrimaryKeyValue(dataEntity);
        }
    }
}
