/*
 * Lets a user view and change a numeric log backup rule that is stored as a user parameter. On
 * initialization it picks the parameter key from the parent form's id and loads the stored value.
 * After data binding it shows a positive value in the FCount field. The FOK button parses FCount,
 * saves it under the same key, writes an operation log entry and closes the form, while FCANCEL
 * only closes it.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
    [Description("餐饮日志备份规则维护插件")]
    public class BackupRuleEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Parameter key chosen in OnInitialize; the same key is used for both loading and saving,
        /// so the two always agree.
        /// </summary>
        private string OperateLogBKRule_Key;
        private int OperateLogBKRule_Value;

        public override void AfterBindData(EventArgs e)
        {
            // Zero means nothing was stored or the stored text did not parse, since TryParse
            // leaves 0 on failure, so the field keeps its default.
            if (this.OperateLogBKRule_Value > 0)
            {
                this.View.Model.SetValue("FCount", this.OperateLogBKRule_Value);
                this.View.UpdateView("FCount");
            }
            base.AfterBindData(e);
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            string key = e.Key;
            if (key != null)
            {
                if (!(key == "FOK"))
                {
                    if (key == "FCANCEL")
                    {
                        this.View.Close();
                    }
                }
                else
                {
                    // When FCount does not parse as an integer, nothing is saved or logged, but
                    // the form still closes below.
                    if (int.TryParse(this.View.Model.GetValue("FCount").ToString(), out this.OperateLogBKRule_Value))
                    {
                        UserParamterServiceHelper.Save(this.Context, this.OperateLogBKRule_Key, -1L, this.OperateLogBKRule_Value.ToString(), "", true);
                        Kingdee.BOS.Core.Log.LogObject logObject = new Kingdee.BOS.Core.Log.LogObject();
                        // The message reports the saved count in units of ten thousand records.
                        logObject.Description = string.Format(ResManager.LoadKDString("保存成功，已设置为{0}万条。", "016036000000702", SubSystemType.POS, new object[0]), this.OperateLogBKRule_Value);
                        logObject.Environment = Kingdee.BOS.Core.Log.OperatingEnvironment.Client;
                        logObject.ObjectTypeId = this.View.Model.BillBusinessInfo.GetForm().Id;
                        logObject.OperateName = ResManager.LoadKDString("保存", "016036000000703", SubSystemType.POS, new object[0]);
                        logObject.SubSystemId = this.View.OpenParameter.SubSystemId;
                        this.View.Model.WriteLog(logObject);
                    }
                    this.View.Close();
                }
            }
            base.ButtonClick(e);
        }

        public override void OnInitialize(InitializeEventArgs e)
        {
            string formId = this.View.ParentFormView.OpenParameter.FormId;
            // Only the parent form DE_TALNOVEL_SysLogReport uses the PostRule key; every other
            // parent falls back to the SysRule key.
            if (formId == "DE_TALNOVEL_SysLogReport")
            {
                this.OperateLogBKRule_Key = POSConst.PostRule.BakRuleName;
            }
            else
            {
                this.OperateLogBKRule_Key = POSConst.SysRule.BakRuleName;
            }
            int.TryParse(UserParamterServiceHelper.Load(this.Context, this.OperateLogBKRule_Key, -1L, ""), out this.OperateLogBKRule_Value);
            base.OnInitialize(e);
        }
    }
}
