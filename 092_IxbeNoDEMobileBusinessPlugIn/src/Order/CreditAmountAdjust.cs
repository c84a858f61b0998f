/*
 * Keeps each detail row's original credit amount in step with the store order account found for
 * the row's organization and department, and stops a save when an adjusted amount is too low. A
 * change to the organization or department field, and the first data bind of a bill opened in the
 * default way, both pass through SetSourceAmt. SetSourceAmt reads the account's credit limit
 * through GetCreditAuthAmount and writes it to FOldCreditAmt, or zeroes FOldCreditAmt and FSYAmt
 * when there is no organization or no positive limit. On save, Validate checks every row that has
 * an organization against the credit account init table and against the account's remaining
 * amount. It gathers the errors from all rows into one message and cancels the save.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    [Description("信用额度调整单表单插件")]
    public class CreditAmountAdjust: AbstractBillPlugIn
    {
        /// <summary>
        /// Detail entry key shared by AfterBindData, BindAutoAmount and Validate; it must match the
        /// bill's entry entity key or the lookups find nothing.
        /// </summary>
        static string ENT_DETAIL = "FEntity";

        #region 各种事件处理
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The key is upper-cased so the case labels match whatever casing the metadata uses;
            // only organization and department changes trigger a refetch.
            switch (e.Field.Key.ToUpper())
            {
                case "FORGID":
                case "FDEPTID":
                    BindAutoAmount(e);
                    break;
                default:
                    break;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Rows are refreshed only when the view opens with CreateFrom.Default; other open
            // modes leave the bound amounts untouched.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                Kingdee.BOS.Core.Metadata.EntityElement.Entity  entryEntity = this.View.Model.BillBusinessInfo.GetEntity(ENT_DETAIL);
                DynamicObjectCollection details = this.View.Model.GetEntityDataObject(entryEntity);
                // A foreach gives no index, so this counter supplies the row number that SetValue
                // and UpdateView need to target the right cell.
                int row = 0;
                foreach (DynamicObject detail in details)
                {
                    DynamicObject doOrg = (DynamicObject)detail["FOrgId"];
                    DynamicObject doDept = (DynamicObject)detail["FDeptId"];
                    SetSourceAmt(row, doOrg, doDept);
                    row++;
                }
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            Validate(e);
        }
        #endregion

        #region 业务处理

        /// <summary>
        /// [授信单位]及[归属部门]变更，自动带出[原信用额度]
        /// </summary>
        /// <param name="e"></param>
        private void BindAutoAmount(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.DataChangedEventArgs e)
        {
            // The whole row is read so the lookup uses the current organization and department
            // together, whichever of the two changed.
            int row = e.Row;
            Kingdee.BOS.Core.Metadata.EntityElement.Entity entryEntity = this.View.Model.BillBusinessInfo.GetEntity(ENT_DETAIL);
            DynamicObject doEntity = this.View.Model.GetEntityDataObject(entryEntity, row);

            DynamicObject doOrg = (DynamicObject)doEntity["FOrgId"];
            DynamicObject doDept = (DynamicObject)doEntity["FDeptId"];
            SetSourceAmt(row, doOrg, doDept);
        }

        /// <summary>
        /// 带出[原信用额度]
        /// </summary>
        /// <param name="row"></param>
        /// <param name="doOrg"></param>
        /// <param name="doDept"></param>
        private void SetSourceAmt(int row, DynamicObject doOrg, DynamicObject doDept)
        {
            // With no organization there is nothing to look up, so both amounts are zeroed rather
            // than keeping values from an earlier selection.
            if (doOrg == null)
            {
                SetDefaultAmt(row);
                return;
            }

            decimal amt = GetCreditAuthAmount(doOrg, doDept);
            // GetCreditAuthAmount also returns 0 when no account row exists, so a missing account
            // and a zero or negative limit are reset the same way.
            if (amt <= 0)
            {
                SetDefaultAmt(row);
                return;
            }
            // On this path only FOldCreditAmt is written and FSYAmt keeps its current value;
            // UpdateView redraws the cell after the model change.
            this.View.Model.SetValue("FOldCreditAmt", amt, row);
            this.View.UpdateView("FOldCreditAmt", row);
        }

        /// <summary>
        /// 设置原信用额度、剩余额度默认值 为0
        /// </summary>
        /// <param name="row"></param>
        private void SetDefaultAmt(int row)
        {
            // Each SetValue is followed by UpdateView so the screen shows the zeros at once.
            this.View.Model.SetValue("FOldCreditAmt", 0m, row);
            this.View.UpdateView("FOldCreditAmt", row);

            this.View.Model.SetValue("FSYAmt", 0m, row);
            this.View.UpdateView("FSYAmt", row);
        }

        /// <summary>
        /// 得到指定授信单位，归属部门的信用额度
        /// </summary>
        /// <param name="doOrg"></param>
        /// <param name="doDept"></param>
        /// <returns></returns>
        private decimal GetCreditAuthAmount(DynamicObject doOrg, DynamicObject doDept)
        {
            // Stays 0 when nothing matches; TOP 1 with no ORDER BY takes whichever matching row
            // the database returns first.
            decimal retVal = 0;
            string strSql = @"
SELECT TOP 1 FID,FCREATEORGID FORG,FOPENINGDEPARTMENT FDEPT,FCREDITLINEAMOUNT_C FSXAMOUNT,FCREDITLINE_C FSYAMOUNT  
FROM T_SCMS_StoreOrderAccount 
WHERE FCREATEORGID=@OrgId AND FOPENINGDEPARTMENT=@DeptId
";
            // A null department is sent as 0, so the row then matches only accounts whose
            // department id is 0.
            DynamicObjectCollection dycAcc = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, strSql, null, null, System.Data.CommandType.Text,
                new SqlParam("@OrgId", KDDbType.Int64, Convert.ToInt64(doOrg["Id"])),
                new SqlParam("@DeptId", KDDbType.Int64, (doDept == null ? 0 : Convert.ToInt32(doDept["Id"]))));
            if (dycAcc != null && dycAcc.Count > 0)
            {
                // FSXAMOUNT is the alias of FCREDITLINEAMOUNT_C, the account's granted limit.
                retVal = (decimal)(dycAcc[0]["FSXAMOUNT"]);
            }
            return retVal;
        }

        /// <summary>
        /// 得到指定授信单位，归属部门的剩余额度
        /// </summary>
        /// <param name="doOrg"></param>
        /// <param name="doDept"></param>
        /// <returns></returns>
        private decimal GetCreditSurpAmount(DynamicObject doOrg, DynamicObject doDept)
        {
            // Same query as GetCreditAuthAmount, but it returns the FSYAMOUNT alias
            // (FCREDITLINE_C), the remaining amount, or 0 when there is no account.
            decimal retVal = 0;
            string strSql = @"
SELECT TOP 1 FID,FCREATEORGID FORG,FOPENINGDEPARTMENT FDEPT,FCREDITLINEAMOUNT_C FSXAMOUNT,FCREDITLINE_C FSYAMOUNT  
FROM T_SCMS_StoreOrderAccount 
WHERE FCREATEORGID=@OrgId AND FOPENINGDEPARTMENT=@DeptId
";
            DynamicObjectCollection dycAcc = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, strSql, null, null, System.Data.CommandType.Text,
                new SqlParam("@OrgId", KDDbType.Int64, Convert.ToInt64(doOrg["Id"])),
                new SqlParam("@DeptId", KDDbType.Int64, (doDept == null ? 0 : Convert.ToInt32(doDept["Id"]))));
            if (dycAcc != null && dycAcc.Count > 0)
            {
                retVal = (decimal)(dycAcc[0]["FSYAMOUNT"]);
            }
            return retVal;
        }

        /// <summary>
        /// 保存前数据检查
        /// </summary>
        /// <param name="e"></param>
        public void Validate(BeforeSaveEventArgs e)
        {
            // Errors from all rows are gathered so the user sees every problem in one message.
            StringBuilder sbError = new StringBuilder();
            //获取单据体的实体对象（类似单据体模型）
            Kingdee.BOS.Core.Metadata.EntityElement.EntryEntity child = this.Model.BillBusinessInfo.GetEntryEntity(ENT_DETAIL);
            // If the bill has no such entry entity, the save goes ahead with no checks.
            if (child == null)
                return;
            //获取单据体数据包
            DynamicObjectCollection lstEntity = this.View.Model.GetEntityDataObject(child);
            var row = 0;
            foreach (DynamicObject doItem in lstEntity)
            {
                DynamicObject doOrg = (DynamicObject)doItem["FOrgId"];
                // Rows without an organization are skipped and raise no error.
                if (doOrg != null)
                {
                    DynamicObject doDept = (DynamicObject)doItem["FDeptId"];
                    decimal oldAmt = (decimal)doItem["FOldCreditAmt"];
                    decimal newAmt = (decimal)doItem["FNewCreditAmt"];
                    // The remaining amount comes fresh from the database for each row, not from
                    // the row's FSYAmt field.
                    decimal surpAmt = GetCreditSurpAmount(doOrg, doDept);

                    // The init check comes first, so an uninitialized row reports only that error
                    // and skips the amount check.
                    if (!IsCredAccInit(doOrg, doDept))
                    {
                        sbError.AppendLine($"明细第 {row + 1} 行，未进行信用账户初始化，请先进行初始化！");
                    } else
                    {
                        // The floor is the amount already used: with old 1000 and remaining 300,
                        // 650 fails and 700 passes; "0.##########" prints up to ten decimals with
                        // no trailing zeros.
                        if (newAmt< (oldAmt- surpAmt))
                            sbError.AppendLine($"明细第 {row + 1} 行，[调整后额度]不能小于{(oldAmt - surpAmt).ToString("0.##########")}（即：门店订货账户[授信额度]-[剩余额度]），请重新输入！");
                    }
                }
                row++;
            }

            // The save is cancelled only when at least one row produced an error.
            if (sbError.Length > 0)
            {
                this.View.ShowErrMessage(sbError.ToString());
                e.Cancel = true;
            }

        }

        /// <summary>
        /// True when at least one init record with FSTATUS=1 exists for the organization and
        /// department; a null department is sent as 0, as in the amount lookups.
        /// </summary>
        private bool IsCredAccInit(DynamicObject doOrg, DynamicObject doDept)
        {
            string strSql = @"
SELECT 1 FROM T_SCMS_CREDITACCOUNTINIT WHERE FORGID=@OrgId AND FDEPTID=@DeptId AND FSTATUS=1
";
            DynamicObjectCollection dycTemp = Kingdee.BOS.App.Data.DBUtils.ExecuteDynamicObject(this.Context, strSql, null, null, System.Data.CommandType.Text,
                new SqlParam("@OrgId", KDDbType.Int64, Convert.ToInt64(doOrg["Id"])),
                new SqlParam("@DeptId", KDDbType.Int64, (doDept == null ? 0 : Convert.ToInt32(doDept["Id"]))));
            if (dycTemp != null && dycTemp.Count > 0)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
