/*
 * Cascades forbid and enable operations across departments, food kinds, food subgroups and foods
 * through direct SQL updates, hooked at the start of the operation transaction. On forbid, it
 * collects the downstream rows of the selected records that are still at status 'A'. It lists them
 * in a confirmation dialog raised by throwing an interaction exception, and only on the confirmed
 * pass sets those rows to 'B' or hides food-group memberships. On enable, it works upstream
 * instead, setting the parent food kind and department back to 'A', unhiding memberships, and
 * adding one result message per record. The entity type of the first selected record decides the
 * path for the whole batch.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 功能描述：禁用/反禁用插件，禁用上游时，需要禁用下级关联数据，反禁用相反
    /// </summary>
    [Description("上下游数据禁用/反禁用插件")]
    public class ForbidRelationDataPlugin: AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Forbid gathers every selected Id into one IN list and prompts before updating. Enable
        /// handles each record on its own.
        /// </summary>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);

            if (e.DataEntitys != null && e.DataEntitys.Length > 0)
            {
                // Only the first record's type is read, and every record in the batch is handled
                // as that type, so all their Ids share one query.
                string entityType = e.DataEntitys[0].GetDataEntityType().ToString();
                // Operation codes are upper-cased so the match does not depend on how the code is
                // cased.
                switch (this.FormOperation.Operation.ToUpperInvariant())
                {
                    case "FORBID":
                        List<OperateResult> operateResultList = new List<OperateResult>();
                        // For Ids 101 and 102 this yields "101,102", which is placed directly
                        // inside the SQL IN clauses below.
                        string idString = GetIdString(e.DataEntitys);

                        //部门对象名为Department
                        if (entityType == "Department")
                        {
                            string kindString = "";
                            //部门是否有食品类别
                             if(DeptHasBranchData(operateResultList, idString, out kindString))
                            {
                                // On the first pass this throws to show the confirmation dialog,
                                // so the forbid below is not reached. When the operation is
                                // repeated with the interaction flag set, it returns and the
                                // cascade runs.
                                ShowK3DisplayMessage(operateResultList);

                                //禁用部门下游数据
                                ForbidDeptBranchData(idString, kindString);
                            }
                        }
                        //食品类别对象名为DIN_PosFoodKind
                   else if (entityType == "TALNOVEL_PosFoodKind")
                        {
                            //食品类别是否有食品子类
                            if (FoodKindHasBranchData(operateResultList, idString))
                            {
                                // Same confirm-then-forbid pattern as the department branch, keyed
                                // on the food kind Ids themselves.
                                ShowK3DisplayMessage(operateResultList);

                                //禁用食品类别下游数据
                                ForbidFoodKindBranchData(idString);
                            }
                        }
                        else if (entityType == "POS_FoodDEF")
                        {
                            //食品是否有关联食品子类
                            if (FoodHasBranchData(operateResultList, idString))
                            {
                                ShowK3DisplayMessage(operateResultList);

                                //从食品子类中移除食品
                                ForbidFoodBranchData(idString);
                            }
                        }
                        break;
                    // Enable handles records one by one, each call issuing its own SQL and adding
                    // its own success message; department records have no branch here.
                    case "ENABLE":
                        if (entityType == "TALNOVEL_PosFoodKind")
                        {
                            foreach (var item in e.DataEntitys)
                            {
                                EnableFoodKind(item["Id"].ToString());
                            }
                        }
                        else if (entityType == "TALNOVEL_FoodGroup")
                        {
                            foreach (var item in e.DataEntitys)
                            {
                                EnableFoodGroup(item["Id"].ToString());
                            }
                        }
                        else if (entityType == "POS_FoodDEF")
                        {
                            foreach (var item in e.DataEntitys)
                            {
                                EnableFood(item["Id"].ToString());
                            }
                        }
                        break;
                }

            }

        }

        /// <summary>
        /// Turns on message display so that the result messages added by the enable methods are
        /// shown to the user.
        /// </summary>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            this.OperationResult.IsShowMessage = true;
        }

        /// <summary>
        /// 禁用部门下游关联数据
        /// </summary>
        private void ForbidDeptBranchData(string deptIdString, string kindIdString)
        {
            // Kinds are matched by department, while subgroups and foods are matched by the kind
            // Ids collected earlier, which include only kinds that were still 'A'. Rows already at
            // 'B' are left untouched by every statement.
            string forbidSql = string.Format(@"/*dialect*/ UPDATE POS_FOODKIND SET FFORBIDSTATUS = 'B' WHERE FFORBIDSTATUS = 'A' AND DEPTID IN ({0})
