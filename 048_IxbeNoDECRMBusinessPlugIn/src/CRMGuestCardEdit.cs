/*
 * Edit-form plugin for a member card bill. On open it fills defaults, derives available balances
 * from current minus frozen amounts, and shows or hides the password fields and an embedded
 * freeze-funds list depending on the open status. Toolbar clicks open related password, list and
 * popup forms, and popup results are written straight to the card tables. BeforeSave runs space,
 * uniqueness, date and password checks in a fixed order; AfterSave tidies the stored third-party
 * id. A static dictionary, filled once, maps inquiry button keys to list form ids for ShowList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.Core.CRM;
using System.Data;
using Kingdee.BOS.App;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn.Args;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 卡资料单据插件
    /// </summary>
    [Description("卡资料单据插件")]
    public class CRMGuestCardEdit : AbstractMDIBillPlugIn
    {
        /// <summary>
        /// Maps lower-cased inquiry toolbar keys to list form ids. An empty id, as for the transfer
        /// inquiry, makes ShowList do nothing. It is shared by every instance and is only filled by
        /// the static constructor.
        /// </summary>
        private static Dictionary<string, string> dict;

        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            // Currency and exchange-type defaults are applied only when the record is created the
            // default way, so other creation paths keep the values they bring.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                SetDefLocalCurrencyAndExchangeType();
            }
            // The grandparent view is checked, not the direct parent; a null parent gives null
            // here, so the guest link below is skipped.
            IDynamicFormView formView = this.View.ParentFormView == null ? null : this.View.ParentFormView.ParentFormView;
            
            // When the grandparent is the guest form (user parameter key CRM_GUEST), the new card
            // is linked to that guest by its primary key.
            if (formView != null && formView.UserParameterKey == "CRM_GUEST")
            {
            	this.View.Model.SetValue("FGUESTID", (formView.Model as Kingdee.BOS.Core.Bill.IBillModel).GetPKValue());
            }
                  
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // FGUESTID is made editable for new records; for other statuses its enabled state is
            // left as the layout sets it.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                this.View.GetControl("FGUESTID").Enabled = true;
            }
            // 非新增时隐藏密码字段
            if (this.View.OpenParameter.Status != OperationStatus.ADDNEW)
            {
                // A blank stored password clears both password fields. Otherwise the confirm field
                // mirrors the stored value, so both hold the same text. ShowField then hides both,
                // because this branch runs only outside add mode.
                if (string.IsNullOrEmpty(this.Model.GetValue("FPassword").ToString().Trim()))
                {
                    this.Model.SetValue("FPassword", null);
                    this.Model.SetValue("FConfirmPassWord", null);
                }
                else
                {
                    this.Model.SetValue("FConfirmPassWord", this.Model.GetValue("FPassWord"));
                }
                ShowField();
            }
            //计算可用余额                
            decimal CurrentBalance = GetCtrValue(this.Model.GetValue("FCurrentBalance").ToString());
            decimal PrincipalBalance = GetCtrValue(this.Model.GetValue("FPrincipalBalance").ToString());
            decimal PresentBalance = GetCtrValue(this.Model.GetValue("FPresentBalance").ToString());
            decimal FreezeReal = GetCtrValue(this.Model.GetValue("FFreezeReal").ToString());
            decimal FreezePresent = GetCtrValue(this.Model.GetValue("FFreezePresent").ToString());

            // Available amounts subtract the frozen parts. For example, current 100, principal 80,
            // present 20, frozen real 10 and frozen present 5 give available 85, principal 70 and
            // present 15. Empty or unparseable balances count as 0 through GetCtrValue.
            this.Model.SetValue("FAvaliAmt", CurrentBalance - FreezeReal - FreezePresent);
            this.Model.SetValue("FAvaliPrincipal", PrincipalBalance - FreezeReal);
            this.Model.SetValue("FAvaliPresent", PresentBalance - FreezePresent);

            // 是否在主卡界面中显示，非显示 隐藏冻结记录
            if (this.View.OpenParameter.ParentPageId != null)
            {
                // In view mode the freeze-funds list is embedded into panel FPanelFreezeFunds,
                // filtered by this card's Id. It is added only when no child page exists yet, so a
                // second bind does not embed it twice.
                if (this.View.OpenParameter.Status == OperationStatus.VIEW) // 查看状态
                {
                    if (this.View.GetChildenPageIds() == null || this.View.GetChildenPageIds().Count == 0)
                    {
                        string fieldGuestId = string.Format("FGuestCardId={0}", this.Model.DataObject["Id"]);
                        this.AddListForm("JALMEREN_CRM_FreezeFunds", "FPanelFreezeFunds", fieldGuestId, "tbClose", "", "FGuestCardId", "1");
                    }
                }
                else if (this.View.OpenParameter.Status == OperationStatus.ADDNEW) // 新增时隐藏冻结记录相关信息
                {
                    // In add mode every existing child page is closed, and the close action is
                    // sent to the client so the embedded list disappears.
                    foreach (string childId in this.View.GetChildenPageIds())
                    {
                        IDynamicFormView childView = this.View.GetView(childId);

                        if (childView != null)
                        {
                            childView.Close();
                            this.View.SendDynamicFormAction(childView);
                        }
                    }
                }
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            // The key is upper-cased so the match is case-insensitive. Only FORGID re-applies the
            // currency defaults, which read FUseOrgId.
            string fieldKey = e.Field.Key.ToUpper();

            switch (fieldKey)
            {
                case "FORGID":
                    SetDefLocalCurrencyAndExchangeType();
                    break;
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The key is lower-cased, so cases compare against lower-case literals. The save and
            // split keys do nothing here and go straight to the base handler.
            string key = e.BarItemKey.ToLower();

            switch (key)
            {
                case "tbsplitsave":
                case "tbsave":
                case "tbsplitmodifypassword":
                case "tbSplitSubmit":
                    break;
                case "tbmodifypassword":
                    // Opens the password form in view mode for this card's key. Its close callback
                    // ff refreshes this view.
                    BillShowParameter billPara = new BillShowParameter();
                    billPara.FormId = "CRM_Password";
                    billPara.ParentPageId = this.View.PageId;
                    billPara.Status = OperationStatus.VIEW;
                    billPara.PKey = this.View.Model.GetPKValue().ToString();
                    this.View.ShowForm(billPara, ff);
                    break;
                case "tbmodifypasswordlist":
                    // Shows this card's password change history, newest first, without the quick
                    // filter.
                    ListShowParameter listPara = new ListShowParameter();
                    listPara.FormId = "CRM_PasswordList";
                    listPara.ParentPageId = this.View.PageId;
                    listPara.IsShowQuickFilter = false;
                    listPara.ListFilterParameter.OrderBy = "FModifyDate Desc";
                    listPara.ListFilterParameter.Filter = string.Format("FGuestCard = {0}",
                                                              this.View.Model.GetPKValue().ToString());
                    this.View.ShowForm(listPara);
                    break;
                case "tbstoreinquire":
                case "tbbackinquire":
                case "tbtransinquire":
                case "tbchangeinquire":
                case "tbdestoryinquire":
                    ShowList(key);
                    break;
					
				case "tbreject":
                    // Unaudit is cancelled when the card already has journal records. The return
                    // skips base.BarItemClick, so the base handler does not run for it.
                    if (CRMCommonHelper.HasJournalOccurred(this.Context, Convert.ToInt64(this.View.Model.GetPKValue())))
                    {
                        e.Cancel = true;
                        this.View.ShowNotificationMessage("当前会员卡已有卡务操作记录，不允许执行反审核操作。");
                        return;
                    }
                    break;
                case "tbeditfield":
                    EditField();
                    break;
                case "tbbindguest":
                    BindGuest();
                    break;
                default:
                    break;
            }

            // The base handler runs after the custom handling for every key except a cancelled
            // reject.
            base.BarItemClick(e);
        }

        /// <summary>
        /// Checks run in this order: number spaces, number uniqueness, date ordering, name spaces,
        /// the third-party unique GUID, name uniqueness, then the password. The first failure
        /// cancels the save and returns.
        /// </summary>
        public override void BeforeSave(Kingdee.BOS.Core.Bill.PlugIn.Args.BeforeSaveEventArgs e)
        {
            //保存检查
            if(this.Model.GetValue("FNumber") != null)
			{
				// An empty number skips both number checks.
				string FNumber = this.Model.GetValue("FNumber").ToString();
				if(!string.IsNullOrEmpty(FNumber))
				{
					if (ContainSpace(FNumber))
					{
						e.Cancel = true;
						this.View.ShowNotificationMessage("卡号不能含有空格！");
						return;
					}
					if (this.View.OpenParameter.Status== OperationStatus.ADDNEW)
					{
						// Uniqueness is checked only for new cards. Any existing row with the same
						// number, passed as a parameter, blocks the save; edits are not
						// re-checked.
						string Sql = string.Format("/*dialect*/select *  from  {0} where FNUMBER=@FNumber; ", "T_CRM_GUESTCARD");
     					var cardCheck = DBUtils.ExecuteDynamicObject(this.Context, Sql, null, null, CommandType.Text,
     						new SqlParam("@FNumber", KDDbType.String, FNumber));
     					if (cardCheck.Count > 0)
					    {
					    	e.Cancel = true;
							this.View.ShowErrMessage(string.Format("违反字段唯一性要求：卡号唯一。{0} 在当前系统中已经被使用。！",FNumber));
							return;
					    }
					}				
				}
			}
			//开始结束时间检查
			DateTime fActiveDate = new DateTime();
			DateTime fStartTime = new DateTime();
			DateTime fEndTime = new DateTime();
			// A value that is empty or fails to parse leaves DateTime.MinValue. So an unparsed
			// start time is below any parsed active date and cancels the save. An unparsed end
			// time does the same against a parsed start.
			DateTime.TryParse(this.Model.GetValue("FActiveDate").ToString(), out fActiveDate);			
			DateTime.TryParse(this.Model.GetValue("FStartTime").ToString(), out fStartTime);			
			DateTime.TryParse(this.Model.GetValue("FEndTime").ToString(), out fEndTime);
									
			if(fStartTime < fActiveDate)
            {
            	e.Cancel = true;
				this.View.ShowErrMessage("有效期从不能小于开卡日期!");
				return;					
            }
            
            if(fEndTime < fStartTime)
            {
            	e.Cancel = true;
				this.View.ShowErrMessage("有效期至不能小于有效期从!");
				return;					
            }
			
			// Name spaces are checked on every save, while name uniqueness below is checked only
			// for new cards.
			string FName = this.Model.GetValue("FName").ToString();
			if (ContainSpace(FName))
			{
				e.Cancel = true;
				this.View.ShowNotificationMessage("卡身编号不能含有空格！");
				return;
			}
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                // Each new card gets a fresh GUID in FThirdPartyIdUnique before it is saved.
                this.Model.SetValue("FThirdPartyIdUnique", Guid.NewGuid().ToString());
            }
            
            //判断卡身编号是否唯一
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
            	// Name uniqueness is checked against the localized table T_CRM_GUESTCARD_L, where
            	// FNAME is stored.
            	string checkCardName = string.Format("/*dialect*/select *  from  {0} where FNAME=@FName; ", "T_CRM_GUESTCARD_L");
     			var checkNameResult = DBUtils.ExecuteDynamicObject(this.Context, checkCardName, null, null, CommandType.Text,
     				new SqlParam("@FName", KDDbType.String, FName));
     			if (checkNameResult.Count > 0)
			    {
			    	e.Cancel = true;
					this.View.ShowErrMessage(string.Format("违反字段唯一性要求：卡身编号唯一。{0} 在当前系统中已经被使用。！",FName));
					return;
			    }
            }

            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                string pwd = string.Empty;

                //验证密码有效性
                if (!IsValidPassword(out pwd))
                {
                    this.View.ShowErrMessage(ResManager.LoadKDString("密码必须为6位数字，且两次输入必须一致！",
                           "016108000000567",
                           SubSystemType.SCMC));
                    e.Cancel = true;
                    return;
                }
                // The encrypted password from IsValidPassword replaces the typed text in both
                // fields, so the encrypted value is what gets saved.
                this.View.Model.SetValue("FPassWord", pwd);
                this.View.Model.SetValue("FConfirmPassWord", pwd);
            }
        }


        /// <summary>
        /// Runs after each save; the cleanup applies only when the form was opened for a new
        /// record.
        /// </summary>
        public override void AfterSave(AfterSaveEventArgs e)
        {
			if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
			{
				// A null third-party id is treated as empty. The row is found by FNumber, which
				// BeforeSave kept unique for new cards.
				string FThirdPartyId = this.Model.GetValue("FThirdPartyId")==null?string.Empty:(this.Model.GetValue("FThirdPartyId").ToString());
				if (string.IsNullOrEmpty(FThirdPartyId) || string.IsNullOrWhiteSpace(FThirdPartyId))
				{
					//这个地方需要清楚空格 有些插件会自动复制一个guid到FThirdPartyId字段。但是有时候看到会有空格。 避免数据库出现空格的FThirdPartyId。
					string sql = "/*dialect*/ update T_CRM_GUESTCARD set FThirdPartyId='' where FNumber=@FNumber";
					object number = this.Model.GetValue("FNumber");
								DBUtils.Execute(this.Context, sql, new List<SqlParam>
								{
									new SqlParam("@FNumber", KDDbType.String, number == null ? string.Empty : number.ToString())
								});
				}
			}
			
			// The password fields are hidden after every save, whatever the status.
			this.View.GetControl("FPassword").Visible = false;
            this.View.GetControl("FConfirmPassword").Visible = false;
            
            var FThirdPartyType=this.Model.GetValue("FThirdPartyType").ToString();
            // Third-party type "0" clears the type, id and number controls on the view; the
            // database row is not touched here.
            if(FThirdPartyType == "0")
            {
            	//字段清除
            	this.View.GetControl("FThirdPartyType").SetValue(0);
            	this.View.GetControl("FThirdPartyId").SetValue("");
            	this.View.GetControl("FTHIRDPARTYNO").SetValue("");
            }
        }
		
		//判断是否包含空格
        private bool ContainSpace(string str)
        {
            // Only the ASCII space counts, so tabs or full-width spaces pass the check.
            bool result = false;
            int index = str.IndexOf(" ");
            if (str.IndexOf(" ") >= 0)
            {
                result = true;
            }
            return result;
        }



        /// <summary>
        /// Runs once per type before first use, so the dictionary is filled a single time.
        /// </summary>
        static CRMGuestCardEdit()
        {
            if (dict == null)
            {
                dict = new Dictionary<string, string>();
                dict.Add("tbstoreinquire", "CRM_StoredCard");
                dict.Add("tbbackinquire", "CRM_BackCard");
                dict.Add("tbtransinquire", string.Empty);
                dict.Add("tbchangeinquire", "CRM_ChangeCard");
                dict.Add("tbdestoryinquire", "CRM_SquareUpPinCard");
            }
        }

        /// <summary>
        /// An unknown key or an empty form id returns without opening anything. Otherwise a modal
        /// list opens, filtered by FGuestCardId equal to this card's primary key.
        /// </summary>
        private void ShowList(string key)
        {
            if (!dict.ContainsKey(key) || string.IsNullOrEmpty(dict[key]))
            {
                return;
            }
            ListShowParameter par = new ListShowParameter();
            par.FormId = dict[key];
            par.ParentPageId = this.View.PageId;
            par.OpenStyle.ShowType = ShowType.Modal;
            par.ListFilterParameter.Filter = string.Format("FGuestCardId = {0}",
                                                              this.View.Model.GetPKValue().ToString());
            this.View.ShowForm(par);
        }

        /// <summary>
        /// The work is delegated to DECommon, passing this plugin with the org, exchange type and
        /// settlement currency field keys.
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {
            this.View.Model.GetValue("FUseOrgId");
            
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FUseOrgId",
                "FExchangeTypeId", "FSettleCurrId");
        }

        /// <summary>
        /// Password fields are visible only in add mode. Its only caller, AfterBindData, calls it
        /// outside add mode, where it hides them.
        /// </summary>
        void ShowField()
        {
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                this.View.GetControl("FPassword").Visible = true;
                this.View.GetControl("FConfirmPassword").Visible = true;
            }
            else
            {
                this.View.GetControl("FPassword").Visible = false;
                this.View.GetControl("FConfirmPassword").Visible = false;
            }
        }

        /// <summary>
        /// 验证会员卡密码的有效性
        /// </summary>
        private bool IsValidPassword(out string pwd)
        {
            // Outside add mode it returns true with pwd empty. In add mode both values are
            // trimmed, so " 123456" and "123456" match. Two blank fields are accepted and store
            // the encryption of an empty string. Otherwise both must be equal and pass
            // CRMCommonHelper.IsValidCardPassword.
            pwd = string.Empty;
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                string passWord = this.View.Model.GetValue("FPassWord") as string;

                string confirmPassword = this.View.Model.GetValue("FConfirmPassWord") as string;

                passWord = string.IsNullOrEmpty(passWord) ? "" : passWord.Trim();

                confirmPassword = string.IsNullOrEmpty(confirmPassword) ? "": confirmPassword.Trim();
				
                if (ObjectUtils.IsNullOrEmpty(passWord) && ObjectUtils.IsNullOrEmpty(confirmPassword))
                {          
                    pwd = this.CRMEncrypt("");
                    return true;
                }
                if (passWord == confirmPassword
                    && CRMCommonHelper.IsValidCardPassword(passWord)
                    && CRMCommonHelper.IsValidCardPassword(confirmPassword))
                {
                    pwd = this.CRMEncrypt(passWord);
                    return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the field-edit popup with this card's key and number. On return a cancel shows a
        /// notice; otherwise UpdateField writes the chosen field. The form then refreshes even when
        /// UpdateField returned false.
        /// </summary>
        private void EditField()
        {
            DynamicFormShowParameter formParam = new DynamicFormShowParameter();
            formParam.FormId = "JALMEREN_EditField";
            formParam.Context = this.Context;
            formParam.CustomParams.Add("FGuestCardId", this.View.Model.GetPKValue().ToString());
            formParam.CustomParams.Add("FGuestCardNo", this.Model.GetValue("FNumber").ToString());
            this.View.ShowForm(formParam, delegate(FormResult formResult)
            {
                if (formResult != null && formResult.ReturnData != null)
                {
                    DynamicForm.CardEditFieldReturnInfo retValue = (DynamicForm.CardEditFieldReturnInfo)(formResult.ReturnData);

                    if (retValue.IsCanceled) //取消
                    {
                        this.View.ShowMessage("操作被取消", MessageBoxType.Notice);
                    }
                    else //update field
                    {
                        this.UpdateField(retValue.SelectedFieldKey, retValue.FieldValue);
                        //刷新界面
                        this.View.InvokeFormOperation(FormOperationEnum.Refresh);
                    }
                }
            });
        }

        /// <summary>
        /// Returns true only when the update touched at least one row. A new end time must not be
        /// earlier than the model's start time or active date. The description goes to the
        /// localized table. Any other key is used as the column name only if IsColumnName accepts
        /// it, and the value is always passed as a string parameter.
        /// </summary>
        private bool UpdateField(string key, object value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            if (key.ToLower() == "fendtime")
            {
                DateTime fendtime = Convert.ToDateTime(value);
                if (fendtime < Convert.ToDateTime(this.View.Model.GetValue("FStartTime"))
                    || fendtime < Convert.ToDateTime(this.View.Model.GetValue("FActiveDate")))
                {
                    this.View.ShowErrMessage("有效期至不能小于有效期从或开卡时间。");
                    return false;
                }
            }

            string sql = string.Empty;
            switch (key.ToLower())
            {
                case "fdescription":
                    sql = string.Format("/*dialect*/update T_CRM_GUESTCARD_L set FDESCRIPTION=@FieldValue where FID={0}; ",
                                                    this.View.Model.GetPKValue()); 
                    break;
                default:
                    if (!IsColumnName(key))
                    {
                        return false;
                    }
                    sql = string.Format("/*dialect*/update T_CRM_GUESTCARD set {0}=@FieldValue where FID={1}; ", key,
                                                    this.View.Model.GetPKValue());            
                    break;
            }
            if (string.IsNullOrEmpty(sql))
            {
                return false;
            }

            return DBUtils.Execute(Context, sql, new List<SqlParam>
            {
                new SqlParam("@FieldValue", KDDbType.String, value == null ? string.Empty : value.ToString())
            }) > 0;
        }

        /// <summary>
        /// Accepts only ASCII letters, digits and underscore; "F_NAME1" passes and "F NAME" fails.
        /// An empty string returns true, but UpdateField rejects empty keys first.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            foreach (char c in name)
            {
                if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Binding needs the document status "C" and no third-party binding on the card. The
        /// current guest id is sent to the popup, or 0 when none is set. The returned FGuestId must
        /// parse as an int before FGUESTID is updated by FID. The view refreshes whether or not a
        /// row was updated.
        /// </summary>
        private void BindGuest()
        {
            //单据状态
            if (this.Model.GetValue("FDocumentStatus").ToString() != "C")
            {
                this.View.ShowErrMessage("只能在审核状态下操作！");
                return;
            }
            if (CRMCommonHelper.HasBindThirdPartyCard(this.Context, Convert.ToInt64(this.View.Model.GetPKValue())))
            {
                this.View.ShowMessage("当前卡已绑定第三方电子会员，不允许修改绑定会员信息。", MessageBoxType.Notice);
                return;
            }

            DynamicObject guestEleStruct = this.Model.GetValue("FGUESTID") as DynamicObject;
            int guestId = guestEleStruct == null ? 0 : Convert.ToInt32(guestEleStruct["Id"]);

            DynamicFormShowParameter formParam = new DynamicFormShowParameter();
            formParam.FormId = "JALMEREN_BindGuest";
            formParam.CustomParams.Add("FGuestId", guestId.ToString());
            this.View.ShowForm(formParam, delegate(FormResult formResult)
            {
                if (formResult != null && formResult.ReturnData != null)
                {
                    DynamicForm.BindGuestPopupFormReturnInfo retValue = (DynamicForm.BindGuestPopupFormReturnInfo)(formResult.ReturnData);

                    if (retValue.IsCanceled) //取消
                    {
                        this.View.ShowMessage("操作被取消", MessageBoxType.Notice);
                    }
                    else //update field
                    {
                        int newGuestId = 0;
                        if (!int.TryParse(retValue.FGuestId, out newGuestId))
                        {
                            this.View.ShowMessage("数据返回错误！", MessageBoxType.Notice);
                            return;
                        }
                        string sql = string.Format(@"UPDATE  T_CRM_GUESTCARD SET FGUESTID={0} WHERE FID= {1}", newGuestId,
                            this.View.Model.GetPKValue());
                        if (DBUtils.Execute(Context, sql) <= 0)
                        {
                            this.View.ShowErrMessage("绑定会员失败！");
                        }

                        //刷新界面
                        this.View.InvokeFormOperation(FormOperationEnum.Refresh);
                    }
                }
            });
        }

        /// <summary>
        /// Empty or unparseable text gives 0. Parsing uses the current culture, so "1,5" is read by
        /// that culture's rules.
        /// </summary>
        private decimal GetCtrValue(string str)
        {
            decimal amt = new decimal(0);
            if (!string.IsNullOrEmpty(str))
            {
                decimal.TryParse(str, out amt);
            }
            return amt;
        }
        
		/// <summary>
		/// Close callback of the password form opened by tbmodifypassword; it refreshes this view.
		/// </summary>
		void ff(FormResult result)
		{
		    this.View.Refresh();
		}
		
		
    }
}
