// Stand-in for the host platform: raised so an operation plug-in adds its validators.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class AddValidatorsEventArgs : EventArgs
    {
        public List<Kingdee.BOS.Core.Validation.AbstractValidator> Validators { get; set; }
        public DynamicObject[] DataEntities { get; set; }
    }
}
