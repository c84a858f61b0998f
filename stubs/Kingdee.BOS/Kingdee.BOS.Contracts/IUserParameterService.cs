// Stand-in for the host platform: user parameters (settings kept per user, or shared with user -1).
using System;

namespace Kingdee.BOS.Contracts
{
    public interface IUserParameterService
    {
        /// <summary>The parameter's value for the user, or the default given when none was saved.</summary>
        string Load(Context ctx, string parameterKey, long userId, string defaultValue);
        void Save(Context ctx, string parameterKey, long userId, string value);
        /// <summary>The user's saved parameter object of the form (of the parameter form's type); null when none was saved.</summary>
        Kingdee.BOS.Orm.DataEntity.DynamicObject Load(Context ctx, Kingdee.BOS.Core.Metadata.BusinessInfo paramInfo, long userId, string formId, string parameterKey);
    }
}
