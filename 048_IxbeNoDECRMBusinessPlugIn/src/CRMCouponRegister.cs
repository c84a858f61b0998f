/*
 * Backs the coupon issue-rule bill form: it keeps the coupon-type dropdown in step with the chosen
 * medium, fills defaults and food-filter control states when the form loads or a field changes,
 * and validates number ranges and dates before save. A generation batch id is created for new
 * bills in AfterCreateNewData and read back into strBatch in AfterBindData, so that order matters.
 * BeforeSave writes placeholder dates for dynamic validity, and AfterSave and AfterDoOperation
 * clear them again so the form shows them blank. Toolbar buttons list coupons of the current
 * batch, generate coupons once per bill through CouponServiceHelper, re-check number overlap
 * before approval and open a QR-code popup.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 券注册发行规则表单插件
    /// </summary>
    [Description("券注册发行规则表单插件")]
    public class CRMCouponRegister : AbstractCYBillPlugIn
    {
        /// <summary>
        /// 当前批次号
        /// </summary>
        private string strBatch = string.Empty;

        /// <summary>
        /// 所有批次号集合
        /// </summary>
        private StringBuilder allBatch = new StringBuilder();

        /// <summary>
        /// 券编号起始
        /// </summary>
        private string strStartNumber = string.Empty;

        /// <summary>
        /// 券编号截止
        /// </summary>
        private string strEndNumber = string.Empty;

        /// <summary>
        /// Coupon types offered for each medium value, keyed by medium and then by type value with
        /// its caption. Medium 2 has no entry for type 5, so that type cannot be picked once the
        /// dropdown is rebuilt for medium 2. Only the keys 1 and 2 exist, and DataChanged rejects
        /// any other medium before indexing.
        /// </summary>
        readonly Dictionary<int, Dictionary<int, string>> dic_CouponMedium_Type = new Dictionary<int, Dictionary<int, string>>()
        {
            { 1,new Dictionary<int, string>(){
                { 1,"代金券" },
                { 2,"折扣率券" },
                { 3,"折扣金额券" },
                { 4,"食品券" },
                { 5,"充值券"},
                { 6,"权益券"}
            } },
            {
                2,new Dictionary<int, string>()
                {
                    { 1,"代金券" },
                    { 2,"折扣率券" },
                    { 3,"折扣金额券" },
                    { 4,"食品券" },
                    { 6,"权益券"}
                }
            }
        };
        /// <summary>
        /// Runs only for bills opened in add-new status, so a batch id is issued once per new bill
        /// and never for bills opened for edit or view.
        /// </summary>
        public override void AfterCreateNewData(EventArgs e)
        {
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                this.InitBatch();
            }
        }

        /// <summary>
        /// 当前批次生成
        /// </summary>
        private void InitBatch()
        {
            // Each new bill gets a fresh GUID as its generation batch, so coupons produced from
            // different bills can be told apart by batch.
            this.strBatch = Guid.NewGuid().ToString();
            // The id is appended quoted and followed by a comma, so after one call the builder
            // holds 'guid',.
            this.allBatch.AppendFormat("'{0}',", this.strBatch);
            // Writing the batch into FGENERATEBATCH is what lets AfterBindData read the same value
            // back into strBatch.
            this.View.Model.SetValue("FGENERATEBATCH", this.strBatch);
        }

        /// <summary>
        /// Sets up the form after data binding: copy and new-bill defaults, food ids for food
        /// coupons, validity-mode defaults, blanking of dates that are only placeholders, and the
        /// enabled state of food-filter controls.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Keeps strBatch in step with the bill, so both a new bill (from InitBatch) and a
            // stored bill give the batch that TBVIEW filters on; a null value gives an empty
            // string.
            strBatch = this.View.Model.GetValue("FGENERATEBATCH") != null ? this.View.Model.GetValue("FGENERATEBATCH").ToString() : "";
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                // A copied bill keeps its medium but the combo editor starts with its default
                // items, so the coupon-type list is rebuilt here from dic_CouponMedium_Type.
                // int.Parse throws if the medium is empty, and the lookup throws for a medium
                // other than 1 or 2.
                if (this.View.OpenParameter.CreateFrom == CreateFrom.Copy)//复制
                {
                    int mediumValue = int.Parse(this.View.Model.GetValue("FCouponMedium").ToString());
                    var control = this.View.GetFieldEditor<ComboFieldEditor>("FCouponType", 0);
                    var comboItems = new List<EnumItem>();
                    foreach (var item in dic_CouponMedium_Type[mediumValue])
                    {
                        EnumItem enumItem = new EnumItem();
                        enumItem.Value = item.Key.ToString();
                        enumItem.Caption = new LocaleValue(item.Value);
                        comboItems.Add(enumItem);
                    }
                    control.SetComboItems(comboItems);
                    this.View.UpdateView("FCouponMedium");
                    string radioValidTypeGroup = this.View.Model.GetValue("FRadioValidTypeGroup").ToString();
                    string enableType = this.View.Model.GetValue("FEnableType").ToString();
                    if (radioValidTypeGroup != "1" || radioValidTypeGroup != "2")
                    {
                        // Copied bills get validity settings by these rules: enable type 1 or
                        // medium 1 gives fixed period (1), any other case gives dynamic (2); the
                        // dynamic sub-mode is set to 1 in each branch.
                        if (enableType == "1")
                        {
                            this.View.Model.SetValue("FRadioValidTypeGroup", "1");
                            this.View.Model.SetValue("FRadioDynamicDateGroup", "1");
                        }
                        else if (mediumValue == 1)
                        {
                            this.View.Model.SetValue("FRadioValidTypeGroup", "1");
                            this.View.Model.SetValue("FRadioDynamicDateGroup", "1");
                        }
                        else
                        {
                            this.View.Model.SetValue("FRadioValidTypeGroup", "2");
                            this.View.Model.SetValue("FRadioDynamicDateGroup", "1");
                        }
                    }                    
                    // The copy always leaves with enable type 1, after the validity choice above
                    // has used the copied enable type.
                    this.View.Model.SetValue("FEnableType", "1");
                }
                else
                {
                    // A fresh bill that is not a copy starts with medium 2.
                    this.View.Model.SetValue("FCouponMedium", "2");
                    // The join with the language table can return one row per organization and
                    // language, which is why the ids are de-duplicated below.
                    string sql = @"/*dialect*/select t.FORGID as FUseOrgId_Id, FNUMBER, tl.FNAME from T_ORG_ORGANIZATIONS t
									left join T_ORG_ORGANIZATIONS_L tl on tl.FORGID = t.FORGID;";
                    var dataObject = DBUtils.ExecuteDynamicObject(base.Context, sql);

                    //查询并添加所有组织到使用组织属性中
                    var mulField = (this.View.BusinessInfo.GetField("FUseOrgId") as MulBaseDataField);                    
                    // Rows are read by the name of the multi-select field's reference-id property;
                    // the query aliases FORGID as FUseOrgId_Id so the column can be found under
                    // that name. Distinct leaves each organization id once.
                    string[] itemarr = dataObject.Select(r => r[(mulField.RefIDDynamicProperty).Name].ToString()).Distinct().ToArray();
                    this.View.Model.SetValue("FUseOrgId", itemarr, 1);
                }
                // The distributed quantity stays hidden until the bill is saved; AfterSave makes
                // it visible again.
                this.View.GetControl("FDistributedQty").Visible = false;
            }
            if (this.View.OpenParameter.Status == OperationStatus.EDIT || this.View.OpenParameter.Status == OperationStatus.VIEW)
            {
                // Type 4 is the food coupon in dic_CouponMedium_Type; for it the selected foods
                // are loaded from the database, because they are not bound directly to
                // FcouponFoodId.
                if (this.Model.GetValue("FCouponType").ToString() == "4")
                {
                    var id = this.View.Model.DataObject["Id"].ToString();
                    // First source: rows of T_CRM_CouponExchangeFood joined to this bill by FID.
                    // The bill id is formatted straight into the SQL text.
                    var sql = string.Format(@"/*dialect*/select t.FCOUPONFOODID from T_CRM_CouponExchangeFood t left join T_CRM_CouponBatchCreate a on a.FID= t.FID where a.FID={0}", id);
                    var result = DBUtils.ExecuteDynamicObject(base.Context, sql);
                    if (result.Count > 0)
                    {
                        string[] itemarr = result.Select(r => r["FCouponFoodId"].ToString()).Distinct().ToArray();
                        this.View.Model.SetItemValueByID("FcouponFoodId", itemarr,0);
                    }
                    else
                    {
                        // Fallback when there are no exchange rows: the single FCOUPONFOODID
                        // column on the bill row itself, taken only when it is greater than zero.
                        var sql2 = string.Format(@"/*dialect*/select FCOUPONFOODID from T_CRM_CouponBatchCreate where FID={0} and FCOUPONFOODID>0", id);
                        var result2 = DBUtils.ExecuteDynamicObject(base.Context, sql2);
                        if (result2.Count > 0)
                        {
                            string[] itemarr = result2.Select(r => r["FCouponFoodId"].ToString()).Distinct().ToArray();
                            this.View.Model.SetItemValueByID("FCouponFoodId", itemarr, 0);
                        }
                    }
                }

                //默认单品满赠
                if (this.View.Model.GetValue("FRADIOFOODGROUP").ToString() == "")
                {
                    // An empty food-group choice becomes 1, the value SetFoodFilterControlEnabled
                    // treats as the exclude-category mode.
                    this.View.Model.SetValue("FRADIOFOODGROUP", "1");
                }
                //检查适用期限的设置
                if (this.View.Model.GetValue("FRadioValidTypeGroup").ToString() == "0" || this.View.Model.GetValue("FRadioValidTypeGroup").ToString() == "")
                {
                    // When no validity mode is stored (0 or empty), enable type 2 gets dynamic
                    // days-after-receipt (2/1) with 0 days until start; any other enable type gets
                    // fixed period with zero until-start days and zero days.
                    if (this.View.Model.GetValue("FEnableType").ToString() == "2")
                    {
                        this.View.Model.SetValue("FRadioValidTypeGroup", "2");
                        this.View.Model.SetValue("FRadioDynamicDateGroup", "1");
                        this.View.Model.SetValue("FUntilStartDays", "0");
                    }
                    else
                    {
                        this.View.Model.SetValue("FRADIOVALIDTYPEGROUP", "1");
                        this.View.Model.SetValue("FRADIODYNAMICDATEGROUP", "1");
                        this.View.Model.SetValue("FUntilStartDays", "0");
                        this.View.Model.SetValue("FDays", "0");
                    }
                }
            }
            // Only medium 2 with kind 1 keeps a latest-receive date; for any other combination the
            // field is blanked on load, and AfterSave repeats the same rule.
            if (!(Convert.ToString(this.View.Model.GetValue("FCOUPONMEDIUM")) == "2" && Convert.ToString(this.View.Model.GetValue("FCOUPONKIND")) == "1"))
            {
                this.View.Model.SetValue("FAPPLYENDDATE", ""); //普通电子券才有最迟领取日期；其他券的弹框是空的；最迟领取日期默认领取截止日或生效截止日。
            }
            //券生效方式为动态：[截至日期]=2099-01-01
            if (this.View.Model.GetValue("FRadioValidTypeGroup").ToString() == "2" && this.View.Model.GetValue("FRADIODYNAMICDATEGROUP").ToString() == "1")
            {
                this.View.Model.SetValue("FPublishDate", "");
                this.View.Model.SetValue("FEndTime", "");
            }
            this.SetFoodFilterControlEnabled();

            // Types 4, 5 and 6 (food, recharge and rights coupons in the caption table) do not use
            // category filters, so those controls are disabled whatever
            // SetFoodFilterControlEnabled chose just before.
            if (Convert.ToInt32(this.View.Model.GetValue("FCOUPONTYPE")) > 3)
            {
                this.View.GetControl("FExceptFoodGroupId").Enabled = false;
                this.View.GetControl("FIncludeFoodGroupId").Enabled = false;
                this.View.GetControl("FRadioFoodByExcept").Enabled = false;
                this.View.GetControl("FRadioFoodByInclude").Enabled = false;
            }
        }

        /// <summary>
        /// Reacts to edits of five fields. Keys are upper-cased first, so the case labels match no
        /// matter how the field key is cased in metadata.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FCOUPONMEDIUM":
                    // Any medium other than 1 or 2 gets an error and leaves the current dropdown
                    // items as they are.
                    int mediumValue = int.Parse(this.View.Model.GetValue("FCouponMedium").ToString());
                    if (!dic_CouponMedium_Type.Keys.Contains(mediumValue))
                    {
                        this.View.ShowErrMessage("优惠券介质只能为1：实体卷和2：:电子劵！");
                        return;
                    }
                    // Rebuilds the coupon-type dropdown for the new medium, as in the copy branch
                    // of AfterBindData: for medium 2 the list has five items, without type 5.
                    var control = this.View.GetFieldEditor<ComboFieldEditor>("FCouponType", 0);
                    var comboItems = new List<EnumItem>();
                    foreach (var item in dic_CouponMedium_Type[mediumValue])
                    {
                        EnumItem enumItem = new EnumItem();
                        enumItem.Value = item.Key.ToString();
                        enumItem.Caption = new LocaleValue(item.Value);
                        comboItems.Add(enumItem);
                    }
                    control.SetComboItems(comboItems);
                    this.View.UpdateView("FCouponMedium");
                    break;
                case "FPUBLICID":
                    //赋值公众号名称
                    if (this.View.Model.GetValue("FPublicId") != null)
                    {
                        // The public account is a base-data object; its app id and app name
                        // properties are copied into plain text fields, and both are cleared when
                        // the account is removed.
                        this.View.Model.SetValue("FpublicAppId",((DynamicObject )this.View.Model.GetValue("FPublicId"))["FPublicAppId"].ToString());
                        this.View.Model.SetValue("FpubicName", ((DynamicObject)this.View.Model.GetValue("FPublicId"))["FPubicAppName"].ToString());
                    }
                    else
                    {
                        this.View.Model.SetValue("FpublicAppId", "");
                        this.View.Model.SetValue("FpubicName", "");
                    }
                    break;
                case "FCOUPONTYPE":
                    //食品券：单品满赠 、每满减；主食锦上添花；一物一价：变更时，清空排除及包含分类；分摊比例清空
                    this.SetFoodFilterControlState();
                    break;
                case "FRADIOFOODGROUP":
                    //满足要求食品(满赠/满减)：【包含分类】置灰；【排除分类】解灰；变更时，清空排除及包含分类；分摊比例清空
                    this.SetFoodFilterControlEnabled();
                    break;
                case "FUSEBYSHARE":
                    //清空分摊比例
                    if (this.View.Model.GetValue("FUseByShare").ToString() == "True")
                    {
                        this.View.Model.SetValue("FUseByShareNum", 1);
                    }
                    else
                    {
                        this.View.Model.SetValue("FUseByShareNum", 0);
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Enables exactly one of the except, include or include-kind controls according to
        /// FRadioFoodGroup and clears the values of the others. It is called after binding and when
        /// the food-group field changes.
        /// </summary>
        private void SetFoodFilterControlEnabled()
        {
            //单品满赠 折扣率 折扣金额 充值券：【满足要求食品】解灰）、【排除分类】解灰【包含分类】置灰；变更时，清空排除及包含分类；分摊比例清空            
            int foodType = 0;
            // Logs the raw food-group value under the CY_CRMCouponRegister tag before parsing.
            Logger.Info("CY_CRMCouponRegister", this.View.Model.GetValue("FRadioFoodGroup").ToString());
            // A value that does not parse as an integer, such as an empty string, becomes mode 1
            // and is written back into the model. Modes other than 1, 2 or 3 leave controls and
            // values unchanged.
            if (int.TryParse(this.View.Model.GetValue("FRadioFoodGroup").ToString(),out int foodValue))
            {
                foodType = foodValue;
            }
            else
            {
                foodType = 1;
                this.View.Model.SetValue("FRadioFoodGroup", 1);
            }
            switch (foodType)
            {
                case 1:
                    //排除
                    this.View.GetControl("FExceptFoodGroupId").Enabled = true;
                    this.View.GetControl("FIncludeFoodGroupId").Enabled = false;
                    this.View.GetControl("FIncludeFoodGroupKind").Enabled = false;
                    this.View.Model.SetValue("FIncludeFoodGroupId", "");
                    this.View.Model.SetValue("FIncludeFoodGroupKind", "");
                    break;
                case 2:
                    //包含
                    this.View.GetControl("FExceptFoodGroupId").Enabled = false;
                    // Mode 2, include: only the include-category control is editable; except
                    // category and include kind are cleared.
                    this.View.GetControl("FIncludeFoodGroupId").Enabled = true;
                    this.View.GetControl("FIncludeFoodGroupKind").Enabled = false;
                    this.View.Model.SetValue("FExceptFoodGroupId", "");
                    this.View.Model.SetValue("FIncludeFoodGroupKind", "");
                    break;
                case 3:
                    // Mode 3: only the include-kind control is editable; both category fields are
                    // cleared.
                    this.View.GetControl("FExceptFoodGroupId").Enabled = false;
                    this.View.GetControl("FIncludeFoodGroupId").Enabled = false;
                    this.View.GetControl("FIncludeFoodGroupKind").Enabled = true;
                    this.View.Model.SetValue("FExceptFoodGroupId", "");
                    this.View.Model.SetValue("FIncludeFoodGroupId", "");
                    break;
            }
        }

        /// <summary>
        /// Validates only while the document status is not C; once it is C, the bill is passed to
        /// the base save with no checks. Each failed check shows a message and sets e.Cancel but
        /// does not return, so later checks still run and base.BeforeSave is always reached.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            //单据未审核
            if (this.View.Model.GetValue("FDocumentStatus").ToString().ToUpper() != "C")
            {
                int medium = Convert.ToInt16(this.View.Model.GetValue("FCOUPONMEDIUM")),//优惠券介质
                    quanType = Convert.ToInt16(this.View.Model.GetValue("FCOUPONTYPE"));//优惠券种类
                string sRadioGroup = this.View.Model.GetValue("FRADIOGROUP").ToString();//生成方式
                // A recharge coupon is medium 1 with type 5, and FRADIOGROUP 2 marks random-code
                // generation; both skip the number-range checks, since those use start, end and
                // value length.
                bool isCharge = (medium == 1 && quanType == 5);//充值券
                bool isRandom = sRadioGroup == "2";//
                //除充值券外，检查截至值长度是否大于等于开始值长度
                string strEnd = this.View.Model.GetValue("FEnd").ToString();//截至值
                if (!isCharge && !isRandom)
                {
                    int valueLen = Convert.ToInt32(this.View.Model.GetValue("FValueLen"));//数值长度
                    // The end value is checked as text length against the number length: for
                    // example an end of "123456" with a value length of 5 is rejected.
                    if (strEnd.Length > valueLen)
                    {
                        this.View.ShowErrMessage("截止值长度不能大于数值长度！");
                        e.Cancel = true;
                    }
                }
                //检查生成的券编号是否重复
                int batchQty = Convert.ToInt32(this.View.Model.GetValue("FBatchQty"));//批量数量
                if (!isCharge && !isRandom)
                {
                    // A non-zero result from the coupon service means numbers in this range
                    // already exist. strStartNumber and strEndNumber go into the message as they
                    // are held.
                    if (this.CheckOverlap() != 0)
                    {
                        this.View.ShowErrMessage(string.Format("已存在券编号在{0}-{1}的优惠券，请调整开始值、截止值重新生成！", this.strStartNumber, this.strEndNumber));
                        e.Cancel = true;
                    }
                    string billNo = this.View.Model.GetValue("FBillNo") == null ? string.Empty : this.View.Model.GetValue("FBillNo").ToString();
                    // Rejects the range if it overlaps an approved rule with the same prefix,
                    // suffix and value length, other than this bill.
                    if (this.CheckCouponRuleOverlap(billNo))
                    {
                        this.View.ShowErrMessage(string.Format("已存在券编号区间相同的制券规则，请检查！"));
                        e.Cancel = true;
                    }

                    long start = Convert.ToInt64(this.View.Model.GetValue("FStart"));
                    //检查生成数量是否与截止值是否符合
                    long end = Convert.ToInt64(strEnd);
                    // The quantity wins over the end value: start 1001, end 1100 and quantity 50
                    // give 100 ≠ 50, so FEnd is rewritten to 1001 + 50 − 1 = 1050. This runs after
                    // the overlap checks, which used the old end value.
                    if (end - start + 1 != batchQty)
                    {
                        this.View.Model.SetValue("FEnd", start + batchQty - 1);
                    }
                }
                //检查前缀、后缀是否为空
                string strPrefix = this.View.Model.GetValue("FPREFIX") == null ? null : this.View.Model.GetValue("FPREFIX").ToString();//前缀
                string strAppendix = this.View.Model.GetValue("FAPPENDIX") == null ? null : this.View.Model.GetValue("FAPPENDIX").ToString(); //后缀
                int lenRecharge = this.View.Model.GetValue("FRechargeTicketLength") == null ? 0 : Convert.ToInt32(this.View.Model.GetValue("FRechargeTicketLength")); //位数
                // Prefix and suffix are stored trimmed; null or empty values are left as they are.
                if(!string.IsNullOrEmpty(strPrefix))
                {
                    this.View.Model.SetValue("FPREFIX",strPrefix.Trim());
                }
                if (!string.IsNullOrEmpty(strAppendix))
                {
                    this.View.Model.SetValue("FAPPENDIX", strAppendix.Trim());
                }
                if (isRandom)
                    {
                        // Random codes must be 15 to 20 digits long inclusive; 14 or 21 is
                        // rejected, and a null length counts as 0.
                        if (lenRecharge < 15 || lenRecharge > 20)
                        {
                            this.View.ShowErrMessage("随机码位数为15到20位！");
                            e.Cancel = true;
                        }
                    }
                //检查截止日期是否大于等于券生效起始日期
                //检查截止日期是否小于等于券生效截至日期，检查日期是否为必填项

                //电子券类型 且 开启持续有效 判断 检查截止日期是否大于等于领取达到日期,检查投放截止日期是否小于等于券生效截至日期
                if (this.View.Model.GetValue("FCouponMedium").ToString() == "2" &&
                        this.View.Model.GetValue("FCouponKind").ToString() == "1" &&
                        this.View.Model.GetValue("FEnableType").ToString() == "1")
                {
                    string getEndTime = "";
                    if (this.View.Model.GetValue("FApplyEndDate") != null)
                        getEndTime = this.View.Model.GetValue("FApplyEndDate").ToString();
                    else
                    {
                        this.View.ShowErrMessage("请输入最迟领取日期！");
                        e.Cancel = true;
                    }
                    if (string.IsNullOrWhiteSpace(getEndTime))
                    {
                        this.View.ShowErrMessage("请输入最迟领取日期！");
                        e.Cancel = true;
                    }

                    //动态时间时：如果是访问后生效,则无生效起始日期,但是最迟领取日期一定要小于有效截止日期
                    //动态时间时：如果是固定时间段,且固定生效起始日期和生效截止日期都不为空,此时最迟领取日期小于生效截止日期，否则报错
                    string getRadioValidTypeGroupStr = this.View.Model.GetValue("FRADIOVALIDTYPEGROUP").ToString();
                    string getRadioDynamicDateGroupStr = this.View.Model.GetValue("FRADIODYNAMICDATEGROUP").ToString();                    
                    // In dynamic days-after-receipt mode the end date is only the 2099-01-01
                    // placeholder, so the comparison is skipped. DateTime.Parse throws if either
                    // stored value is not a date.
                    if (!(getRadioValidTypeGroupStr=="2"&& getRadioDynamicDateGroupStr == "1") //非动态时间
                        &&this.View.Model.GetValue("FApplyEndDate") != null
                        && this.View.Model.GetValue("FEndTime")!=null
                        &&DateTime.Parse(getEndTime) > DateTime.Parse(this.View.Model.GetValue("FEndTime").ToString()))
                    {
                        this.View.ShowErrMessage("普通电子券的领取截止日不能超过券的有效期！");
                        e.Cancel = true;
                    }

                }
                else//非持续有效时，校验领取截止时间为空时，赋值为生成时间
                {
                    if (this.View.Model.GetValue("FApplyEndDate") == null)
                    {
                        // For every other medium, kind or enable type, a missing latest-receive
                        // date is filled with today's date without time; AfterSave and
                        // AfterDoOperation may blank it again on the form.
                        this.View.Model.SetValue("FApplyEndDate", DateTime.Now.Date);
                    }
                }

                //券生效方式为固定时间段时
                if (this.View.Model.GetValue("FRadioValidTypeGroup").ToString() == "1")
                {
                    //检查起始日期是否为空
                    string validStartTime = this.View.Model.GetValue("FPublishDate").ToString();
                    if (string.IsNullOrWhiteSpace(validStartTime))
                    {
                        this.View.ShowErrMessage("请输入起始日期！");
                        e.Cancel = true;
                    }
                    //电子券类型 且 开启持续有效 判断起始时间 起始时间按生成日期，生成之后不允许变更
                    else if (this.View.Model.GetValue("FApplyEndDate") != null && 
                        DateTime.Parse(this.View.Model.GetValue("FApplyEndDate").ToString())
                        < DateTime.Parse(validStartTime) && this.View.Model.GetValue("FCouponMedium").ToString() == "2"
                        && this.View.Model.GetValue("FCouponKind").ToString() == "1")
                    {
                        this.View.ShowErrMessage("普通电子券的领取截止日不能小于券的生效起始日期！");
                        e.Cancel = true;
                    }

                    //检查截至日期是否为空
                    if (this.View.Model.GetValue("FEndTime") != null)
                    {
                        string validEndTime = this.View.Model.GetValue("FEndTime").ToString();
                        if (string.IsNullOrWhiteSpace(validEndTime))
                        {
                            this.View.ShowErrMessage("请输入截止日期！");
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        this.View.ShowErrMessage("请输入截止日期！");
                        e.Cancel = true;
                    }
                }
                //券生效方式为动态时间
                if (this.View.Model.GetValue("FRadioValidTypeGroup").ToString() == "2")
                {
                    //【动态时间方式-固定日期】是：领取当天生效【截至日期】 >=血日期
                    if (this.View.Model.GetValue("FRadioDynamicDateGroup").ToString() == "1")
                    {
                        //检查领取几天后生效
                        string untilStartDays = this.View.Model.GetValue("FUntilStartDays").ToString();
                        if (string.IsNullOrWhiteSpace(untilStartDays))
                        {
                            this.View.ShowErrMessage("请输入领取几天后生效！");
                            e.Cancel = true;
                        }
                        //检查有效期天数
                        string days = this.View.Model.GetValue("FDays").ToString();
                        if (string.IsNullOrWhiteSpace(days))
                        {
                            this.View.ShowErrMessage("请输入有效期天数！");
                            e.Cancel = true;
                        }
                        else if (Convert.ToUInt64(days) <= 0)
                        {
                            this.View.ShowErrMessage("有效期天数应大于0！");
                            e.Cancel = true;
                        }
                        //生效起始日期取当天
                        this.View.Model.SetValue("FPublishDate", DateTime.Now.ToShortDateString());
                        this.View.Model.SetValue("FEndTime", "2099-01-01");
                    }
                    //【动态时间方式-固定日期】否：按周次生效	【截至日期】>=血日期
                    if (this.View.Model.GetValue("FRadioDynamicDateGroup").ToString() == "2")
                    {
                        //检查每周几生效
                        string effectWeek = this.View.Model.GetValue("FEffectWeek").ToString();
                        if (string.IsNullOrWhiteSpace(effectWeek))
                        {
                            this.View.ShowErrMessage("请输入每周几生效！");
                            e.Cancel = true;
                        }

                        //检查截止日期是否为空
                        if (this.View.Model.GetValue("FEndTime") != null)
                        {
                            string nowEndTime = this.View.Model.GetValue("FEndTime").ToString();
                            if (string.IsNullOrWhiteSpace(nowEndTime))
                            {
                                this.View.ShowErrMessage("请输入截止日期！");
                                e.Cancel = true;
                            }
                            //电子券类型 且 开启持续有效  判断起始时间 起始时间按生成日期，生成之后不允许变更
                            else if (this.View.Model.GetValue("FApplyEndDate") != null &&
                                DateTime.Parse(this.View.Model.GetValue("FApplyEndDate").ToString()) > DateTime.Parse(nowEndTime))
                            {
                                this.View.ShowErrMessage("普通电子券的领取截止日不能超过券的有效期！");
                                e.Cancel = true;
                            }

                        }
                        else
                        {
                            this.View.ShowErrMessage("请输入截止日期！");
                            e.Cancel = true;
                        }
                        //生效起始日期取当天
                        this.View.Model.SetValue("FPublishDate", DateTime.Now.ToShortDateString());
                    }
                }
                //一次发行数不能大于10w
                if (batchQty > 100000 && Convert.ToInt16(this.View.Model.GetValue("FCouponMedium"))!=2)
                {
                    this.View.ShowErrMessage("实物券一次不能超过十万张。");
                    e.Cancel = true;
                }
            }
            base.BeforeSave(e);
        }

        /// <summary>
        /// Runs after a save that has gone through: shows the distributed quantity hidden for new
        /// bills and blanks the same placeholder fields as AfterBindData, so the form looks the
        /// same after save as after reload.
        /// </summary>
        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            this.View.GetControl("FDistributedQty").Visible = true;

            //券生效方式为动态时间
            if (this.View.Model.GetValue("FRadioValidTypeGroup").ToString() == "2" 
                && this.View.Model.GetValue("FRADIODYNAMICDATEGROUP").ToString() == "1")
            {
                this.View.Model.SetValue("FPublishDate","");
                this.View.Model.SetValue("FEndTime", "");
            }
            if (!(Convert.ToString(this.View.Model.GetValue("FCOUPONMEDIUM")) == "2" && Convert.ToString(this.View.Model.GetValue("FCOUPONKIND")) == "1"))
            {
                this.View.Model.SetValue("FAPPLYENDDATE", ""); //普通电子券才有最迟领取日期；其他券的弹框是空的；最迟领取日期默认领取截止日或生效截止日。
            }
        }

        /// <summary>
        /// When a draft or save fails, the placeholder values BeforeSave wrote into the model are
        /// removed again, so a retry starts from what the user entered.
        /// </summary>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            if (e.Operation.OperationId == FormOperation.Operation_Draft ||
                e.Operation.OperationId == FormOperation.Operation_Save)
            {
                if (!e.OperationResult.IsSuccess)
                {
                    //券生效方式为动态时间
                    if (this.View.Model.GetValue("FRadioValidTypeGroup").ToString() == "2" && 
                        this.View.Model.GetValue("FRadioDynamicDateGroup").ToString() == "1")
                    {
                        this.View.Model.SetValue("FPublishDate", "");
                        this.View.Model.SetValue("FEndTime", "");
                    }
                    else if (this.View.Model.GetValue("FRadioValidTypeGroup").ToString() == "2" && 
                        this.View.Model.GetValue("FRadioDynamicDateGroup").ToString() == "2")
                    {
                        this.View.Model.SetValue("FPublishDate", "");
                    }
                    // A disabled latest-receive field can only have been filled by code, such as
                    // the today fallback in BeforeSave, so it is cleared.
                    if (!this.View.GetControl("FApplyEndDate").Enabled)
                    {
                        this.View.Model.SetValue("FApplyEndDate", "");
                    }
                }
            }
        }

        /// <summary>
        /// Handles the toolbar buttons: view coupons, generate, approve checks and QR code.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBVIEW":
                    //判断
                    if (this.allBatch.Length <= 0)
                    {
                        string batch = this.View.Model.GetValue("FGENERATEBATCH") == null ? "" : this.View.Model.GetValue("FGENERATEBATCH").ToString();
                        this.allBatch.AppendFormat("'{0}',", batch);
                    }
                    //显示列表
                    ListShowParameter listParam = new ListShowParameter();
                    listParam.FormId = "DE_CRM_Coupon";
                    listParam.ParentPageId = this.View.PageId;
                    listParam.OpenStyle.ShowType = ShowType.Modal;
                    listParam.ListFilterParameter.Filter = string.Format("FGenerateBatch in ('{0}')",strBatch);
                    this.View.ShowForm(listParam);
                    break;

                // Generation reads the stored bill by bill number, so the bill must already be
                // saved; FISCREAT 1 on that row stops a second generation.
                case "TBCREATE":
                    var billNo = this.View.Model.GetValue("FBillNo").ToString();
                    var s = "/*dialect*/ select * from T_CRM_CouponBatchCreate where FBILLNO=@FBillNo";
                    var dataObjects = DBUtils.ExecuteDynamicObject(this.Context, s, null, null, CommandType.Text, new SqlParam("@FBillNo", KDDbType.String, billNo));
                    if (dataObjects.Count > 0) {
                        var dataObject = dataObjects[0];
                        var isCreate = Convert.ToString(dataObject["FISCREAT"]);
                        if (!string.IsNullOrEmpty(isCreate))
                        {
                            int nIsCreate = Convert.ToInt32(isCreate);
                            if (nIsCreate == 1)
                            {
                                this.View.ShowErrMessage("已生成,无法再次生成");
                                e.Cancel = true;
                                return;
                            }
                        }
                    }

                    //优惠券种类不是充值券，生成活动券时检查生成产生的券编号是否已经存在
                    int medium = Convert.ToInt16(this.View.Model.GetValue("FCOUPONMEDIUM")),//优惠券介质
                        quanType = Convert.ToInt16(this.View.Model.GetValue("FCOUPONTYPE"));//优惠券种类
                    string sRadioGroup = this.View.Model.GetValue("FRADIOGROUP").ToString();//生成方式
                    // The number checks match BeforeSave and are skipped for recharge coupons and
                    // random codes, but here the first failure returns at once.
                    if (!(medium == 1 && quanType == 5))
                    {
                        if (!(sRadioGroup == "2"))
                        {
                            string strEnd = this.View.Model.GetValue("FEnd").ToString();//截至值
                            int valueLen = Convert.ToInt32(this.View.Model.GetValue("FValueLen"));//数值长度
                            if (strEnd.Length > valueLen)
                            {
                                this.View.ShowErrMessage("截止值长度不能大于数值长度！");
                                e.Cancel = true;
                                return;
                            }
                            if (this.CheckOverlap() != 0)
                            {
                                this.View.ShowErrMessage(string.Format("已存在券编号在{0}-{1}的优惠券，请调整开始值、截止值重新生成！", this.strStartNumber, this.strEndNumber));
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                    // The stored row, not the form model, is passed to the coupon service, with a
                    // new batch GUID placed on it first.
                    s = "/*dialect*/ select * from T_CRM_CouponBatchCreate where FBILLNO=@FBillNo";
                    var model = DBUtils.ExecuteDynamicObject(this.Context, s, null, null, CommandType.Text, new SqlParam("@FBillNo", KDDbType.String, billNo)).FirstOrDefault();
                    var newBatchNo = Guid.NewGuid().ToString();
                    model["FGENERATEBATCH"] = newBatchNo;
                    this.strBatch = newBatchNo;
                    int pResult = -1;
                    // Recharge coupons (medium 1, type 5) go to the random recharge generator; all
                    // other coupons go to the regular number-range generator.
                    if (medium == 1 && quanType == 5)
                    {
                        pResult = CouponServiceHelper.CreateRandomRechargeCoupon(this.Context, model, this.strBatch);
                    }
                    else
                    {
                        pResult = CouponServiceHelper.CreateCoupon(this.Context, model, this.strBatch);
                    }
                    // A positive result counts as success. Only then are the new batch id and
                    // FISCREAT=1 written to the bill row, which makes the check above block any
                    // later generation.
                    if (pResult > 0)
                    {
                        this.View.ShowMessage("生成成功!");
                        // Updates the form too, so TBVIEW, which filters on strBatch, shows the
                        // coupons just made.
                        this.View.Model.SetValue("FGENERATEBATCH",newBatchNo);
                        var sql = "update T_CRM_CouponBatchCreate set FGENERATEBATCH=@FGenerateBatch, FISCREAT=1  where FBillNo=@FBillNo";
                        DBUtils.Execute(this.Context, sql, new List<SqlParam>
                        {
                            new SqlParam("@FGenerateBatch", KDDbType.String, newBatchNo),
                            new SqlParam("@FBillNo", KDDbType.String, this.View.Model.GetValue("FBillNo").ToString())
                        });
                    }
                    else
                    {
                        this.View.ShowErrMessage("生成失败!");
                    }
                    break;

                // Both approve buttons repeat the number-overlap check, since coupons from other
                // bills may have been made after this bill was saved; recharge coupons and random
                // codes are skipped.
                case "TBSPLITAPPROVE":
                case "TBAPPROVE":
                    //检查产生的券编号是否重复
                    if (Convert.ToInt16(this.View.Model.GetValue("FCOUPONMEDIUM")) == 1 && Convert.ToInt16(this.View.Model.GetValue("FCOUPONTYPE")) == 5)
                    {
                        //充值券,不需要检查
                    }
                    else if (this.View.Model.GetValue("FRADIOGROUP").ToString() == "2")
                    {
                        //随机码，不需要检查
                    }
                    else if (this.CheckOverlap() != 0)
                    {
                        this.View.ShowErrMessage(string.Format("已存在券编号在{0}-{1}的优惠券，请调整开始值、截止值重新生成！", this.strStartNumber, this.strEndNumber));
                        e.Cancel = true;
                        return;
                    }
                    break;
                case "TBBTNCREATEQRCODE":
                    // Needs medium 2, kind 1 and a creation way of 2 or 3; the message names these
                    // as electronic, ordinary and including QR-code receipt.
                    if (this.View.Model.GetValue("FCouponMedium").ToString() != "2" ||
                        this.View.Model.GetValue("FCouponKind").ToString() != "1" ||
                        (this.View.Model.GetValue("FCOUPONCREATEWAY").ToString() != "2" &&
                        this.View.Model.GetValue("FCOUPONCREATEWAY").ToString() != "3"))
                    {
                        this.View.ShowWarnningMessage("不满足生成二维码的条件:1.优惠券介质为电子券;2.优惠券种类为普通券;3.优惠券发放方式包含二维码领取");
                        e.Cancel = true;
                        return;
                    }
                    //打开二维码窗口
                    DynamicFormShowParameter popupFormParameter1 = new DynamicFormShowParameter();
                    // The QR-code form receives the bill's primary key as FBatchRuleId.
                    popupFormParameter1.FormId = "JALMEREN_QRCode";
                    popupFormParameter1.CustomParams.Add("FBatchRuleId", this.Model.DataObject["Id"].ToString());
                    // The callback runs when the popup closes: no return data means nothing
                    // happens, a cancelled result shows a message, and any other result refreshes
                    // this form.
                    this.View.ShowForm(popupFormParameter1, delegate (FormResult formResult)
                    {
                        if (formResult != null)
                        {
                            if (formResult.ReturnData == null)
                            {
                                return;
                            }

                            var result = (IxbeNo.DE.CRM.Business.PlugIn.DynamicForm.BindGuestPopupFormReturnInfo)formResult.ReturnData;
                            if (result.IsCanceled)
                            {
                                this.View.ShowMessage("操作被取消");
                                return;
                            }
                            else
                            {
                                //刷新视图UI
                                this.View.InvokeFormOperation(FormOperationEnum.Refresh);
                            }
                        }
                    });
                    break;
            }
        }
        #region 方法
        /// <summary>
        /// 检查生成的券编号是否重复
        /// </summary>
        /// <returns></returns>
        private int CheckOverlap()
        {
            // Collects the number pattern from the form and asks the coupon service whether
            // coupons in that range already exist; a non-zero return means they do. A null prefix
            // or suffix is treated as empty and also written back as an empty string.
            string strPrefix = string.Empty; //前缀
            string strAppendix = string.Empty; //后缀
            object objPrefix = this.View.Model.GetValue("FPrefix");
            if (objPrefix != null) 
                strPrefix = objPrefix.ToString();
            else
                this.View.Model.SetValue("FPrefix", "");
            object objAppendix = this.View.Model.GetValue("FAppendix");
            if (objAppendix != null)
                strAppendix = objAppendix.ToString();
            else
                this.View.Model.SetValue("FAppendix", "");

            long valueLen = Convert.ToInt64(this.View.Model.GetValue("FValueLen"));
            long start = Convert.ToInt64(this.View.Model.GetValue("FStart"));
            long end = Convert.ToInt64(this.View.Model.GetValue("FEnd"));
            int batchQty = Convert.ToInt32(this.View.Model.GetValue("FBatchQty"));
            return CouponServiceHelper.CheckOverlap(this.Context, start, end, valueLen, strPrefix, strAppendix, batchQty);
        }

        /// <summary>
        /// Returns true when an approved rule (status C) with the same prefix, suffix and value
        /// length has a range that overlaps the current start and end. The current bill number is
        /// excluded so a bill never clashes with itself; an empty number adds no exclusion.
        /// </summary>
        private bool CheckCouponRuleOverlap(string billNo)
        {
            string strPrefix = this.View.Model.GetValue("FPrefix") != null ? this.View.Model.GetValue("FPrefix").ToString() : ""; //前缀
            string strAppendix = this.View.Model.GetValue("FAppendix") != null ? this.View.Model.GetValue("FAppendix").ToString() : ""; //后缀
            long valueLen = Convert.ToInt64(this.View.Model.GetValue("FValueLen"));
            long start = Convert.ToInt64(this.View.Model.GetValue("FStart"));
            long end = Convert.ToInt64(this.View.Model.GetValue("FEnd"));

            // The value length is a long, so putting it straight into the SQL text can only add
            // digits; prefix and suffix are passed as parameters.
            var sql = $"select * from T_CRM_CouponBatchCreate where FPREFIX=@FPrefix and FAPPENDIX=@FAppendix and FVALUELEN={valueLen} and FDOCUMENTSTATUS='C'";
            var sqlParams = new List<SqlParam>
            {
                new SqlParam("@FPrefix", KDDbType.String, strPrefix),
                new SqlParam("@FAppendix", KDDbType.String, strAppendix)
            };
            if (!string.IsNullOrEmpty(billNo))
            {
                sql += " and fbillno != @FBillNo";
                sqlParams.Add(new SqlParam("@FBillNo", KDDbType.String, billNo));
            }

            var result = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, sqlParams.ToArray());
            foreach (var item in result)
            {
                var startExist = Convert.ToInt64(item["FSTART"]);
                var endExist = Convert.ToInt64(item["FEND"]);
                // Closed ranges overlap when each starts before the other ends: 100–200 against an
                // existing 150–300 gives 200 ≥ 150 and 100 ≤ 300, so true; against 201–300, 200 ≥
                // 201 fails, so false.
                if (end >= startExist && start <= endExist)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs when the coupon type changes and resets the food-group mode and category controls
        /// for that type. int.Parse throws on an empty type, and values outside 1 to 6 change
        /// nothing.
        /// </summary>
        private void SetFoodFilterControlState()
        {
            int couponType = int.Parse(this.View.Model.GetValue("FCouponType").ToString());
            switch (couponType)
            {
                // Types 1 to 3 set the food-group mode to 1, enable both mode choices and the
                // except category, disable include category and clear both category values.
                case 1:
                    this.View.Model.SetValue("FRadioFoodGroup","1");
                    this.View.GetControl("FRadioFoodByExcept").Enabled = true;
                    this.View.GetControl("FRadioFoodByInclude").Enabled = true;
                    this.View.GetControl("FExceptFoodGroupId").Enabled = true;
                    this.View.GetControl("FIncludeFoodGroupId").Enabled = false;
                    this.View.Model.SetValue("FExceptFoodGroupId", "");
                    this.View.Model.SetValue("FIncludeFoodGroupId", "");
                    break;
                case 2:
                    this.View.GetControl("FRadioFoodByExcept").Enabled = true;
                    this.View.GetControl("FRadioFoodByInclude").Enabled = true;
                    this.View.Model.SetValue("FRadioFoodGroup","1");
                    this.View.GetControl("FExceptFoodGroupId").Enabled = true;
                    this.View.GetControl("FIncludeFoodGroupId").Enabled = false;
                    this.View.Model.SetValue("FExceptFoodGroupId", "");
                    this.View.Model.SetValue("FIncludeFoodGroupId", "");
                    break;
                case 3:
                    this.View.GetControl("FRadioFoodByExcept").Enabled = true;
                    this.View.GetControl("FRadioFoodByInclude").Enabled = true;
                    this.View.Model.SetValue("FRadioFoodGroup", "1");
                    this.View.GetControl("FExceptFoodGroupId").Enabled = true;
                    this.View.GetControl("FIncludeFoodGroupId").Enabled = false;
                    this.View.Model.SetValue("FExceptFoodGroupId", "");
                    this.View.Model.SetValue("FIncludeFoodGroupId", "");
                break;
                // Type 4 clears and disables both categories and both mode choices but leaves
                // FRadioFoodGroup as it is.
                case 4:
                    this.View.Model.SetValue("FExceptFoodGroupId", "");
                    this.View.Model.SetValue("FIncludeFoodGroupId", "");
                    this.View.GetControl("FExceptFoodGroupId").Enabled = false;
                    this.View.GetControl("FIncludeFoodGroupId").Enabled = false;
                    this.View.GetControl("FRadioFoodByExcept").Enabled = false;
                    this.View.GetControl("FRadioFoodByInclude").Enabled = false;
                    break;
                // Types 5 and 6 are handled alike: mode choices and both categories are disabled,
                // the food-group mode is reset to 1 and both category values are cleared.
                case 5:
                    this.View.GetControl("FRadioFoodByExcept").Enabled = false;
                    this.View.GetControl("FRadioFoodByInclude").Enabled = false;
                    this.View.Model.SetValue("FRadioFoodGroup", "1");
                    this.View.GetControl("FExceptFoodGroupId").Enabled = false;
                    this.View.GetControl("FIncludeFoodGroupId").Enabled = false;
                    this.View.Model.SetValue("FExceptFoodGroupId", "");
                    this.View.Model.SetValue("FIncludeFoodGroupId", "");
                    break;
                case 6:
                    this.View.GetControl("FRadioFoodByExcept").Enabled = false;
                    this.View.GetControl("FRadioFoodByInclude").Enabled = false;
                    this.View.Model.SetValue("FRadioFoodGroup", "1");
                    this.View.GetControl("FExceptFoodGroupId").Enabled = false;
                    this.View.GetControl("FIncludeFoodGroupId").Enabled = false;
                    this.View.Model.SetValue("FExceptFoodGroupId", "");
                    this.View.Model.SetValue("FIncludeFoodGroupId", "");
                    break;
            }
        }

        #endregion
    }
}
