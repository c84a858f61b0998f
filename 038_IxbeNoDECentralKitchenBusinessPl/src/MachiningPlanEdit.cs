/*
 * Bill edit plug-in whose only override is AfterCreateNewData, and that override only calls the
 * base implementation. A new bill is therefore initialised just as the platform's bill plug-in
 * base class would initialise it.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Metadata.EntityElement;
using IxbeNo.FIN.ServiceHelper;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata.FieldElement;
using IxbeNo.DE.CentralKitchen.Common;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using System.ComponentModel;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    /// <summary>
    /// 加工计划单编辑插件
    /// </summary>
    [Description("加工计划单编辑插件")]
    public class MachiningPlanEdit : AbstractBillPlugIn
    {               
        /// <summary>
        /// Runs after the model has created a new bill's data. The body holds only the base call,
        /// so overriding it changes nothing at present.
        /// </summary>
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
        }
    } 
}
