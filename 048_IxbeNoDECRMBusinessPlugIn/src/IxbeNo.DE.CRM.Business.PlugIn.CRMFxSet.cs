/*
 * Edits the single distribution activity settings record stored in T_CRM_FXSet. AfterBindData
 * copies the first stored row into the form fields. Changing FShareRuleGroup switches which of
 * FAmt and FRate can be edited and zeroes the other. The save button validates the values when the
 * activity is enabled, replaces the table contents with one new row, and passes the same values to
 * CRMParameter.ModifyFxSet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm;
using IxbeNo.DE.App.Core.CRM;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 分销活动规则设置
    /// </summary>
    [Description("分销活动规则设置")]
    public class CRMFxSet : AbstractDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            DynamicObjectCollection dyc = GetData();
            if (dyc.Count > 0)
            {
                // FStatue is stored as a number, and only 1 counts as enabled.
                bool statue = Convert.ToInt16(dyc[0]["FStatue"]) == 1 ? true : false;

                this.View.Model.SetValue("FStatue", statue);

                int shareRuleGroup = int.Parse(dyc[0]["FShareRuleGroup"].ToString());
                this.View.Model.SetValue("FShareRuleGroup", shareRuleGroup);
                // Runs before FAmt and FRate are set, because it zeroes fields; the stored values
                // written on the next lines then overwrite those zeros.
                this.SetFoodFilterControlEnabled(shareRuleGroup);
                this.View.Model.SetValue("FShareStyleGroup", dyc[0]["FShareStyleGroup"]);
                this.View.Model.SetValue("FAmt", dyc[0]["FAmt"]);
                this.View.Model.SetValue("FRate", dyc[0]["FRate"]);
                // The card type is set by its stored Id on row 0.
                this.View.Model.SetItemValueByID("FCardtype", dyc[0]["FCardtype"].ToString(), 0);
                this.View.UpdateView("FStatue");
                this.View.UpdateView("FShareRuleGroup");
                this.View.UpdateView("FByAmount");
                this.View.UpdateView("FByRate");
                this.View.UpdateView("FShareStyleGroup");
                this.View.UpdateView("FAmt");
                this.View.UpdateView("FRate");
                this.View.UpdateView("FCardtype");
            }
        }

        /// <summary>
        /// Rule 1 allows only the amount and rule 2 only the rate, each zeroing the other. Any
        /// other value, including 0, enables both fields and zeroes both.
        /// </summary>
        private void SetFoodFilterControlEnabled(int shareRuleGroup)
        {
            switch (shareRuleGroup)
            {
                default:
                    this.View.GetControl("FAmt").Enabled = true;
                    this.View.GetControl("FRate").Enabled = true;
                    this.View.Model.SetValue("FAmt", 0);
                    this.View.Model.SetValue("FRate", 0);
                    break;
                case 1:
                    this.View.GetControl("FAmt").Enabled = true;
                    this.View.GetControl("FRate").Enabled = false;
                    this.View.Model.SetValue("FRate", 0);
                    break;
                case 2:
                    this.View.GetControl("FAmt").Enabled = false;
                    this.View.GetControl("FRate").Enabled = true;
                    this.View.Model.SetValue("FAmt", 0);
                    break;
            }
        }

        /// <summary>
        /// 字段值发生更改时
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key)
            {
                case "FShareRuleGroup":
                    int shareRuleGroup = 0;
                    // If parsing fails, shareRuleGroup stays 0, which falls to the default branch.
                    int.TryParse(this.View.Model.GetValue("FShareRuleGroup").ToString(), out shareRuleGroup);
                    this.SetFoodFilterControlEnabled(shareRuleGroup);
                    break;
            }
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                // The key is compared case-sensitively. After the custom save, e.Cancel is set so
                // the default save handling does not run, although base.BarItemClick is still
                // called.
                case "JALMEREN_tbSave":
                    if (Save())
                    {
                        this.View.ShowMessage("保存成功！", MessageBoxType.Notice);
                    }
                    e.Cancel = true;
                    break;
            }

            base.BarItemClick(e);
        }

        /// <summary>
        /// 保存
        /// </summary>
        private bool Save()
        {
            bool isSuccess = false;
            // A checked box converts to 1, and a null value counts as disabled.
            int statue = Model.GetValue("FStatue") == null ? 0 : Convert.ToUInt16(Model.GetValue("FStatue"));
            // An empty value is treated as 0, meaning no commission rule.
            int shareRuleGroup = Model.GetValue("FShareRuleGroup").ToString() == "" ? 0 : Convert.ToUInt16(Model.GetValue("FShareRuleGroup"));
            int shareStyleGroup = Model.GetValue("FShareStyleGroup").ToString() == "" ? 0 : Convert.ToUInt16(Model.GetValue("FShareStyleGroup"));
            decimal famt = Model.GetValue("FAmt") != null ? Convert.ToDecimal(Model.GetValue("FAmt")) : 0;
            decimal frate = Model.GetValue("FRate") != null ? Convert.ToDecimal(Model.GetValue("FRate")) : 0;
            string cardtype = Model.GetValue("FCardtype") != null ? Convert.ToString(((DynamicObject)this.View.Model.GetValue("FCardtype"))["Id"]) : "";
            // Values are checked only when the activity is enabled; a disabled setting is saved as
            // entered.
            if (statue == 1)
            {
                // Rule 0 is rejected, rule 1 needs an amount above 0, and rule 2 needs a rate
                // above 0. For example, rule 2 with a rate of 0 shows the warning and writes
                // nothing.
                if (shareRuleGroup == 0)
                {
                    this.View.ShowWarnningMessage(string.Format("分销活动启用时,必须选定分佣规则!"));
                    return false;
                }
                else if (shareRuleGroup == 1)
                {
                    if (famt <= 0)
                    {
                        this.View.ShowWarnningMessage(string.Format("分佣规则选择按固定金额时,金额必须大于0!"));
                        return false;
                    }
                }
                else if (shareRuleGroup == 2)
                {
                    if (frate <= 0)
                    {
                        this.View.ShowWarnningMessage(string.Format("分佣规则选择按账单金额比例时,比例必须大于0!"));
                        return false;
                    }
                }

                // A default card type is required whenever the activity is enabled.
                if (string.IsNullOrEmpty(cardtype.Trim()))
                {
                    this.View.ShowWarnningMessage(string.Format("分销活动启用时,分销会员默认卡类别为必填项!"));
                    return false;
                }
            }

            //删除原来的分销设置信息
            string deleteSql = string.Format("/*dialect*/ delete from T_CRM_FXSet;");
            //更新分销设置信息
            deleteSql += string.Format("insert into T_CRM_FXSet(FStatue,FShareRuleGroup,FShareStyleGroup,FAmt,FRate,FCardtype) " +
              "values({0},{1},{2},{3},{4},@FCardtype)", statue, shareRuleGroup, shareStyleGroup, famt, frate);
            // The delete and insert run as one batch, so the table ends with exactly the new row.
            // The numbers are formatted into the SQL text, while the card type is passed as a
            // parameter.
            List<SqlParam> paramList = new List<SqlParam> { new SqlParam("@FCardtype", KDDbType.String, cardtype) };
            // Success means the batch reported at least one affected row.
            isSuccess = DBUtils.Execute(this.Context, deleteSql, paramList) > 0 ? true : false;

            // The settings are also handed to CRMParameter.ModifyFxSet, whatever the row count
            // was; isSuccess reflects only the SQL batch.
            CommissionEntity model = new CommissionEntity();
            model.FDbId = this.Context.DBId;
            model.FStatue = statue;
            model.FShareRule = shareRuleGroup;
            model.FAmt = famt;
            model.FRate = frate;
            model.FShareStyle = shareStyleGroup;
            model.FCardtype = cardtype;
            CRMParameter.ModifyFxSet(this.Context, model);
            return isSuccess;

        }

        /// <summary>
        /// 取分销设置数据
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetData()
        {
            // Returns all rows, but AfterBindData reads only the first.
            string sql = "/*dialect*/ select * from T_CRM_FxSet";
            DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(this.Context, sql);
            return dyc;
        }
    }
}
