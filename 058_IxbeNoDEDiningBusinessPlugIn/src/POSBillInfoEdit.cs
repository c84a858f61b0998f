/*
 * Form plug-in for a POS bill that handles binding, editing and saving the bill. After data binds,
 * it defaults the cashier to the current user and takes settlement rows whose type number is
 * "BAMT" out of the grid, keeping them in _bamtPayType. BeforeSave puts those rows back, so the
 * hide step must run before the save step. Before save it also checks and pads the stream number
 * and assigns sequence-based order and balance IDs. After save it copies the database-generated
 * bill number and computed tax amounts back into the view. DataChanged and the delete-toolbar
 * handler keep combo child food rows linked to their main food through FMainFoodID.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// POS账单表单插件
    /// </summary>
    [Description("POS账单表单插件")]
    public class POSBillInfoEdit:AbstractCYBillPlugIn
    {
        /// <summary>
        /// 结算方式
        /// </summary>
        private const string BLANCE_ENTITY = "FEntityBalance";
        /// <summary>
        /// 食品
        /// </summary>
        private const string FOOD_ENTITY = "FEntityFood";
        /// <summary>
        /// 要隐藏的结算方式
        /// </summary>
        private List<DynamicObject> _bamtPayType = new List<DynamicObject>();
        /// <summary>
        /// 当前界面食品数据包
        /// </summary>
        private List<DynamicObject> _foodEntryData = new List<DynamicObject>();

        /// <summary>
        /// Sets the cashier if it is empty, then hides BAMT settlement rows and holds them in
        /// _bamtPayType until BeforeSave appends them again.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            if (View.Model.GetValue("FCashEmpID") == null)
            {
                // The current user's ID becomes the cashier value, and UpdateView refreshes that
                // one control so the default is visible at once.
                View.Model.SetValue("FCashEmpID", this.Context.UserId);
                View.UpdateView("FCashEmpID");
            }

            // This runs on every bind, and the held rows are only cleared in AppendBAMTPayType, so
            // a hide without a later save leaves them held in memory.
            HideBAMTPayType();
        }

        /// <summary>
        /// In edit mode, writes straight to the database before the bill loads. Food rows of this
        /// bill that have no department take the department of their food's kind, so the loaded
        /// rows already carry it.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);

            if (e.Paramter.Status == OperationStatus.EDIT)
            {
                try
                {
                    // The "pk" custom parameter is the bill's primary key and is bound to @FID, so
                    // only this bill's food rows are touched.
                    object billId = e.Paramter.GetCustomParameter("pk");
                    // ISNULL(...,0) = 0 matches both null and zero departments. The shop join
                    // keeps a food definition from another organisation from supplying the
                    // department.
                    string strSql = @"/*dialect*/ UPDATE BF SET BF.FFoodDeptID = FK.DEPTID 
