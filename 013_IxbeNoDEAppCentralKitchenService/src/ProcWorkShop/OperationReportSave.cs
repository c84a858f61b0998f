/*
 * Prepares the validators for saving operation reports. Before adding them, it looks in the
 * operation option variables for old data. When none is there, it loads the stored copies of the
 * reports whose DocumentStatus is not "Z" and stores them in the option under "OldData". All four
 * validators receive the same Option object that carries this data and the compute id. Three of
 * them are bound to the report header and one to the entry rows, and all run at the Save timing
 * point.
 */
namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn.ProcWorkShop
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Kingdee.BOS.App.Core;
    using Kingdee.BOS.Contracts;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.Validation;
    using Kingdee.BOS.Log;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Resource;
    using Kingdee.BOS.Util;
    using IxbeNo.Core.MFG;
    using IxbeNo.Core.MFG.EntityHelper;
    using IxbeNo.MFG.App;
    using IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt;
    using IxbeNo.MFG.SFC.App.ServicePlugIn.OptRpt.Validator;


    [Description("工序汇报保存服务插件"), HotUpdate]
    public class OperationReportSave : Save
    {
        protected override void SetValidator(AddValidatorsEventArgs e)
        {
            // 1. 获取旧数据
            List<DynamicObject> oldData = null;
            if (!Option.TryGetVariableValue("oldData", out oldData))
            {
                // Only reports with a DocumentStatus other than "Z" are reloaded. Their Id values
                // form the key list, and a missing Id reads as 0.
                long[] ids = (from optRpt in e.DataEntities
                              where !"Z".Equals(optRpt.GetDynamicObjectItemValue<string>("DocumentStatus", null))
                              select optRpt.GetDynamicObjectItemValue<long>("Id", 0L)).ToArray();
                // When no report qualifies, no load is made and oldData stays null.
                if (!ObjectUtils.IsNullOrEmpty(ids) && ids.Count() != 0)
                {
                    Logger.Debug("SetValidator", string.Format(ResManager.LoadKDString("运算号：'{0}'，加载旧数据开始", "015648000022541", SubSystemType.MFG, new object[0]), Option.GetVariableValue<string>("ComputeId", "")));
                    IViewService service = AppServiceContext.GetService<IViewService>();
                    // The long ids are copied one by one into an object array, because that is the
                    // key array type passed to Load here.
                    object[] ids2 = new object[ids.Length];
                    int i = 0;
                    foreach (long id in ids)
                    {
                        ids2[i] = id;
                        i++;
                    }

                    // Loads the saved versions of these reports with the form's dynamic object
                    // type, so they hold the values as stored before this save.
                    oldData = service.Load(Context, ids2, BusinessInfo.GetDynamicObjectType()).ToList<DynamicObject>();
                    Option.SetVariableValue("OldData", oldData);
                    Logger.Debug("SetValidator", string.Format(ResManager.LoadKDString("运算号：'{0}'，加载旧数据结束", "015648000022542", SubSystemType.MFG, new object[0]), Option.GetVariableValue<string>("ComputeId", "")));
                }
            }
            // A new list replaces whatever the field held, and base.SetValidator is not called, so
            // the four validators added below make up the list.
            validators = new List<AbstractValidator>();
            validators.Add(new CheckCanSave
            {
                lstOpInfos = lstOpInfos,
                EntityKey = "FBillHead",
                TimingPointString = ",Save,",
                option = Option
            });

            validators.Add(new RptQtyAndWorkTimeValidator
            {
                EntityKey = "FBillHead",
                TimingPointString = ",Save,",
                option = Option
            });
            validators.Add(new ReworkQtyValidator
            {
                EntityKey = "FBillHead",
                TimingPointString = ",Save,",
                Option = Option
            });
            // This validator is bound to the entry entity FEntity rather than to the header
            // FBillHead.
            validators.Add(new RptPickMtrlValidator
            {
                EntityKey = "FEntity",
                TimingPointString = ",Save,",
                Option = Option
            });
        }
    }

}