UPDATE POS_FOODGROUP SET FFORBIDSTATUS = 'B' WHERE FFORBIDSTATUS = 'A' AND  KINDNO IN ({1})
UPDATE POS_FOODDEF SET FFORBIDSTATUS = 'B' WHERE FFORBIDSTATUS = 'A' AND  KINDNO IN ({1})", deptIdString, kindIdString);
            DBUtils.Execute(Context, forbidSql);
        }

        /// <summary>
        /// 禁用食品类别下游关联数据
        /// </summary>
        private void ForbidFoodKindBranchData(string kindIdString)
        {
            // The membership update must run before foods are set to 'B', because its EXISTS
            // clause matches only foods still at 'A'; in the reverse order no membership would be
            // hidden.
            string forbidSql = string.Format(@"/*dialect*/ UPDATE POS_FOODGROUP SET FFORBIDSTATUS = 'B' WHERE FFORBIDSTATUS = 'A' AND  KINDNO IN ({0})
UPDATE POS_FOODGROUPFOOD SET FHidField = 'B' WHERE EXISTS (SELECT * FROM POS_FOODDEF DEF WHERE DEF.FOODID = POS_FOODGROUPFOOD.FOODID AND FFORBIDSTATUS = 'A' AND KINDNO IN ({0}))
UPDATE POS_FOODDEF SET FFORBIDSTATUS = 'B' WHERE FFORBIDSTATUS = 'A' AND  KINDNO IN ({0})", kindIdString);
            DBUtils.Execute(Context, forbidSql);
        }

        /// <summary>
        /// 禁用食品关联数据
        /// </summary>
        private void ForbidFoodBranchData(string foodIdString)
        {
            // Hides every group membership of the given foods whatever its current value;
            // EnableFood sets FHidField back to 'A' for a single food.
            string forbidSql = string.Format(@"UPDATE POS_FOODGROUPFOOD SET FHidField = 'B' WHERE FOODID IN ({0})", foodIdString);
            DBUtils.Execute(Context, forbidSql);
        }

        /// <summary>
        /// 判斷部門是否有對應的食品類別
        /// </summary>
        private bool DeptHasBranchData(List<OperateResult> operateResultList, string deptIdString, out string kindString)
        {
            // Assigned first because an out parameter must be set even when false is returned
            // early.
            kindString = "";
            string sql = GetSql("POS_FOODKIND", "DEPTID", deptIdString);
            DynamicObjectCollection dataList = DBUtils.ExecuteDynamicObject(Context, sql);

            // With no enabled kind under the departments, nothing is prompted and the caller skips
            // the cascade.
            if (dataList.Count < 1)
            {
                return false;
            }
            else
            {
                foreach (DynamicObject data in dataList)
                {
                    kindString += data["FID"] + ",";
                    operateResultList.Add(new OperateResult() { Name = "食品类别",  Message = string.Format("食品类别【{0}】【{1}】将被禁用！",
                        data["FNUMBER"], data["FNAME"]) });
                }
                // Kind FIDs 5 and 7 give "5,7", which feeds both message queries here and the
                // caller's forbid SQL.
                kindString = kindString.TrimEnd(',');
                SetRowMessage(operateResultList, "食品子类", GetSql("POS_FOODGROUP", "KINDNO", kindString));
                SetRowMessage(operateResultList, "食品", GetSql("POS_FOODDEF", "KINDNO", kindString, "FOODID"));
                return true;
            }
        }

        /// <summary>
        /// 判斷食品類別是否有對應的食品子類
        /// </summary>
        private bool FoodKindHasBranchData(List<OperateResult> operateResultList, string kindIdString)
        {
            // Both queries run before the result is combined, so messages for subgroups and for
            // foods are both collected; the result is true if either returned a row.
            bool hasFoodSubKinds,hasFoods;
            hasFoodSubKinds = SetRowMessage(operateResultList, "食品子类", GetSql("POS_FOODGROUP", "KINDNO", kindIdString));
            hasFoods = SetRowMessage(operateResultList, "食品", GetSql("POS_FOODDEF", "KINDNO", kindIdString, "FOODID"));
            return hasFoodSubKinds || hasFoods;
        }

        /// <summary>
        /// 判斷食品是是否有食品子類
        /// </summary>
        private bool FoodHasBranchData(List<OperateResult> operateResultList, string idString)
        {

            bool results = false;

            // Lists each subgroup that the foods belong to, with food and subgroup names in the
            // user's locale. There is no status or FHidField filter, so every membership row
            // appears.
            string sql = string.Format(@"SELECT FL.FNAME FOODNAME, FG.FNUMBER, FGL.FNAME FROM dbo.POS_FOODGROUP FG
INNER JOIN POS_FOODGROUP_L FGL ON FG.FID = FGL.FID AND FGL.FLOCALEID = {0}
INNER JOIN dbo.POS_FOODGROUPFOOD FGF ON FG.FID = FGF.FID
INNER JOIN POS_FOODDEF_L FL ON FGF.FOODID = FL.FOODID AND FL.FLOCALEID = {0}
WHERE FGF.FOODID IN ({1})", Context.UserLocale.LCID, idString);
            DynamicObjectCollection dataList = DBUtils.ExecuteDynamicObject(Context, sql);

            if (dataList.Count > 0)
            {
                results = true;
            }

            foreach (DynamicObject data in dataList)
            {
                operateResultList.Add(new OperateResult()
                {
                    Name = "食品子类",
                    Message = string.Format("食品【{0}】将从食品子类【{1}】【{2}】中移除，反禁用可恢复！",
                        data["FOODNAME"], data["FNUMBER"], data["FNAME"])
                });
            }
            
            return results;
        }

        /// <summary>
        /// 获取ID字符串
        /// </summary>
        private string GetIdString(DynamicObject[ ] entitys)
        {

            // The caller checks for at least one entity first; an empty array would give an empty
            // string.
            string idString = "";
            foreach (var entity in entitys)
            {

                idString += entity["Id"].ToString() + ",";
            }

            return idString.TrimEnd(',');
        }

        /// <summary>
        /// 设置行消息
        /// </summary>
        private bool SetRowMessage(List<OperateResult> operateResultList, string keyWord, string sql)
        {
            // Expects the query to return FNUMBER and FNAME columns, as GetSql produces, and
            // reports whether any row was found.
            DynamicObjectCollection dataList = DBUtils.ExecuteDynamicObject(Context, sql);

            if (dataList.Count < 1)
            {
                return false;
            }
            else
            {
                foreach (DynamicObject data in dataList)
                {
                    operateResultList.Add(new OperateResult()
                    {
                        Name = keyWord,
                        Message = string.Format("{0}【{1}】【{2}】将被禁用！", keyWord, data["FNUMBER"], data["FNAME"])
                    });
                }
                return true;
            }
        }

        /// <summary>
        /// GetSql("POS_FOODDEF", "KINDNO", "5,7", "FOODID") selects A.FOODID, A.FNUMBER and L.FNAME
        /// from POS_FOODDEF joined to POS_FOODDEF_L on FOODID and the user's locale, where
        /// A.FFORBIDSTATUS = 'A' and A.KINDNO IN (5,7). The localized table name is the base table
        /// name plus "_L".
        /// </summary>
        private string GetSql(string table, string field, string fieldValue, string pkField = "FID")
        {
            return string.Format(@"SELECT A.{4}, A.FNUMBER, L.FNAME FROM {0} A 
INNER JOIN {0}_L L ON A.{4} = L.{4} AND L.FLOCALEID = {1} WHERE A.FFORBIDSTATUS = 'A' AND A.{2} IN ({3})", table, Context.UserLocale.LCID, field, fieldValue, pkField);
        }

        /// <summary>
        /// 反禁用食品类别及其上游部门
        /// </summary>
        private void EnableFoodKind(string deptId)
        {
            // The parameter holds the category's Id; its department is found through DEPTID. Only
            // departments currently at 'B' are set back to 'A'.
            string sql = string.Format(@"/*dialect*/ UPDATE T_BD_DEPARTMENT SET FFORBIDSTATUS = 'A' WHERE FFORBIDSTATUS = 'B' AND EXISTS (SELECT 1 FROM POS_FOODKIND FK WHERE T_BD_DEPARTMENT.FDEPTID = FK.DEPTID AND FK.FID = {0})", deptId);
            DBUtils.Execute(Context, sql);
            // One message is added per enabled category, so a batch of three categories adds three
            // messages.
            this.OperationResult.OperateResult.Add(new OperateResult
            {
                MessageType = MessageType.KDMessageBox,
                Message = "当前食品类别的部门反禁用成功！",
                Name = "上游数据反禁用",
                SuccessStatus = true
            });
            return;
        }

        /// <summary>
        /// 反禁用食品子类及其上游
        /// </summary>
        private void EnableFoodGroup(string foodGroupId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT KINDNO FROM POS_FOODGROUP WHERE FID = " + foodGroupId);
            // ExecuteScalar returns the given default 0 when no row is found, and that value is
            // then used as the kind Id below.
            long kindId = DBUtils.ExecuteScalar<long>(Context, strSql.ToString(), 0);
            strSql.Clear();
            strSql.AppendLine("/*dialect*/");
            // The department is reached through the kind's DEPTID, so it is updated in the same
            // batch as the kind.
            strSql.AppendLine(string.Format(@"UPDATE T_BD_DEPARTMENT SET FFORBIDSTATUS = 'A' WHERE FFORBIDSTATUS = 'B' AND EXISTS (SELECT 1 FROM POS_FOODKIND FK WHERE T_BD_DEPARTMENT.FDEPTID = FK.DEPTID AND FK.FID = {0})", kindId));
            // The kind itself is set to 'A' without checking its current status.
            strSql.AppendLine("UPDATE POS_FOODKIND SET FFORBIDSTATUS = 'A' WHERE FID = " + kindId);
            DBUtils.Execute(Context, strSql.ToString());

            this.OperationResult.OperateResult.Add(new OperateResult
            {
                MessageType = MessageType.KDMessageBox,
                Message = "当前食品子类的上游数据食品类别、部门反禁用成功！",
                Name = "上游数据反禁用",
                SuccessStatus = true
            });

            return;
        }

        /// <summary>
        /// 反禁用食品及其上游
        /// </summary>
        private void EnableFood(string foodId)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT KINDNO FROM POS_FOODDEF WHERE FOODID = " + foodId);
            // Same lookup as in EnableFoodGroup, taken from the food row; a missing row again
            // yields 0.
            long kindId = DBUtils.ExecuteScalar<long>(Context, strSql.ToString(), 0);
            strSql.Clear();
            strSql.AppendLine("/*dialect*/");
            strSql.AppendLine(string.Format(@"UPDATE T_BD_DEPARTMENT SET FFORBIDSTATUS = 'A' WHERE FFORBIDSTATUS = 'B' AND EXISTS (SELECT 1 FROM POS_FOODKIND FK WHERE T_BD_DEPARTMENT.FDEPTID = FK.DEPTID AND FK.FID = {0})", kindId));
            strSql.AppendLine("UPDATE POS_FOODKIND SET FFORBIDSTATUS = 'A' WHERE FID = " + kindId);
            // Unhides every group membership of this food, restoring what ForbidFoodBranchData or
            // the food kind cascade set to 'B'.
            strSql.AppendLine("UPDATE POS_FOODGROUPFOOD SET FHidField = 'A' WHERE FOODID = " + foodId);
            DBUtils.Execute(Context, strSql.ToString());

            this.OperationResult.OperateResult.Add(new OperateResult
            {
                MessageType = MessageType.KDMessageBox,
                Message = "当前食品的上游数据食品类别、部门反禁用成功！",
                Name = "上游数据反禁用",
                SuccessStatus = true
            });

            return;
        }

        /// <summary>
        /// 弹出确认提示框
        /// </summary>
        private void ShowK3DisplayMessage(List<OperateResult> operateResultList)
        {
            // The type's full name serves as the interaction flag; its presence in Option marks
            // the pass that follows confirmation.
            String interactionFlag = this.GetType().FullName;
            if (Option.HasInteractionFlag(interactionFlag))
            {
                return;
            }
            // Two columns, keyword and details, separated by "~|~"; each message row uses the same
            // separator.
            string fields = "关键字~|~详细信息";
            string rows = "{0}~|~{1}";

            K3DisplayerModel model = K3DisplayerModel.Create(this.Context, fields);

            foreach (var msg in operateResultList)
            {
                model.AddMessage(string.Format(rows, "影响：" + msg.Name, msg.Message));
            }

            model.Option.SetVariableValue("_FormTitle_", "有多条信息需要您确认，是否继续？");
            model.OKButton.Visible = true;
            // Button captions use the user's locale id, so they show in the user's language
            // setting.
            model.OKButton.Caption = new LocaleValue("是", this.Context.UserLocale.LCID);
            model.CancelButton.Visible = true;
            model.CancelButton.Caption = new LocaleValue("否", this.Context.UserLocale.LCID);

            // Throwing ends this pass of the operation before any forbid SQL runs. The dialog
            // shows the collected rows with Yes and No buttons.
            throw new KDInteractionException(this.Option, interactionFlag)
            {
                InteractionContext = {
                    InteractionFormId = "BOS_K3Displayer",
                    K3DisplayerModel = model,
                    IsInteractive = true
                }
            };
        }

    }
}
