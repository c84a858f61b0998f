/*
 * Validates a vehicle management bill whose entry rows name distribution routes under a header
 * distribution organization. Route lookups and direct route edits both require the header
 * organization first. Lookups are narrowed to that organization's routes not already chosen in
 * other rows, and edits are cancelled when the route repeats or belongs to a different
 * organization. Before saving, the valid and invalid dates are checked for order and then, through
 * a database query, for overlap with other bills that share the organization and any chosen route.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Transactions;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using System.Data;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 车辆管理插件
    /// </summary>
    [Description("车辆管理插件")]
    public class VehicleManageEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// BeforeF7Select
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Errors while filtering are only shown and do not cancel the lookup.
            // base.BeforeF7Select runs after the try block, but not when the missing-organization
            // branch returns early.
            try
            {
                var fieldKey = e.FieldKey.ToUpperInvariant();
                switch (fieldKey)
                {
                    case "FDISTRIBUTEROUTEID":
                        // 配送路线过滤
                        var distributeOrgData = this.View.Model.GetValue("FDistributeOrgId") as DynamicObject;
                        if (distributeOrgData == null)
                        {
                            this.View.ShowErrMessage("请先选择配送组织！");
                            e.Cancel = true;
                            return;
                        }
                        int distributeOrgId = Convert.ToInt32(distributeOrgData["Id"]);

                        // 过滤已经选中的数据行
                        var helper = new F7FilterHasChosenCommon();
                        // The F7 args go in the slot after the update args, which is null here, so
                        // the helper filters the lookup rather than checking an entered value.
                        helper.SetNoUniqe(this.View, null, e, "FVehicleManageEntity", "FID");

                        // 根据配送组织进行过滤
                        var otherFilterStr = String.Format(" FDISTRIBUTEORGID = {0} ", distributeOrgId);
                        if (String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                        {
                            e.ListFilterParameter.Filter += otherFilterStr;
                        }
                        else
                        {
                            e.ListFilterParameter.Filter += " AND " + otherFilterStr;
                        }

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(string.Format("BeforeF7事件报错，详细信息：{0}", ex.Message));
            }
            base.BeforeF7Select(e);
        }

        /// <summary>
        /// BeforeUpdateValue
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            try
            {
                var fieldKey = e.Key.ToUpper();
                switch (fieldKey)
                {
                    case "FDISTRIBUTEROUTEID":
                        // 配送路线过滤
                        var distributeOrgData = this.View.Model.GetValue("FDistributeOrgId") as DynamicObject;
                        if (distributeOrgData == null)
                        {
                            this.View.ShowErrMessage("请先选择配送组织！");
                            e.Cancel = true;
                            return;
                        }
                        int distributeOrgId = Convert.ToInt32(distributeOrgData["Id"]);

                        var curData = e.Value as DynamicObject;
                        // A cleared value, or a route without its own organization id, passes
                        // without cancelling; these returns also skip base.BeforeUpdateValue.
                        if (curData == null) return;
                        if (curData["DistributeOrgId_Id"] == null) return;
                        // 子表中，配送组织和主表中的配送组织不一致，过滤
                        // 过滤已经选中的数据行
                        var helper = new F7FilterHasChosenCommon();
                        // The helper runs first, and a repeat cancels without reading the route's
                        // organization. Otherwise a differing organization cancels too; e.g.
                        // header organization 100 with a route of organization 200 is rejected
                        // even when it is not a duplicate.
                        e.Cancel = helper.SetNoUniqe(this.View, e, null, "FVehicleManageEntity", "FID") || Convert.ToInt32(curData["DistributeOrgId_Id"]) != distributeOrgId;
                        
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception here is shown but does not cancel the edit.
                this.View.ShowErrMessage(string.Format("BeforeUpdateValue事件报错，详细信息：{0}", ex.Message));
            }
            base.BeforeUpdateValue(e);
        }

        /// <summary>
        /// 重写保存前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            try
            {
                // 失效日期应该大于生效日期
                DateTime vaildDate = Convert.ToDateTime(this.View.Model.GetValue("FValidDate"));
                DateTime invaildDate = Convert.ToDateTime(this.View.Model.GetValue("FInvalidDate"));
                if (vaildDate > invaildDate)
                {
                    this.View.ShowErrMessage("失效时间应该大于生效时间，请核对！");
                    e.Cancel = true;
                    return;
                }

                // 配送组织
                DynamicObject distributeOrgId = this.View.Model.GetValue("FDistributeOrgId") as DynamicObject;
                // A missing organization makes this line throw, and the catch below turns that
                // into an error message and a cancelled save.
                int orgId = Convert.ToInt32(distributeOrgId["Id"]);


                //生效失效时间不准交叉
                //当前配送路线单据体中所选的配送路线
                Entity entity = this.View.BusinessInfo.GetEntryEntity("FVehicleManageEntity");
                DynamicObjectCollection entityDataObject = (DynamicObjectCollection)this.View.Model.GetEntityDataObject(entity);
                
                // A bill with no entry rows is cancelled without any message.
                if (entityDataObject.Count == 0)
                {
                    e.Cancel = true;
                    return;
                }

                var distributeId = string.Empty;
                var currEntryIDs = string.Empty;
                // Builds comma-terminated id lists; unsaved rows have Id 0 and are left out. E.g.
                // routes 11 and 12 with one saved entry 5 give "11,12," and "5,", trimmed before
                // use.
                foreach (var obj in entityDataObject)
                {
                    if (obj["FDistributeRouteId_Id"] != null)
                    {
                        distributeId = distributeId + Convert.ToInt64(obj["FDistributeRouteId_Id"]).ToString() + ",";
                    }

                    if (obj["Id"] != null && obj["Id"].ToString()!="0")
                    {
                       currEntryIDs = currEntryIDs +  Convert.ToInt64(obj["Id"]).ToString() + ",";
                    }
                }

                // 未选择配送路线时无需校验日期重叠
                if (string.IsNullOrEmpty(distributeId))
                {
                    return;
                }

                // Passing .Date drops the time of day, so the overlap test compares whole days.
                List<SqlParam> sqlParams = new List<SqlParam>
                {
                    new SqlParam("@DistributeOrgId", KDDbType.Int32, orgId),
                    new SqlParam("@ValidDate", KDDbType.DateTime, vaildDate.Date),
                    new SqlParam("@InvalidDate", KDDbType.DateTime, invaildDate.Date)
                };

                var sql = string.Empty;
                // A header conflicts when its valid or invalid date falls inside the new range, or
                // when its range encloses the new one. Excluding the bill's own saved entry ids
                // keeps it from conflicting with itself on re-save.
                if (!string.IsNullOrEmpty(currEntryIDs))
                {
                    //非新增的情况下，过滤掉当前修改的FEntryID
                    sql = string.Format(
                    @"SELECT b.FNUMBER FROM dbo.t_SCMS_VehicleManageEntity a
                     LEFT JOIN dbo.t_SCMS_VehicleManage b ON a.FID=b.FID
                     WHERE b.FFORBIDSTATUS='A' AND B.FDOCUMENTSTATUS='C' AND b.FDistributeOrgId=@DistributeOrgId AND a.FDISTRIBUTEROUTEID IN ({0}) AND a.FEntryID NOT IN ({1})
                      AND ((b.FVALIDDATE BETWEEN @ValidDate AND @InvalidDate) OR (b.FINVALIDDATE BETWEEN @ValidDate AND @InvalidDate)
                      OR (b.FVALIDDATE <= @ValidDate AND b.FINVALIDDATE >= @InvalidDate))"
                      , distributeId.TrimEnd(','), currEntryIDs.TrimEnd(','));
                }
                else
                {
                    //新增时
                    sql = string.Format(
                    @"SELECT b.FNUMBER FROM dbo.t_SCMS_VehicleManageEntity a
                     LEFT JOIN dbo.t_SCMS_VehicleManage b ON a.FID=b.FID
                    WHERE b.FFORBIDSTATUS='A' AND B.FDOCUMENTSTATUS='C' AND b.FDistributeOrgId=@DistributeOrgId AND a.FDISTRIBUTEROUTEID IN ({0})
                    AND ((b.FVALIDDATE BETWEEN @ValidDate AND @InvalidDate) OR (b.FINVALIDDATE BETWEEN @ValidDate AND @InvalidDate)
                    OR (b.FVALIDDATE <= @ValidDate AND b.FINVALIDDATE >= @InvalidDate))"
                    , distributeId.TrimEnd(','));
 
                }
                // Only the first conflicting bill number is reported, even if several overlap.
                DynamicObjectCollection otherVMNumber = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, sqlParams.ToArray());
                if (otherVMNumber.Count() > 0)
                {
                    this.View.ShowErrMessage(string.Format("当前数据与编号为{0}的车辆管理数据在相同配送组织、配送路线下生效、失效日期重叠，请核对！", otherVMNumber[0]["FNUMBER"].ToString()));
                    e.Cancel = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Unlike the F7 and update handlers, any exception here cancels the save.
                this.View.ShowErrMessage(ex.Message);
                e.Cancel = true;
                return;
            }
        }
    }
}
