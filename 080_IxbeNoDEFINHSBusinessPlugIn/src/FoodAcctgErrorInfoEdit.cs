/*
 * Fills an error-log form from the parameters it was opened with. AfterCreateNewData reads the
 * accounting id, the check item and the check result, then hands them to BindErrorLog.
 * BindErrorLog fills the header dimension fields through BindHead and appends one description row
 * per error to the FEntity entry through AddEntity. It does this between BeginIniti and EndIniti
 * and refreshes the view afterwards. The check item selects which messages are built, and most
 * branches take their bill numbers from the check result's ShowReslut list.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.FIN;
using IxbeNo.DE.FIN.ServiceHelper;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.Business.PlugIn;
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Log;
namespace IxbeNo.DE.FIN.HS.Business.PlugIn
{
    [Description("食品核算错误日志明细插件")]
    public class FoodAcctgErrorInfoEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Key of the entry entity that receives the error rows; it must match the form's metadata.
        /// </summary>
        private const string FEntity = "FEntity";
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            // AcctgId is converted before the CheckItem test, so it is read even on the early
            // return; a null value converts to 0.
            int acctgId = Convert.ToInt32(View.OpenParameter.GetCustomParameter("AcctgId", true));
            // Without a CheckItem parameter the form keeps neither header values nor error rows.
            if (View.OpenParameter.GetCustomParameter("CheckItem", false) == null)
            {
                return;
            }
            int checkItem = Convert.ToInt32(View.OpenParameter.GetCustomParameter("CheckItem", true));
            // The `as` cast gives null when ErrorInfo is missing or of another type; only the
            // NoCost and InvClosed branches work without it.
            FoodAcctgCheckResult checkResult = View.OpenParameter.GetCustomParameter("ErrorInfo", true) as FoodAcctgCheckResult;
            BindErrorLog(acctgId, checkItem, checkResult);
        }

        private void BindErrorLog(int acctgId, int checkItem, FoodAcctgCheckResult checkResult)
        {
            // Header values and rows are written inside the BeginIniti/EndIniti bracket, and
            // UpdateView runs only after EndIniti so the screen shows the finished data.
            View.Model.BeginIniti();
            BindHead(acctgId); //绑定表头
            Entity entity = View.Model.BusinessInfo.GetEntity(FEntity);
            // The collection belongs to the model's data object, so rows added to it become the
            // form's entry rows.
            DynamicObjectCollection errorEntryRows = entity.DynamicProperty.GetValue<DynamicObjectCollection>(View.Model.DataObject);
            AddEntity(checkItem, checkResult, entity, errorEntryRows);
            View.Model.EndIniti();
            View.UpdateView();
        }

        /// <summary>
        /// Each check is a separate if on values cast from two different enums, so a checkItem
        /// equal to several values would add rows from every matching branch; seq restarts at 1 in
        /// each branch.
        /// </summary>
        private void AddEntity(int checkItem, FoodAcctgCheckResult checkResult, Entity checkEntity, DynamicObjectCollection errorEntryRows)
        {
            int seq;
            DynamicObject errorEntry;
            //1.未进行出库成本核算	
            if (checkItem == (int)EnumCreateInOutReturnError.NoCost)
            {
                seq = 1;
                errorEntry = new DynamicObject(checkEntity.DynamicObjectType);
                // Post-increment writes 1 to the only row of this branch.
                errorEntry["Seq"] = seq++;
                errorEntry["FDescription"] = "本期未进行出库成本核算，请先进行出库成本核算！";
                errorEntryRows.Add(errorEntry);
            }
            //2.已生成凭证
            if (checkItem == (int)EnumCreateInOutReturnError.HaveCredence)
            {
                seq = 1;
                // One row per ShowReslut item; three items give Seq 1, 2 and 3, and an empty list
                // adds no rows.
                foreach (FoodAcctgErrorInfo resultItem in checkResult.ShowReslut)
                {
                    errorEntry = new DynamicObject(checkEntity.DynamicObjectType);
                    errorEntry["Seq"] = seq++;
                    errorEntry["FDescription"] = string.Format("本期已生成凭证[{0}]，请先删除该凭证后再进行食品成本核算！", resultItem.BillNO);
                    errorEntryRows.Add(errorEntry);
                }
            }
            #region 销售出库使用
            //3.未下推食品材料耗用单	 
            if (checkItem == (int)EnumMatSaleMismatch.NullMat)
            {
                seq = 1;
                foreach (FoodAcctgErrorInfo resultItem in checkResult.ShowReslut)
                {
                    errorEntry = new DynamicObject(checkEntity.DynamicObjectType);
                    errorEntry["Seq"] = seq++;
                    errorEntry["FDescription"] = string.Format("食品销售清单[{0}]未下推食品材料耗用单！", resultItem.BillNO);
                    errorEntryRows.Add(errorEntry);
                }
            }
            //4.未展开食品成本卡
            if (checkItem == (int)EnumMatSaleMismatch.NullCostCard)
            {
                seq = 1;
                foreach (FoodAcctgErrorInfo resultItem in checkResult.ShowReslut)
                {
                    errorEntry = new DynamicObject(checkEntity.DynamicObjectType);
                    errorEntry["Seq"] = seq++;
                    // Remarks fills the second placeholder, naming the food that has no expanded
                    // cost card.
                    errorEntry["FDescription"] = string.Format("食品销售清单[{0}]食品[{1}]未展开食品成本卡！", resultItem.BillNO, resultItem.Remarks);
                    errorEntryRows.Add(errorEntry);
                }
            }
            //5.已经进行了存货核算结账
            if (checkItem == (int)EnumCreateInOutReturnError.InvClosed)
            {
                seq = 1;
                errorEntry = new DynamicObject(checkEntity.DynamicObjectType);
                errorEntry["Seq"] = seq++;
                errorEntry["FDescription"] = "本期已经进行存货核算结账！";
                errorEntryRows.Add(errorEntry);
            }
            #endregion
        }

        /// <summary>
        ///     绑定头部信息
        /// </summary>
        private void BindHead(int acctgId)
        {
            // Only the first dimension row is used; when none is found the header fields stay
            // empty.
            DynamicObject dim = CommonServiceHelper.GetDimensionByAcctgId(View.Context, acctgId).FirstOrDefault();
            if (dim != null)
            {
                View.Model.SetValue("FACCTSYSTEMID", dim["FACCTSYSTEMID"]);
                View.Model.SetValue("FACCTORGID", dim["FACCTORGID"]);
                View.Model.SetValue("FACCTPOLICYID", dim["FACCTPOLICYID"]);
                View.Model.SetValue("FYEAR", dim["FYEAR"]);
                View.Model.SetValue("FPERIOD", dim["FPERIOD"]);
            }
        }
    }
}
