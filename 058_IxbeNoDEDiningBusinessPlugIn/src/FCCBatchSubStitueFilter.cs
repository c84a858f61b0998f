/*
 * Filter-form plugin for cost card batch substitution settings. It restricts F7 lookups using a
 * five-item tuple read from the parent form's session key "FormInputParam": Item1 is the use-org
 * id, Item2 cost card FIDs, Item3 food ids, Item4 creator user ids and Item5 approver user ids. It
 * also keeps the food from/to range in order and fills one blank end from the other. OK is blocked
 * when the creation date range is reversed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.MFG.Utils;
using Kingdee.BOS.Core.CommonFilter;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("成本卡批量替代设置过滤插件")]
    public class FCCBatchSubStitueFilter : AbstractCommonFilterPlugIn
    {
        /// <summary>
        /// Besides base initialisation, sets the filter model's FormId to JALMEREN_SubBatchSet.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            (Model as ICommonFilterModelService).FormId = "JALMEREN_SubBatchSet";
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
          
            string filter = string.Empty;

            // The 'as' cast needs the session value to be this exact tuple type; otherwise
            // formInputParam is null and reading Item1 throws.
            Tuple<long, List<long>, List<long>,List<long>,List<long>> formInputParam = MFGBillUtil.GetParentFormSession<object>(View, "FormInputParam") as Tuple<long, List<long>, List<long>, List<long>, List<long>>;

            // When the use-org id counts as empty, the lookup is cancelled so no list opens.
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(formInputParam.Item1)) {//使用组织
                View.ShowMessage("请先设置成本卡替代方案的使用组织！");
                e.Cancel = true;
                return;
            }
           

            switch (e.FieldKey) {
                case "FBomId":// 成本卡
                case "FFoodFrom"://起始食品
                case "FFoodTo":      //结束食品
                    // For example, FBomId with Item2 {101,102} gives "FID IN(101,102)". The two
                    // food fields use Item3 against FOODID instead.
                    string customFilter = StringUtils.EqualsIgnoreCase(e.FieldKey, "FBomId") ? string.Format("FID IN({0})", string.Join(",", formInputParam.Item2)) : string.Format("FOODID IN({0})", string.Join(",", formInputParam.Item3));              
                    // An empty id list becomes "1=0 ", which matches no row, instead of an invalid
                    // "IN()".
                    if (ListUtils.IsEmpty(StringUtils.EqualsIgnoreCase(e.FieldKey, "FBomId") ? formInputParam.Item2 : formInputParam.Item3))
                    {
                        customFilter = "1=0 ";
                    }
                    // The list is also limited to records used by org Item1, created by that same
                    // org and with FFORBIDSTATUS 'A'. {1} is either empty or " AND " plus the
                    // list's existing filter.
                    filter = customFilter + "AND FUSEORGID ={0} AND FCREATEORGID=FUSEORGID AND FFORBIDSTATUS='A' {1}";
                    if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter = string.Format(filter, formInputParam.Item1 ,"");
                    }
                    else
                    {
                        // Any filter already on the list is kept and joined with AND.
                        e.ListFilterParameter.Filter = string.Format(filter, formInputParam.Item1, " AND " + e.ListFilterParameter.Filter);
                    }
                    // IsShowApproved is true only for the cost card lookup.
                    e.IsShowApproved = StringUtils.EqualsIgnoreCase(e.FieldKey, "FBomId") ? true : false;
                    break;
                case "FCreatorId"://创建人
                case "FApproverId":   //审核人
                    //取出对应值进行IN 查询用户
                    string userfilter = " FUSERID IN({0}) {1}";

                    // Unlike the food case, which uses 1=0, an empty user list returns early and
                    // leaves the user lookup unrestricted.
                    if (StringUtils.EqualsIgnoreCase(e.FieldKey, "FCreatorId") && ListUtils.IsEmpty(formInputParam.Item4))  
                    {// 创建人   先进行判断 如果数据准备查询直接不设置过滤
                        return;
                    }
                    if (StringUtils.EqualsIgnoreCase(e.FieldKey, "FApproverId") && ListUtils.IsEmpty(formInputParam.Item5))
                    {// 审核人  先进行判断 如果数据准备查询直接不设置过滤
                        return;
                    }

                    if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
                    {
                        // For example, FCreatorId with Item4 {7,8} gives " FUSERID IN(7,8) ".
                        e.ListFilterParameter.Filter = string.Format(userfilter, StringUtils.EqualsIgnoreCase(e.FieldKey, "FCreatorId") ? string.Join(",", formInputParam.Item4) : string.Join(",", formInputParam.Item5),"");
                    }
                    else
                    {
                        e.ListFilterParameter.Filter = string.Format(userfilter, StringUtils.EqualsIgnoreCase(e.FieldKey, "FCreatorId") ? string.Join(",", formInputParam.Item4) : string.Join(",", formInputParam.Item5), " AND " + e.ListFilterParameter.Filter);
                    }
                    break;

            }
        }

        public override void AuthPermissionBeforeF7Select(AuthPermissionBeforeF7SelectEventArgs e)
        {
            base.AuthPermissionBeforeF7Select(e);
            switch (e.FieldKey)
            {
                // Only the two food range fields turn off org isolation; their org limit then
                // comes from the FUSEORGID clause added in BeforeF7Select.
                case "FFoodFrom":
                case "FFoodTo":
                    // 跨组织查询
                    e.IsIsolationOrg = false;
                    break;
            }
        }

        /// <summary>
        /// 更新值之前事件 根据不同的ID 进行值变化
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            StringBuilder strSb = new StringBuilder();
            switch (e.Key)
            {
                case "FFoodFrom":
                case "FFoodTo":
                    // Passing true compares food Numbers rather than internal Ids.
                    if (!this.Validator("FFoodFrom", "FFoodTo", e, true))
                    {
                        // Cancelling keeps the field's previous value, so a reversed range is
                        // never stored.
                        e.Cancel = true;
                        strSb.AppendLine("起始食品编码必须小于或等于结束食品编码！");
                        this.View.ShowErrMessage(strSb.ToString());
                    }
                    break;
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key)
            {
                case "FFoodFrom":
                case "FFoodTo":
                    // 起始食品 和 结束食品、值填充
                    CarryValue("FFoodFrom", "FFoodTo");
                    break;
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string errorMsg;
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    errorMsg = string.Empty;
                    //根据过滤条件 成本卡替代方案创建日期过滤
                    if (!this.DateValidate("FBeginCreateDate", "FEndCreateDate", out errorMsg))
                    {
                        this.View.ShowErrMessage(errorMsg);
                        e.Cancel = true;
                    };
                    break;
            }
        }

        /// <summary>
        /// 协助填充值
        /// </summary>
        /// <param name="SFiledKey">开始 类 控件 key</param>
        /// <param name="EFiledKey">结束  类 控件key</param>
        private void CarryValue(string SFiledKey, string EFiledKey)
        {
            // When exactly one side is blank, the other side's value is copied into it. Both
            // filled or both blank leaves them as they are.
            string s_FFoodFromNumer = MFGBillUtil.GetValue<string>(View.Model, SFiledKey);
            string s_FFoodEndNumber = MFGBillUtil.GetValue<string>(View.Model, EFiledKey);

            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(s_FFoodFromNumer) && !ObjectUtils.IsNullOrEmptyOrWhiteSpace(s_FFoodEndNumber))
            {
                View.Model.SetValue(SFiledKey, s_FFoodEndNumber);
            }
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(s_FFoodFromNumer) && ObjectUtils.IsNullOrEmptyOrWhiteSpace(s_FFoodEndNumber))
            {
                View.Model.SetValue(EFiledKey, s_FFoodFromNumer);
            }
        }

        /// <summary>
        /// 开始值 结束值 数据有效性验证
        /// 主要验证字符串
        /// </summary>
        /// <param name="SFiledKey">key</param>
        /// <param name="EFiledKey">key</param>
        /// <param name="e">值更新事件</param>
        /// <param name="valNumber">由于食品过滤 既用到当前ID 也是用到他的值 所以需要优先处理</param>
        private bool Validator(string SFiledKey, string EFiledKey, BeforeUpdateValueEventArgs e, bool valNumber = false)
        {
            bool validatorState = true;
            string sStringTempVal = string.Empty;
            string eStringTempVal = string.Empty;
            // A cleared value always passes.
            if (ObjectUtils.IsNullOrEmpty(e.Value))//值为 null 证明内容被清空
                return true;
            // Values whose type Name is "DynamicObject" are base data and read through Number
            // (when valNumber is true) or Id; other values are turned into strings.
            var eValueType = e.Value.GetType();
            if (SFiledKey == e.Key)
            {
                if (eValueType.Name == "DynamicObject")
                {
                    if (valNumber == true)
                        sStringTempVal = Convert.ToString(((DynamicObject)e.Value)["Number"]);
                    else
                        sStringTempVal = Convert.ToString(((DynamicObject)e.Value)["Id"]);
                }
                else
                {
                    sStringTempVal = Convert.ToString(e.Value);
                }
                // The opposite field is read the same way (by Number for base data), so both sides
                // compare like with like.
                if ((eValueType.Name == "DynamicObject" && valNumber != false))
                {
                    DynamicObject tempDy = MFGBillUtil.GetValue<DynamicObject>(View.Model, EFiledKey);
                    if (ObjectUtils.IsNullOrEmpty(tempDy))
                        eStringTempVal = string.Empty;
                    else
                        eStringTempVal = Convert.ToString(tempDy["Number"]);
                }
                else
                {
                    eStringTempVal = MFGBillUtil.GetValue<string>(View.Model, EFiledKey);
                }
            }
            else if (EFiledKey == e.Key)
            {
                if (eValueType.Name == "DynamicObject")
                {
                    if (valNumber == true)
                        eStringTempVal = Convert.ToString(((DynamicObject)e.Value)["Number"]);
                    else
                        eStringTempVal = Convert.ToString(((DynamicObject)e.Value)["Id"]);
                }
                else
                {
                    eStringTempVal = Convert.ToString(e.Value);                   
                }
                if ((eValueType.Name == "DynamicObject" && valNumber != false))
                {
                    DynamicObject tempDy = MFGBillUtil.GetValue<DynamicObject>(View.Model, SFiledKey);
                    if (ObjectUtils.IsNullOrEmpty(tempDy))
                        sStringTempVal = string.Empty;
                    else
                        sStringTempVal = Convert.ToString(tempDy["Number"]);
                }
                else
                {
                    sStringTempVal = MFGBillUtil.GetValue<string>(View.Model, SFiledKey);
                }
            }
            else
            {
                // Keys other than the two range fields always pass.
                return validatorState;
            }

            // When either end is blank there is no order to check, so the value is accepted.
            if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(sStringTempVal) || ObjectUtils.IsNullOrEmptyOrWhiteSpace(eStringTempVal))
                return validatorState;
            // String.Compare sorts text by characters, not numbers: from "A10" to "A9" passes,
            // because '1' sorts before '9'.
            if (String.Compare(sStringTempVal, eStringTempVal) > 0)//则开始数必须小于或等于结束数
                validatorState = false;
            return validatorState;

        }

        /// <summary>
        /// 起始结束时间验证
        /// </summary>
        protected bool DateValidate(string sField, string eField, out string errorMsg)
        {
            bool isValid = true;
            StringBuilder strSb = new StringBuilder();

            DateTime sTempDate = MFGBillUtil.GetValue<DateTime>(View.Model, sField);
            DateTime eTempDate = MFGBillUtil.GetValue<DateTime>(View.Model, eField);           
            // An end date equal to DateTime.MinValue skips the check, so only a set end date can
            // fail it. For example, a start later than the end date fails.
            if (eTempDate != DateTime.MinValue && DateTime.Compare(sTempDate, eTempDate) > 0)
            {
                strSb.AppendLine("创建开始日期必须小于或等于结束日期。");                
                isValid = false;
            }

            // errorMsg is empty when the range is valid; otherwise it holds one line ending with a
            // newline.
            errorMsg = strSb.ToString();
            return isValid;
        }
    }
}
