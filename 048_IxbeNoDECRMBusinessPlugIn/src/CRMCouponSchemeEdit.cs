/*
 * Validates and maintains a coupon gift scheme bill, which works in one of three modes picked by
 * FCacuFound: amount ranges (Range), multiples (Multiple) or electronic-coupon rules (GiveRule).
 * Before saving, BeforeSave checks the entry grid of the active mode for overlapping amount ranges
 * and required values. In GiveRule mode it also gathers the rule IDs being saved, and it loads the
 * rule IDs already stored for the same scheme number. AfterSave then uses both sets: it marks the
 * new rules as referenced and, for each dropped rule with no issued coupons, resets its batch
 * record. DataChanged keeps only one mode's entry grid filled, BeforeF7Select narrows lookups for
 * three fields, and BarItemClick checks before the forbid action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.App.Core.CRM;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// KEY: 优惠券赠送方案资料插件
    /// KEYWORD: t_CRM_CouponScheme
    /// </summary>
    [Description("优惠券赠送方案资料插件")]
    public class CRMCouponSchemeEdit : IxbeNo.DE.Core.PlugIn.AbstractCYBillPlugIn
    {
        /// <summary>
        /// Rule IDs from the electronic-coupon entry rows, refilled on each BeforeSave and read by
        /// AfterSave. oldCouponRuleIds, just below, holds the rule IDs already stored in the
        /// database for this scheme number.
        /// </summary>
        HashSet<Int32> couponRuleIds = new HashSet<Int32>();

        /// <summary>
        /// 旧有的领用规则IDs
        /// </summary>
        HashSet<Int32> oldCouponRuleIds = new HashSet<Int32>();
        #region 获取原有的规则ID号
        /// <summary>
        /// 用于获取老的优惠券的规则ID,计算出新的优惠券赠送方案与领用方案(优惠券规则)中的关系
        /// <para>如果老的优惠券规则在新的优惠券规则中没有，则认为方案中的优惠券规则失效</para>        
        /// </summary>
        /// <param name="FNumber">优惠券赠送方案编码</param>
        private void CalculateOldRuleId(string FNumber)
        {
            // Reads the stored electronic-coupon entry rows of the scheme with this number.
            // Because of the left join, a scheme with no such rows still returns a row.
            string oldNumSql = @"/*dialect*/ select d.FCOUPONRULE,d.FQUANTITY  from t_CRM_CouponScheme t
									left join T_CRM_CouponSchemeDZEntry d on d.FID = t.FID
									where t.FNUMBER=@FNumber;";
            // The number is passed as a SQL parameter rather than formatted into the text.
            DynamicObjectCollection dyOld = DBUtils.ExecuteDynamicObject(this.Context, oldNumSql, null, null, CommandType.Text,
                new SqlParam("@FNumber", KDDbType.String, FNumber));
            foreach (DynamicObject dy in dyOld)
            {
                // Adds to the set without clearing it first, and duplicate IDs collapse in the
                // HashSet.
                oldCouponRuleIds.Add(Convert.ToInt32(dy["FCOUPONRULE"]));
            }
        }
        #endregion

        #region 过滤明细信息
        /// <summary>
        /// Lookup settings for the three filtered fields, shared by every instance of the plug-in.
        /// The key is the upper-cased field key, and HostEntry names the entry grid the field sits
        /// in.
        /// </summary>
        private static Dictionary<string, NestedEntryEventArgs> dict;
        /// <summary>
        /// Runs once per type before first use, so the null check always passes here and fills the
        /// dictionary a single time.
        /// </summary>
        static CRMCouponSchemeEdit()
        {
            if (dict == null)
            {
                dict = new Dictionary<string, NestedEntryEventArgs>();
                dict.Add("FFOODKINDNO", new NestedEntryEventArgs() { Name = "FFOODKINDNO", PrimaryKey = "FID", MapObjKey = "FFoodKindNO", HostEntry = "FCouponSchemeFoodEntry" });
                dict.Add("FFOODNO", new NestedEntryEventArgs() { Name = "FFOODNO", PrimaryKey = "FoodID", MapObjKey = "FFoodNO", HostEntry = "FCouponSchemeFoodEntry" });
                dict.Add("FSETTLETYPE", new NestedEntryEventArgs() { Name = "FSETTLETYPE", PrimaryKey = "FID", MapObjKey = "FSettleType", HostEntry = "FCouponSchemeSettleEntry" });
            }
        }
        #endregion

        #region 过滤 菜式名称 菜品 消费方式
        /// <summary>
        /// 界面中字段的过滤操作
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // The case labels and the dict keys are both upper-case, so any casing of the field
            // key matches. Other fields fall through and keep their default filter.
            switch (e.FieldKey.ToUpper())
            {
                case "FFOODKINDNO":
                case "FFOODNO":
                case "FSETTLETYPE":
                    // GetSubEntityFilter builds the extra condition from the field's settings and
                    // the current row index.
                    string condition = this.GetSubEntityFilter(dict[e.FieldKey.ToUpper()], e.Row);
                    IRegularFilterParameter param = e.ListFilterParameter;
                    // Adds the condition to any filter already there. For example, "A" plus
                    // condition "B" gives "A AND B", and an empty filter gives just "B".
                    param.Filter = string.Format("{0}{1}{2}", param.Filter
                         , string.IsNullOrEmpty(param.Filter) ? string.Empty : " AND ", condition);
                    break;
            }
        }
        #endregion

        #region 基础信息项逻辑校验
        /// <summary>
        /// Each return after setting e.Cancel stops at the first problem found, so the user sees
        /// one message per save attempt.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // Clears the set so that rule IDs from an earlier, cancelled save are not carried into
            // AfterSave.
            couponRuleIds.Clear();
            // 计算老的优惠券规则号
            if (this.View.Model.GetValue("FNumber") != null)
            {
                // Loads the stored rule IDs by number before any check runs, so they are ready
                // even if a later check cancels.
                var number = this.View.Model.GetValue("FNumber").ToString();
                CalculateOldRuleId(number);//用于获取先前的优惠券领用规则的方案ID
            }
            // Only the grid of the selected mode is checked. Values other than the three cases are
            // saved with no checks here.
            switch ((this.View.Model.GetValue("FCacuFound").ToString()))
            {
                case "Range": //RANGE->区间
                    {
                        // Rows are grouped by coupon type, so amount ranges may overlap freely
                        // across different coupon types.
                        var tb = this.GetEntryItems("FEntity");
                        ILookup<string, DynamicObject> clientGroups = tb
                            .ToLookup(obj => string.Format("{0}", obj["FCouponType"]));
                        foreach (var group in clientGroups)
                        {
                            // Within one coupon type, rows with the same lower and upper amount
                            // fall into one group. The C6 currency format only builds the key, and
                            // each distinct range is then compared once.
                            var group2Array = group.ToLookup(obj => string.Format("{0:C6}-{1:C6}"
                            , obj["FLowerAmt"], obj["FUpperAmt"])).ToArray();
                            // Each pair of distinct ranges (i, j with j > i) is compared once.
                            for (int i = 0, count1 = group2Array.Length; i < count1; ++i)
                            {
                                var left = group2Array[i].First();
                                var lowerHideMoney = (decimal)left["FLowerAmt"];
                                var upperHideMoney = (decimal)left["FUpperAmt"];
                                for (int j = i + 1; j < count1; ++j)
                                {
                                    var right = group2Array[j].First();
                                    var lowerHideMoneyRight = (decimal)right["FLowerAmt"];
                                    var upperHideMoneyRight = (decimal)right["FUpperAmt"];
                                    // Ranges overlap when the other range covers this lower bound,
                                    // lies inside this range, or covers this upper bound. For
                                    // example, 100-200 against 150-300 meets the third test and is
                                    // rejected. 100-200 against 200-300 passes all three, so
                                    // ranges that only touch at a boundary are allowed.
                                    if (lowerHideMoneyRight <= lowerHideMoney && upperHideMoneyRight > lowerHideMoney
                                        || lowerHideMoneyRight >= lowerHideMoney && upperHideMoneyRight < upperHideMoney
                                        || lowerHideMoneyRight < upperHideMoney && upperHideMoneyRight >= upperHideMoney
                                        )
                                    {
                                        /*界面**食品费上限、食品费下限重叠**下载*/
                                        this.View.ShowErrMessage(ResManager.LoadKDString("食品费上限、食品费下限重叠.", "016108000000554",
                                            SubSystemType.CRM));
                                        e.Cancel = true;

                                        // On this path the base handler runs before returning, but
                                        // the other cancel paths in this method return without
                                        // calling it.
                                        base.BeforeSave(e);
                                        return;
                                    }
                                }

                                // Several rows that share one amount range are allowed only if
                                // IsNullMutex accepts their time and room type values. Its result
                                // is combined with e.Cancel, so a cancel set by an earlier group
                                // stays in force.
                                if (group2Array[i].Count() > 1)
                                {
                                    // The range text, e.g. "100-200", is passed to IsNullMutex to
                                    // name the conflicting group.
                                    var id = string.Format("{0}-{1}", lowerHideMoney, upperHideMoney);
                                    e.Cancel |= this.IsNullMutex(group2Array[i], new List<string>{//餐厅时段
                        "FTimeName",//餐厅类型
                        "FRoomTypeName"
                        }, id);
                                }
                            }
                        }

                        // The empty-grid check comes after the overlap loop. With no rows that
                        // loop does nothing, so the message below is still shown.
                        DynamicObjectCollection dyEntrys = this.Model.GetEntityDataObject(this.Model.BusinessInfo.GetEntity("FEntity"));
                        if (dyEntrys.Count < 1)
                        {
                            this.View.ShowErrMessage("实物券(区间)信息不完整!", "",
                                MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }

                        for (int i = 0; i < dyEntrys.Count; i++)
                        {
                            var couponType = string.Empty;
                            couponType = this.View.Model.GetValue("FCouponType", i).ToString();
                            // Coupon type "1" is the only type that needs a denomination. The
                            // empty-text test and the greater-than-zero test give the same
                            // message.
                            if (couponType == "1")
                            {
                                if (string.IsNullOrEmpty(this.View.Model.GetValue("FDenomination", i).ToString()))
                                {
                                    this.View.ShowErrMessage("券类型为代金券时,面额 不能为空且大于0!", "",
                                        MessageBoxType.Advise);
                                    e.Cancel = true;
                                    return;
                                }
                                if (Convert.ToDouble(this.View.Model.GetValue("FDenomination", i)) <= 0)
                                {
                                    this.View.ShowErrMessage("券类型为代金券时,面额 不能为空且大于0!", "",
                                        MessageBoxType.Advise);
                                    e.Cancel = true;
                                    return;
                                }
                            }

                            // Every row needs a quantity of at least 1, whatever its coupon type.
                            if (Convert.ToInt32(this.View.Model.GetValue("FQty", i)) < 1)
                            {
                                this.View.ShowErrMessage("数量要大于0!", "",
                                    MessageBoxType.Advise);
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                    break;
                case "Multiple":
                    {
                        // Multiple mode checks no amounts. It needs at least one row, and rows
                        // that share a coupon type go through IsNullMutex.
                        var tb1 = this.GetEntryItems("FCouponSchemeMultiEntry");
                        if (tb1.Count < 1)
                        {
                            this.View.ShowErrMessage("实物券(倍数)信息不完整!", "", MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        // Rows are grouped by the text of the coupon type value, so rows with the
                        // same type end up together.
                        ILookup<string, DynamicObject> clientGroups = tb1
                        .ToLookup(obj => string.Format("{0}", obj["FMultiCouponType"]));
                        foreach (var group in clientGroups)
                        {
                            var g = @group;

                            if (g.Count() > 1)
                            {
                                var obj = g.First();
                                // The group is labelled by the coupon type's Name property for the
                                // IsNullMutex message.
                                string id = string.Format("{0}", this.GetPropertyValue(obj["FMultiCouponType"], "Name"));
                                e.Cancel |= this.IsNullMutex(g, new List<string>{
                        "FMultipleTimeName",
                        "FMultipleRoomTypeName"
                        }, id);
                            }
                        }
                    }
                    break;
                case "GiveRule":
                    {
                        // GiveRule mode needs at least one row, and every row must have a rule
                        // selected.
                        var tb1 = this.GetEntryItems("F_JALMEREN_CRM_SchemeDZEntry");
                        if (tb1.Count < 1)
                        {
                            this.View.ShowErrMessage("电子券(区间)信息不完整!", "", MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }

                        var dzEntity = this.Model.BusinessInfo.GetEntity("F_JALMEREN_CRM_SchemeDZEntry");
                        DynamicObjectCollection dzs = this.Model.GetEntityDataObject(dzEntity);
                        int dzLength = dzs.Count;
                        for (int i = 0; i < dzLength; i++)
                        {
                            // FCouponRule is read through as a DynamicObject; a row saved with
                            // no rule selected shows a message and cancels the save.
                            var ruleId = this.View.Model.GetValue("FCouponRule", i) as DynamicObject;
                            if (ruleId == null)
                            {
                                this.View.ShowErrMessage("电子券(区间)信息不完整!", "", MessageBoxType.Advise);
                                e.Cancel = true;
                                return;
                            }
                            // The rule's Id is collected before this row's overlap check.
                            // AfterSave only acts on it when the save succeeds.
                            couponRuleIds.Add(Convert.ToInt32(ruleId["Id"]));
                            var couponLimitAmtLower = Convert.ToDecimal(
                                this.View.Model.GetValue("FDzLowerAmt", i));
                            var couponLimitAmtUpper = Convert.ToDecimal(
                                this.View.Model.GetValue("FDzUpperAmt", i));
                            // Unlike Range mode, rows here are not grouped, so every pair of rows
                            // must have non-overlapping amounts. The same three overlap tests and
                            // boundary example apply.
                            for (int j = i + 1; j < dzLength; j++)
                            {
                                var tmpLower = Convert.ToDecimal(
                                this.View.Model.GetValue("FDzLowerAmt", j));
                                var tmpUpper = Convert.ToDecimal(
                                    this.View.Model.GetValue("FDzUpperAmt", j));
                                if (tmpLower <= couponLimitAmtLower && tmpUpper > couponLimitAmtLower
                                        || tmpLower >= couponLimitAmtLower && tmpUpper < couponLimitAmtUpper
                                        || tmpLower < couponLimitAmtUpper && tmpUpper >= couponLimitAmtUpper
                                        )
                                {
                                    /*界面**食品费上限、食品费下限重叠**下载*/
                                    this.View.ShowErrMessage(ResManager.LoadKDString("食品费上限、食品费下限重叠.", "016108000000555",
                                        SubSystemType.CRM));
                                    e.Cancel = true;
                                    base.BeforeSave(e);
                                    return;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            // Reached only when no check returned early. Cancels from IsNullMutex are already in
            // e.Cancel.
            base.BeforeSave(e);

        }
        #endregion

        #region 保存后事件
        /// <summary>
        /// 由于允许修改保存，需要对使用保存后的优惠券赠送方案的优惠券领用方案信息进行处理
        /// </summary>
        /// <param name="e"></param>
        public override void AfterSave(AfterSaveEventArgs e)
        {
            // Runs only after a successful save that collected at least one rule, which happens
            // only in GiveRule mode. Otherwise both the marking and the reset of old rules are
            // skipped.
            if (e.OperationResult.IsSuccess && couponRuleIds.Count > 0)
            {
                var schemeId = this.Model.DataObject["id"].ToString();
                var schemeName = this.View.Model.GetValue("FNAME").ToString();
                // The IDs are passed as one comma-separated string, e.g. "12,15".
                var ruleIds = string.Join(",", couponRuleIds.ToArray());
                var svc = new CRMCoupouService();
                svc.MarkRuleReferenced(this.Context, COUPONRULEREFTYPE.REFTYPE_SCHEME, //标记优惠券领用方案被引用
                    ruleIds, schemeId, schemeName);

                // Template with {0} as the rule ID. The batch record is reset only when no coupon
                // has been issued under that batch rule.
                var sql = @"/*dialect*/
							if not exists (select 1 from T_CRM_Coupon where FBATCHRULEID={0})
							begin
								update T_CRM_CouponBatchCreate set FREFERENCETYPE='0',FACTIVITYID='',FACTIVITYNAME=''  where FID={0};
							end		
							";
                // Old IDs that are not among the saved ones. For example, old {3,5} and new {5,7}
                // give {3}, so only rule 3 is reset.
                List<Int32> delList = oldCouponRuleIds.Except(couponRuleIds.Select(r => r)).ToList();
                foreach (var item in delList)
                {
                    // The ID is an Int32 from the set, and each one runs as its own statement.
                    DBUtils.Execute(this.Context, string.Format(sql, item));
                }
            }
        }
        #endregion

        #region 数据更新事件
        /// <summary>
        /// The base handler runs first, then the switch handles only the calculation-mode field.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string theKey;
            switch ((theKey = e.Field.Key.ToUpper()))
            {
                case "FCACUFOUND":
                    // Switching mode shows that mode's tab and empties the other two grids. Only
                    // the active grid keeps data, which matches BeforeSave checking one grid only.
                    var key = this.Model.GetValue("FCacuFound").ToString();

                    if (key == "Range")
                    {
                        (this.View.GetControl<TabControl>("FTab")).SelectedIndex = 0;
                        // Range mode keeps FEntity and clears the Multiple and GiveRule grids.
                        this.Model.DeleteEntryData("FCouponSchemeMultiEntry");
                        this.Model.DeleteEntryData("F_JALMEREN_CRM_SchemeDZEntry");
                    }
                    else if (key == "Multiple")
                    {
                        (this.View.GetControl<TabControl>("FTab")).SelectedIndex = 1;
                        // Multiple mode keeps FCouponSchemeMultiEntry and clears the Range and
                        // GiveRule grids.
                        this.Model.DeleteEntryData("FEntity");
                        this.Model.DeleteEntryData("F_JALMEREN_CRM_SchemeDZEntry");
                    }
                    else
                    {
                        (this.View.GetControl<TabControl>("FTab")).SelectedIndex = 2;
                        // Any other value, including GiveRule, shows the third tab and keeps only
                        // the electronic-coupon grid.
                        this.Model.DeleteEntryData("FEntity");
                        this.Model.DeleteEntryData("FCouponSchemeMultiEntry");
                    }
                    break;

            }
        }
        #endregion

        #region 禁用前校验
        /// <summary>
        /// Only the TBFORBID toolbar item is handled, and the upper-invariant compare accepts any
        /// casing.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID":
                    // The click is cancelled when ValidateSchemaInBill returns true. It gets the
                    // scheme table, the FGIFTCOUPONSCHEME field and the display name of the
                    // scheme.
                    e.Cancel = this.ValidateSchemaInBill("t_CRM_CouponScheme", "FGIFTCOUPONSCHEME", "优惠券赠送方案");
                    break;
            }

        }
        #endregion 

    }
}