FROM POS_BILLFOOD BF
INNER JOIN POS_FOODDEF F ON BF.FOODID = F.FOODID AND BF.FSHOPID = F.FUSEORGID
INNER JOIN POS_FOODKIND FK ON F.KINDNO = FK.FID
WHERE ISNULL(BF.FFoodDeptID, 0) = 0 AND BF.FID = @FID";
                    List<SqlParam> sqlParams = new List<SqlParam> { new SqlParam("@FID", KDDbType.Int64, billId) };
                    DBUtils.Execute(this.Context, strSql, sqlParams);
                }
                catch (Exception ex)
                {
                    // The error is only logged, so a failed update does not stop the form from
                    // opening.
                    Logger.Error("POSBillInfoEdit", "OnInitialize", ex);
                }
            }
        }

        /// <summary>
        /// Order matters: the stream number is checked first and a failure cancels the whole save.
        /// IDs are then assigned to the visible rows, and only after that are hidden BAMT rows
        /// appended, so the restored rows keep the IDs they already carried.
        /// </summary>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);

            //设定账单编号序号只能是数字，并且位数不足5位，则前面用0补齐5位
            int intStreamNo = 0;
            // An empty field converts to an empty string, which fails to parse and shows the
            // warning.
            if (!int.TryParse(Convert.ToString(View.Model.GetValue("FStreamNO")), out intStreamNo))
            {
                // Anything that int.TryParse rejects, such as letters, decimals or values beyond
                // int range, stops the save with this warning.
                this.View.ShowWarnningMessage("账单编号只允许输入数字！");
                e.Cancel = true;
                return;
            }
            // Re-formats the parsed value, which also drops extra leading zeros: "42" becomes
            // "00042" and "007" becomes "00007". Values with five or more digits, such as
            // "123456", stay unchanged.
            View.Model.SetValue("FStreamNO", intStreamNo.ToString().PadLeft(5, '0'));

            //设置账单的主要字段值，避免从桌面直接新增的话这里可以补上
            if (View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                // Fills the room number from the selected room's Number on new bills. A bill with
                // no room keeps whatever FRoomNo already holds.
                DynamicObject room = (DynamicObject)this.View.Model.DataObject["FRoomID"];
                if (room != null)
                {
                    // Copies the room's Number into the bill's room-number field.
                    this.View.Model.SetValue("FRoomNo", room["Number"]);
                }
            }

            //设置食品订单ID
            SetOrderIDAndBlncID();

            //添加隐藏的结算方式
            AppendHideEntryData();
        }

        /// <summary>
        /// Re-reads the saved bill by its internal ID to pick up values the database filled in
        /// during the save.
        /// </summary>
        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);

            //根据当前账单的内码判断计算是否成功
            long id = Convert.ToInt64(View.Model.DataObject["Id"]);
            string sqlStr = "";

            // The ID is a long, so formatting it into the SQL text yields only digits.
            sqlStr = string.Format("SELECT FBILLNO, BILLID FROM POS_BILLINFO WHERE FID = {0}", id);

            //计算好的账单回写信息
            DynamicObjectCollection dyColl = DBUtils.ExecuteDynamicObject(this.Context, sqlStr);
            // If no row is found, the bill number and tax fields in the view are left as they
            // were.
            if (dyColl.Count > 0)
            {
                //账单编号
                if (View.OpenParameter.Status == OperationStatus.ADDNEW)
                {
                    // The bill number is produced on the database side, so only a new bill needs
                    // it copied back into the view.
                    string strBillno = dyColl[0].GetDynamicObjectItemValue<string>("FBILLNO", null);
                    View.Model.SetValue("FBillNo", strBillno);
                }

                //判断餐费分摊 服务费分摊 发票金额是否正确
                string strFBillId = dyColl[0].GetDynamicObjectItemValue<string>("BILLID", null);
                // BILLID, not the internal FID, is what the tax calculation and POS_BILLSTATE are
                // keyed on.
                CalculateTaxAmt(id, strFBillId);

                //设置餐费分摊 服务费分摊 发票金额等显示值
                SetTaxAmtControl(id);
            }
        }

        /// <summary>
        /// Keeps combo child rows in step with their main food row when the food or quantity of a
        /// row changes.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            EntryEntity orderEntity = View.BusinessInfo.GetEntryEntity(FOOD_ENTITY);
            DynamicObjectCollection orderDy = View.Model.GetEntityDataObject(orderEntity);
            // Field names are compared upper-case, so "FOODID" and "QTY" match the food entry's
            // FoodID and Qty fields whatever their original casing.
            switch (e.Field.FieldName.ToUpperInvariant())
            {
                #region 食品
                // On a food change, in order: set kind and department, delete the old food's child
                // rows, insert the new food's combo child rows, then zero this row's order IDs.
                case "FOODID":
                    //切换食品时要选中单品、小单品；并且还要删除子项的食品数据

                    //根据食品名称返回小类和部门ID
                    string strFoodid = @"SELECT FK.FID, FK.DEPTID FROM POS_FOODDEF F
INNER JOIN POS_FOODKIND FK ON F.KINDNO = FK.FID
WHERE F.FOODID = @FoodID";
                    DynamicObjectCollection foodKindObject = DBUtils.ExecuteDynamicObject(this.Context, strFoodid, null, null, CommandType.Text, new SqlParam("@FoodID", KDDbType.String, e.NewValue));
                    if (foodKindObject != null)
                    {
                        // If the query returns several rows the last one wins, and if it returns
                        // none the kind and department stay unchanged.
                        foreach (DynamicObject item in foodKindObject)
                        {
                            View.Model.SetValue("FFoodKindId", item["FID"], e.Row);
                            View.Model.SetValue("FFoodDeptID", item["DEPTID"], e.Row);
                        }
                    }

                    //根据原来的产品删除除状态为选择的子项
                    if (e.OldValue != null && orderDy.Count > 0)
                    {
                        for (int rowIndex = orderDy.Count - 1; rowIndex > e.Row; rowIndex--)
                        {
                            if (orderDy[rowIndex]["FMainFoodID_Id"].ToString() == e.OldValue.ToString())
                            {
                                View.Model.DeleteEntryRow(orderEntity.Key, rowIndex);
                            }
                        }
                    }

                    //根据套食食品编号设置套食中的食品
                    string strFoodKindid = string.Format(@"SELECT F.FOODID, F.KINDNO KINDID, FK.DEPTID FROM POS_FOODCOMBINE C
INNER JOIN POS_FOODDEF F ON C.FOGNO = F.FOODID AND F.FDOCUMENTSTATUS = 'C' AND F.FFORBIDSTATUS = 'A'
INNER JOIN POS_FOODDEF_L FL ON F.FOODID = FL.FOODID AND FL.FLOCALEID = {0}
INNER JOIN POS_FOODKIND FK ON F.KINDNO = FK.FID AND FK.FDOCUMENTSTATUS = 'C' AND FK.FFORBIDSTATUS = 'A'
WHERE C.FOODID = @FoodID", Context.UserLocale.LCID);
                    DynamicObjectCollection foodObjectColl = DBUtils.ExecuteDynamicObject(this.Context, strFoodKindid, null, null, CommandType.Text, new SqlParam("@FoodID", KDDbType.String, e.NewValue));
                    if (foodObjectColl.Count > 0)
                    {
                        // Child rows go directly under the main row in query order. A main row at
                        // index 2 with three components fills rows 3, 4 and 5, and the old rows
                        // from 3 onward move down by three.
                        int intIndex = e.Row + 1;
                        foreach (DynamicObject item in foodObjectColl)
                        {
                            View.Model.CreateNewEntryRow(orderEntity, intIndex);
                            View.Model.SetValue("FFoodID", item["FOODID"], intIndex);
                            View.Model.SetValue("FFoodKindId", item["KINDID"], intIndex);
                            View.Model.SetValue("FFoodDeptID", item["DEPTID"], intIndex);
                            // Children start with zero quantity, amount and order IDs. FMainFoodID
                            // ties each child to the new main food, and both the QTY case and the
                            // delete handler rely on that link.
                            View.Model.SetValue("FQty", 0, intIndex);
                            View.Model.SetValue("FFoodTotalAmt", 0, intIndex);
                            View.Model.SetValue("FOrderID", 0, intIndex);
                            View.Model.SetValue("FMainOrderId", 0, intIndex);
                            View.Model.SetValue("FMainFoodID", e.NewValue, intIndex);
                            intIndex++;
                        }
                    }

                    // Zeroing the main row's order IDs means edit-mode saving treats it as new and
                    // draws a fresh FOrderID for it.
                    View.Model.SetValue("FOrderID", "0", e.Row);
                    View.Model.SetValue("FMainOrderId", "0", e.Row);
                    break;
                #endregion

                // Copies the main row's new quantity to each later row whose FMainFoodID equals
                // this row's food ID.
                case "QTY":
                    //修改单品时，应该修改所有子食品的数量，否则不修改
                    string strFoodID = orderDy[e.Row].GetDynamicObjectItemValue<string>("FFoodID_Id", null);
                    // The scan runs to the end of the grid, so children under a later row holding
                    // the same main food also receive this quantity.
                    for (int rowIndex = e.Row + 1; rowIndex < orderDy.Count; rowIndex++)
                    {
                        if (orderDy[rowIndex]["FMainFoodID_Id"].ToString() == strFoodID)
                        {
                            decimal intQty = Convert.ToDecimal(e.NewValue);
                            View.Model.SetValue("FQty", intQty, rowIndex);
                            // The amount is filled only while it still reads "0", as quantity
                            // times the child food's FPrice: quantity 2 at price 15 gives 30. A
                            // non-zero amount is not recomputed.
                            if (Convert.ToString(View.Model.GetValue("FFoodTotalAmt", rowIndex)) == "0")
                            {
                                View.Model.SetValue("FFoodTotalAmt", intQty * Convert.ToDecimal(((DynamicObject)orderDy[rowIndex]["FFoodID"])["FPrice"]), rowIndex);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// After rows are deleted with the food toolbar button, removes each child row whose main
        /// food ID no longer appears as FFoodID_Id in any row.
        /// </summary>
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            if (e.BarItemKey == "tbDeleteFoodEntry")
            {
                //删除食品分录后，主食品已不存在的子项也一并删除
                EntryEntity orderEntity = View.BusinessInfo.GetEntryEntity(FOOD_ENTITY);
                DynamicObjectCollection orderDy = View.Model.GetEntityDataObject(orderEntity);
                // The loop runs backwards so that deleting a row does not shift rows not yet
                // checked.
                for (int rowIndex = orderDy.Count - 1; rowIndex >= 0; rowIndex--)
                {
                    string strMainFoodID = orderDy[rowIndex]["FMainFoodID_Id"].ToString();
                    // "0" marks a main row, which is never removed here.
                    if (strMainFoodID != "0")
                    {
                        //检查主食品是否存在
                        bool isExist = true;
                        // isExist stays true when no row carries the main food ID, and true is the
                        // case that deletes the child.
                        foreach (var item in orderDy)
                        {
                            if (item["FFoodID_Id"].ToString() == strMainFoodID)
                            {
                                isExist = false;
                                break;
                            }
                        }
                        if (isExist)
                        {
                            this.View.Model.DeleteEntryRow(orderEntity.Key, rowIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 添加隐藏的结算方式
        /// </summary>
        private void AppendHideEntryData()
        {
            //结算方式
            AppendBAMTPayType();
        }

        /// <summary>
        /// 隐藏结算方式
        /// </summary>
        private void HideEntryData()
        {
            //结算方式
            HideBAMTPayType();
        }


        /// <summary>
        /// 增加要隐藏的结算方式
        /// </summary>
        private void AppendBAMTPayType()
        {
            // Appends the held rows after the current last settlement row, using each held object
            // as the new row's data. Clearing the list afterwards keeps a later save from
            // appending the same rows again.
            if (_bamtPayType.Count > 0)
            {
                int addRow = this.View.Model.GetEntryRowCount(BLANCE_ENTITY);
                Entity bamtEntity = this.View.BusinessInfo.GetEntity(BLANCE_ENTITY);
                for (int index = 0; index < _bamtPayType.Count; index++)
                {
                    // HideBAMTPayType collects rows while walking backwards, so the rows come back
                    // in reverse order: held rows from positions 1 and 3 return as 3 then 1.
                    this.View.Model.CreateNewEntryRow(bamtEntity, addRow + index, _bamtPayType[index]);
                }
                _bamtPayType.Clear();
            }
        }

        /// <summary>
        /// 要隐藏结算方式列表时，先获取当前界面已经存在的值，隐藏后重新复制回去
        /// </summary>
        private void HideBAMTPayType()
        {
            // The loop walks backwards so that deleting a row leaves the unvisited indexes valid.
            DynamicObjectCollection bamtColl = this.GetEntryItems(BLANCE_ENTITY);
            if (bamtColl.Count > 0)
            {
                //反向循环，结算方式为BAMT的暂存后删除，结算方式为空的直接删除
                for (int rowIndex = bamtColl.Count - 1; rowIndex >= 0; rowIndex--)
                {
                    // Rows with no settlement type are deleted and not held, so they are gone for
                    // good. Rows of any type other than BAMT stay visible.
                    DynamicObject dyItem = (DynamicObject)bamtColl[rowIndex]["FBlncTypeID"];
                    if (dyItem != null)
                    {
                        object objNumber = dyItem["Number"];
                        if (objNumber.ToString() == "BAMT")
                        {
                            this._bamtPayType.Add(bamtColl[rowIndex]);
                            this.View.Model.DeleteEntryRow(BLANCE_ENTITY, rowIndex);
                        }
                    }
                    else
                    {
                        this.View.Model.DeleteEntryRow(BLANCE_ENTITY, rowIndex);
                    }
                }

                // Redraws the settlement grid once, after all deletions.
                View.UpdateView(BLANCE_ENTITY);
            }
        }

        /// <summary>
        /// 检查食品数量是否小于了招待数量与退菜数量之和，排除子项
        /// </summary>
        /// <param name="msg">返回的错误信息</param>
        /// <returns></returns>
        private bool CheckFoodQty(ref string msg)
        {
            bool IsChash = false;
            msg = "";
            DynamicObjectCollection foodColls = this.GetEntryItems(FOOD_ENTITY);
            if (foodColls.Count > 0)
            {
                int index = 1;
                foreach (DynamicObject item in foodColls)
                {
                    //排除子项
                    if (item["FOrderID"].ToString() == item["FMainOrderId"].ToString())
                    {
                        //检查单品的Qty是否小于FreeQty + FCanCelQty
                        if (Convert.ToDecimal(item["FQty"]) < Convert.ToDecimal(item["FFreeQty"]) + Convert.ToDecimal(item["FCanCelQty"]))
                        {
                            msg += string.Format("第{0}行食品【{1}】下单数量小于招待数量与取消数量之和{2}", index, ((DynamicObject)item["FFoodID"])["Name"], Environment.NewLine);
                            IsChash = true;
                        }
                    }
                    index++;
                }
            }

            return IsChash;
        }

        /// <summary>
        /// 计算账单金额参均级
        /// </summary>
        private void CalculateTaxAmt(long id, string billId)
        {
            // With food rows, runs the CalcFoodDisc procedure for this bill and shop. Without food
            // rows, writes the bill amount directly as the untaxed total and sets the tax to zero.
            string strSql = "";
            EntryEntity orderEntity = View.BusinessInfo.GetEntryEntity(FOOD_ENTITY);
            DynamicObjectCollection foodColl = View.Model.GetEntityDataObject(orderEntity);
            string shopid = View.Model.DataObject["FOrgID_Id"].ToString();
            List<SqlParam> sqlParams = new List<SqlParam>
            {
                new SqlParam("@BillId", KDDbType.String, billId),
                new SqlParam("@ShopId", KDDbType.String, shopid)
            };
            if (foodColl.Count > 0)
            {
                strSql = "EXEC CalcFoodDisc @BillId, @ShopId";
                try
                {
                    // A procedure failure is logged but not rethrown, so the save still counts as
                    // done and SetTaxAmtControl shows whatever the table holds.
                    DBUtils.Execute(this.Context, strSql, sqlParams);
                }
                catch (Exception ex)
                {
                    Logger.Error(this.GetType().ToString(), string.Format("执行CalcFoodDisc存储过程失败：billid={0}, shopid={1}", billId, shopid), ex);
                }
            }
            else
            {
                //没有点菜，没有账单金额，所有费用设为0
                double taxAmt = Convert.ToDouble(View.Model.DataObject["FBillAmt"]);
                // Two statements go in one batch: the first updates the bill row by FID, the
                // second updates POS_BILLSTATE by bill ID and shop through the shared parameters.
                strSql = string.Format(@"UPDATE POS_BILLINFO SET TAXNOTBILLAMT = {0}, FTAXAMOUNT = 0 WHERE FID = {1}{2}", taxAmt, id, Environment.NewLine);
                strSql += string.Format("UPDATE POS_BILLSTATE SET TAXNOTBILLAMT = {0} WHERE BILLID = @BillId AND FSHOPID = @ShopId", taxAmt);

                DBUtils.Execute(this.Context, strSql, sqlParams);
            }
        }

        /// <summary>
        /// 设置餐费分摊服务费分摊和发票税控金额
        /// </summary>
        private void SetTaxAmtControl(long id)
        {
            // Reads the stored amounts by internal ID into the four view fields. If no row is
            // found, the fields keep their current values.
            string strSql = string.Format("SELECT TAXNOTBILLAMT, TAXNOTORDERAMT, TAXNOTSERVAMT, FTAXAMOUNT FROM POS_BILLINFO WHERE FID = {0}", id);
            DynamicObjectCollection dyColl = DBUtils.ExecuteDynamicObject(this.Context, strSql);
            if (dyColl.Count > 0)
            {
                View.Model.SetValue("FTaxNotBillAmt", dyColl[0]["TAXNOTBILLAMT"]);
                View.Model.SetValue("FTaxNotOrderAmt", dyColl[0]["TAXNOTORDERAMT"]);
                View.Model.SetValue("FTaxNotServAmt", dyColl[0]["TAXNOTSERVAMT"]);
                View.Model.SetValue("FTaxAmount", dyColl[0]["FTAXAMOUNT"]);
            }
        }

        /// <summary>
        /// 设置OrderId和BlncId(根据单据的编辑状态)
        /// </summary>
        private void SetOrderIDAndBlncID()
        {
            // A new bill draws IDs for every row. An edited bill draws IDs only for rows whose ID
            // is still "0", so saved rows keep theirs.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                SetOrderIDWhenAddNew();

                //设置BlncID
                SetBlncIDWhenAddNew();
            }
            else
            {
                SetOrderIDWhenEdit();

                //设置BlncID
                SetBlncIDWhenEdit();
            }
        }

        /// <summary>
        /// 对食品订单ID进行赋值(单据为新增)
        /// </summary>
        private void SetOrderIDWhenAddNew()
        {
            DynamicObjectCollection foodOrderColl = this.GetEntryItems(FOOD_ENTITY);
            if (foodOrderColl.Count > 0)
            {
                // Draws one ID per food row, and the list position matches the row index.
                List<long> Ids = GetSequenceID("POS_billFood_OrderId", foodOrderColl.Count);
                int index = 0;
                foreach (DynamicObject item in foodOrderColl)
                {
                    this.View.Model.SetValue("FOrderID", Ids[index], index);
                    index++;
                }
            }
        }
        /// <summary>
        /// 对食品订单ID进行赋值(单据为编辑)
        /// </summary>
        private void SetOrderIDWhenEdit()
        {
            DynamicObjectCollection foodOrderColl = this.GetEntryItems(FOOD_ENTITY);
            if (foodOrderColl.Count > 0)
            {
                //先数数有多少个要生成序列号
                int createCountOfOrderId = 0;
                foreach (DynamicObject item in foodOrderColl)
                {
                    // Rows still at "0" include rows added since the last save and rows reset by
                    // DataChanged.
                    if (item["FOrderID"].ToString() == "0")
                    {
                        createCountOfOrderId++;
                    }

                }
                if (createCountOfOrderId > 0)
                {
                    // index follows the grid row and i the next unused ID. With five rows where
                    // rows 1 and 3 are "0", row 1 gets Ids[0] and row 3 gets Ids[1].
                    List<long> Ids = GetSequenceID("POS_billFood_OrderId", createCountOfOrderId);
                    int index = 0, i = 0;
                    foreach (DynamicObject item in foodOrderColl)
                    {
                        if (item["FOrderID"].ToString() == "0")
                        {
                            this.View.Model.SetValue("FOrderID", Ids[i], index);
                            i++;
                        }
                        index++;
                    }
                }

            }
        }

        /// <summary>
        /// 根据单据为新增时，对结算方式的BlncID进行赋值
        /// </summary>
        private void SetBlncIDWhenAddNew()
        {
            //获取结算方式数据
            DynamicObjectCollection blancColl = this.GetEntryItems(BLANCE_ENTITY);
            if (blancColl.Count > 0)
            {
                // Same scheme as the food rows, using the settlement sequence key and FBlncID.
                List<long> Ids = GetSequenceID("POS_BillBalance_BlncID", blancColl.Count);
                int index = 0;
                foreach (DynamicObject item in blancColl)
                {
                    this.View.Model.SetValue("FBlncID", Ids[index], index);
                    index++;
                }
            }
        }

        /// <summary>
        /// 根据单据为编辑时，对结算方式的BlncID进行赋值
        /// </summary>
        private void SetBlncIDWhenEdit()
        {
            //获取结算方式数据
            DynamicObjectCollection blancColl = this.GetEntryItems(BLANCE_ENTITY);
            if (blancColl.Count > 0)
            {
                //先数数需要生成多少个BlncID
                int createCountOfBlcId = 0;
                foreach (DynamicObject item in blancColl)
                {
                    if (item["FBlncID"].ToString() == "0")
                    {
                        createCountOfBlcId++;
                    }

                }

                if (createCountOfBlcId > 0)
                {
                    // Draws only as many IDs as there are "0" rows, handing them out in row order
                    // as in SetOrderIDWhenEdit.
                    List<long> Ids = GetSequenceID("POS_BillBalance_BlncID", createCountOfBlcId);
                    int index = 0, i = 0;
                    foreach (DynamicObject item in blancColl)
                    {
                        if (item["FBlncID"].ToString() == "0")
                        {
                            this.View.Model.SetValue("FBlncID", Ids[i], index);
                            i++;
                        }
                        index++;
                    }
                }

            }

        }

        /// <summary>
        /// 取数据库序列号的方法
        /// </summary>
        /// <param name="key"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        private List<long> GetSequenceID(string key, int count)
        {
            // Asks the database service for count values from the named sequence, in the order the
            // service returns them.
            IDBService _idbService = ServiceFactory.GetService<IDBService>(this.Context);
            IEnumerable<long> genIds = _idbService.GetSequenceInt64(base.Context, key, count);

            List<long> Ids = new List<long>();

            foreach (long genId in genIds)
            {
                // Each value is prefixed with the six digits of today's date as yyMMdd, then
                // parsed back to a long. With sequence 123, the result is those six digits
                // followed by 123. A long holds 19 digits, so sequence values of up to 13 digits
                // fit.
                Ids.Add(Convert.ToInt64(DateTime.Now.ToString("yyMMdd") + genId.ToString()));
            }

            return Ids;
        }
    }
}
