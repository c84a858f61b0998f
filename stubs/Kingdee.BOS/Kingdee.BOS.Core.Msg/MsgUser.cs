// Stand-in for the host platform: a user as the message centre names one (Id, Name), a view over its
// DynamicObject.
using System;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace Kingdee.BOS.Core.Msg
{
    [Serializable]
    public class MsgUser : DynamicObjectView
    {
        public static readonly DynamicObjectType UserType = new DynamicObjectType("MsgUser");

        public MsgUser(DynamicObject dataEntity) : base(dataEntity) { }

        public static explicit operator MsgUser(DynamicObject obj)
        {
            return obj == null ? null : new MsgUser(obj);
        }

        public long Id { get { return Convert.ToInt64(DataEntity["Id"]); } }
    }
}
