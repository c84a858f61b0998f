/*
 * Drives a system-parameter form. On load, it hides the key-creation button from everyone except
 * the administrator user and fills the AppId from the openapiauthinfo table; only the
 * administrator also gets the AppSecret. Before a save, it groups the first entry grid's rows by
 * staff role into the nested RolesSetting and StroeCommissionSetting objects. It then cancels the
 * save on mixed or shared priorities, on empty or overlapping amount ranges, and on empty or
 * repeated card types in the second grid. The create button asks for confirmation, writes a new
 * GUID secret through SetOpenApiAuthInfo and shows it on the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm;
using System.ComponentModel;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Log;


namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("会员中心-系统参数插件")]
    public class CRMJCSZSystemParameterEdit : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Logger.Info("Sam_test", this.Context.UserName);
            //只有管理员才能新增秘钥
            if (this.Context.UserName.ToLower() != "administrator")
            {
                View.GetControl("FBtnCreate").Visible = false;
                View.GetControl("FBtnCreate").Enabled = false;
            }
            //AppID,AppSecret
            DynamicObjectCollection resultList = this.GetOpenApiAuthInfo(this.Context);
            // Only the first returned row is used. With no rows, the AppId and AppSecret fields
            // keep whatever values they already had.
            DynamicObject row = resultList.Count > 0 ? resultList[0] : null;
            if (row != null)
            {
                View.Model.SetValue("FAppId", row["FAppId"] != null ? row["FAppId"].ToString() : string.Empty);
                //只有管理员才能查看秘钥
                if (this.Context.UserName.ToLower() == "administrator")
                {
                    View.Model.SetValue("FAppSecret", row["FAppSecret"] != null ? row["FAppSecret"].ToString() : string.Empty);
                }
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            //分录员工角色相同时，优先级不相同时，给予提示并不允保存----保存按钮事件
            if (e.Operation.FormOperation.Operation.ToUpper() == "SAVE")
            {
                Entity entity = this.Model.BusinessInfo.GetEntity("F_JALMEREN_Entity");
                DynamicObjectCollection entryRows = this.Model.GetEntityDataObject(entity);
                // Holds one RolesSetting per distinct FUSERTYPE_Id, in order of first appearance.
                // Each one collects the amount ranges of all rows with that role.
                List<RolesSetting> settingLst = new List<RolesSetting>();
                int count = entryRows.Count;
                for (int i = 0; i < count; i++)
                {
                    object staffRole = entryRows[i]["FUSERTYPE"];
                    // Rows without a staff role are skipped, so they take part in no priority or
                    // range check.
                    if (staffRole != null)
                    {
                        RolesSetting roleSetting = new RolesSetting();
                        roleSetting.FuserTypeId = Convert.ToInt32(entryRows[i]["FUSERTYPE_Id"]);
                        roleSetting.FUserTypeName = ((DynamicObject)staffRole)["FName"].ToString();
                        roleSetting.FPriority = Convert.ToInt32(View.Model.GetValue("FPriority", i));
                        // The first row of a role creates its group. LineNum is the 1-based row
                        // number that later error messages quote.
                        if (!settingLst.Exists(m => m.FuserTypeId == roleSetting.FuserTypeId))  //第一次遍历给返点表加东西
                        {
                            StroeCommissionSetting storeCommission = new StroeCommissionSetting();
                            storeCommission.LineNum = i + 1;
                            storeCommission.FFlowAmt = Convert.ToInt32(View.Model.GetValue("FFLOWERAMT", i));
                            storeCommission.FUpperAmt = Convert.ToInt32(View.Model.GetValue("FUPPERAMT", i));
                            storeCommission.FRate = Convert.ToDecimal(View.Model.GetValue("FRATE", i));
                            roleSetting.sCommissionLst.Add(storeCommission);
                            settingLst.Add(roleSetting);
                        }
                        else   //遍历第二次之后给返点表进行查重
                        {
                            // Every later row of a role must carry the priority of that role's
                            // first row. For example, two rows of role 5 with priorities 1 and 2
                            // cancel the save.
                            if (settingLst.Find(m => m.FuserTypeId == roleSetting.FuserTypeId).FPriority != roleSetting.FPriority)
                            {
                                View.ShowErrMessage("相同的员工角色优先级必须相同", "", MessageBoxType.Notice);
                                e.Cancel = true;
                                return;
                            }
                            StroeCommissionSetting storeCommission = new StroeCommissionSetting();
                            storeCommission.LineNum = i + 1;
                            storeCommission.FFlowAmt = Convert.ToInt32(View.Model.GetValue("FFLOWERAMT", i));
                            storeCommission.FUpperAmt = Convert.ToInt32(View.Model.GetValue("FUPPERAMT", i));
                            storeCommission.FRate = Convert.ToDecimal(View.Model.GetValue("FRATE", i));
                            settingLst.Find(m => m.FuserTypeId == roleSetting.FuserTypeId).sCommissionLst.Add(storeCommission);
                        }
                    }
                }
                //不同角色优先级不能相同
                for (int i = 0; i < settingLst.Count; i++)
                {
                    for (int j = i + 1; j < settingLst.Count; j++)
                    {
                        if (settingLst[i].FPriority == settingLst[j].FPriority)
                        {
                            View.ShowErrMessage("不同的员工角色优先级不能相同!", "", MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                foreach (RolesSetting setting in settingLst)
                {
                    for (int i = 0; i < setting.sCommissionLst.Count; i++)
                    {
                        // Each range must be non-empty. A lower bound of 100 with an upper bound
                        // of 100 fails here.
                        if (setting.sCommissionLst[i].FFlowAmt >= setting.sCommissionLst[i].FUpperAmt)
                        {
                            View.ShowErrMessage(string.Format("第{0}行分录储值金额下限不能大于或等于储值金额上限", setting.sCommissionLst[i].LineNum), "", MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        for (int j = i + 1; j < setting.sCommissionLst.Count; j++)
                        {
                            // Ranges i and j overlap in three cases: i starts at or before j's
                            // lower bound and ends above it; i starts inside j; or i starts below
                            // j's upper bound and ends at or above it. For example, 0–150 against
                            // 100–200 fails on the first clause. Ranges that only touch, like
                            // 0–100 and 100–200, pass all three clauses.
                            if ((setting.sCommissionLst[i].FFlowAmt <= setting.sCommissionLst[j].FFlowAmt && setting.sCommissionLst[i].FUpperAmt > setting.sCommissionLst[j].FFlowAmt) ||
                          (setting.sCommissionLst[i].FFlowAmt >= setting.sCommissionLst[j].FFlowAmt && setting.sCommissionLst[i].FFlowAmt < setting.sCommissionLst[j].FUpperAmt) ||
                          ((setting.sCommissionLst[i].FFlowAmt < setting.sCommissionLst[j].FUpperAmt) && (setting.sCommissionLst[i].FUpperAmt >= setting.sCommissionLst[j].FUpperAmt)))
                            {
                                View.ShowErrMessage(string.Format("第{0}行分录的上,下限设置与第{1}行分录重叠，请重新设置上下限！", setting.sCommissionLst[i].LineNum, setting.sCommissionLst[j].LineNum), "", MessageBoxType.Notice);
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                }

                //卡类别必填且不能重复
                Entity entity1 = this.Model.BusinessInfo.GetEntity("F_JALMEREN_Entity1");
                DynamicObjectCollection entryRows1 = this.Model.GetEntityDataObject(entity1);
                string cardTypeId = string.Empty;
                string cardTypeIdNext = string.Empty;
                DynamicObject cardType = null;
                DynamicObject cardTypeNext = null;
                for (int i = 0; i < entryRows1.Count; i++)
                {
                    cardType = View.Model.GetValue("FCARDTYPE", i) as DynamicObject;
                    if (cardType != null)
                    {
                        cardTypeId = cardType["Id"].ToString();
                    }
                    else
                    {
                        View.ShowErrMessage(string.Format("第{0}行分录卡类别为空！", i + 1), "", MessageBoxType.Notice);
                        e.Cancel = true;
                        return;
                    }
                    for (int j = i + 1; j < entryRows1.Count; j++)
                    {
                        // Later rows are also checked for an empty card type here. An empty row is
                        // therefore reported as soon as any earlier row's inner loop reaches it.
                        cardTypeNext = View.Model.GetValue("FCARDTYPE", j) as DynamicObject;
                        if (cardTypeNext != null)
                        {
                            cardTypeIdNext = cardTypeNext["Id"].ToString();
                        }
                        else
                        {
                            View.ShowErrMessage(string.Format("第{0}行分录卡类别为空！", j + 1), "", MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                        if (cardTypeId != null && cardTypeIdNext != null && cardTypeIdNext == cardTypeId)
                        {
                            View.ShowErrMessage(string.Format("相同卡类别+相同时间范围不能存在多条记录,第{0}行分录与第{1}行分录相同！", i + 1, j + 1), "", MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The button key is compared in lower case, so a key of FBtnCreate matches this case.
            switch(e.Key.ToLower())
            {
                case "fbtncreate":
                    //判断是否可以创建AppID,AppSecret
                    if(this.Context.UserName.ToLower() != "administrator")
                    {
                        View.ShowErrMessage("只有管理员才能更新此秘钥！");
                        return;
                    }
                    string msg = "AppSecret是第三方系统对接Cloud的凭证，更新后原秘钥就不能登录到系统，请谨慎操作！";
                    // The confirmation answer arrives in the callback. The secret is changed only
                    // when the user answers Yes.
                    View.ShowMessage(msg, Kingdee.BOS.Core.DynamicForm.MessageBoxOptions.YesNo, result =>
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            // The new secret is a GUID in its standard hyphenated text form,
                            // upper-cased.
                            var appsecret = Guid.NewGuid().ToString().ToUpper();
                            var message = string.Empty;
                            //更新AppSecret
                            if (SetOpenApiAuthInfo(this.Context, appsecret))
                            {
                                message = "秘钥更新成功！";
                                // The form field is updated only when the database reports at
                                // least one changed row. Otherwise, the old secret stays on
                                // screen.
                                View.Model.SetValue("FAppSecret", appsecret);//更新界面
                            }
                            else
                            {
                                message = "秘钥更新失败！";
                            }
                            View.ShowMessage(message);
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    });
                    break;
            }
        }

        /// <summary>
        /// 更新秘钥
        /// </summary>
        /// <param name="appSecret"></param>
        /// <returns></returns>
        private bool SetOpenApiAuthInfo(Context context, string appSecret)
        {
            // Returns false without touching the database for any other user, even though the
            // caller has already checked this.
            if (context.UserName.ToLower() != "administrator")
            {
                return false;
            }
            // Only rows whose fname equals the fixed name are updated. The secret is passed as a
            // SQL parameter. Success means at least one row was affected, so a missing row yields
            // false.
            string update = string.Format(@"/*dialect*/ update openapiauthinfo 
					set FAppSecret=@FAppSecret where fname='{0}';", "Kingdee_JALMEREN_Open");
            List<SqlParam> paramList = new List<SqlParam>();
            paramList.Add(new SqlParam("@FAppSecret", KDDbType.String, appSecret));
            return DBUtils.Execute(context, update, paramList) > 0;
        }

        /// <summary>
        /// 读取配置信息
        /// </summary>
        /// <param name="context"></param>
        /// <returns>AppId,AppSecret</returns>
        private DynamicObjectCollection GetOpenApiAuthInfo(Context context)
        {
            // Reads by the same fixed fname that the update uses. An empty result means OnLoad
            // fills no fields.
            string sql = string.Format(@"/*dialect*/ select FAppId, FAppSecret from openapiauthinfo where fname='{0}';", "Kingdee_JALMEREN_Open");
            return DBUtils.ExecuteDynamicObject(context, sql);
        }

        /// <summary>
        /// Pairs one staff role's priority with the amount ranges from all of that role's entry
        /// rows.
        /// </summary>
        private class RolesSetting
        {
            public int FuserTypeId { get; set; }
            public string FUserTypeName { get; set; }
            public int FPriority { get; set; }
            /// <summary>
            /// Initialised inline so that BeforeDoOperation can call Add right after construction.
            /// </summary>
            public List<StroeCommissionSetting> sCommissionLst = new List<StroeCommissionSetting>();
        }

        /// <summary>
        /// Holds one entry row's amount range and rate, plus its 1-based row number for messages.
        /// </summary>
        private class StroeCommissionSetting
        {
            public int LineNum { get; set; }
            /// <summary>
            /// Both amounts come through Convert.ToInt32, so fractional input is turned into a
            /// whole number before the range checks compare them.
            /// </summary>
            public int FFlowAmt { get; set; }
            public int FUpperAmt { get; set; }
            public decimal FRate { get; set; }
        }
    }
}
