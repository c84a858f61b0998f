/*
 * Filter-form plug-in for a distribution pick-list report. It narrows each lookup to what the
 * chosen pick organization (`FPickOrgId`) allows. Material lookups are limited to that
 * organization and, optionally, to a range of material group numbers. Route lookups
 * (`FOutStockLine`) are limited to routes whose distributing organization is the pick
 * organization. Store lookups (`FOrgIdMul`) are limited to the user's organizations, intersected
 * with the organizations of the chosen routes. Changing the routes clears the chosen stores, the
 * pick organization must be set before material or route lookups, and the OK button checks the
 * date order.
 */
using System.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.FIN.Business.PlugIn;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.SCM.Stock.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Cache;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 配送拣货单过滤框插件
    /// </summary>
    [System.ComponentModel.Description("配送拣货单过滤框插件"), System.ComponentModel.DisplayName("配送拣货单过滤框")]
    public class CDPickListRptFilter : AbstractCommonFilterPlugIn
    {
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(System.EventArgs e)
        {


            base.OnLoad(e);
        }

        /// <summary>
        /// 数据变化
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.DataChangedEventArgs e)
        {
            base.DataChanged(e);
            string key;
            if ((key = e.Field.Key.ToUpperInvariant()) != null)
            {
                if (!(key == "FOUTSTOCKLINE"))
                {
                    return;
                }
                // Clearing the stores on a route change keeps earlier choices from falling outside
                // the new route-and-user intersection built by `GetValidOrgList`.
                base.View.Model.SetValue("FOrgIdMul", 0);
            }
        }

        /// <summary>
        /// 树形节点单击
        /// </summary>
        /// <param name="e"></param>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            base.TreeNodeClick(e);
            // Reinitialises the multi-select store field after the base tree-node handling has
            // run.
            this.InitMulOrgId("FOrgIdMul");
        }

        /// <summary>
        /// F7选择前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            var filter = string.Empty;
            string projectGroupID = string.Empty;
            string endGroupID = string.Empty;
            DynamicObject MaterialGroup;
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FBEGINMATERIALID":
                case "FENDMATERIALID":
                    {
                        // Material lookups are cancelled with an advisory message until a pick
                        // organization is chosen.
                        var SalesOrgObj = this.Model.GetValue("FPickOrgId");
                        if (ObjectUtils.IsNullOrEmpty(SalesOrgObj))
                        {
                            this.View.ShowMessage("请先选择拣货组织！", MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            // The material's use organization must be the pick organization. For
                            // example, id 100001 gives " FUSEORGID IN (100001) ".
                            filter = $" FUSEORGID IN ({((DynamicObject)SalesOrgObj).GetDynamicValue("Id", 0L)}) ";
                            if (this.View.Model.GetValue("FMATERIALGROUP") != null)
                            {
                                MaterialGroup = this.View.Model.GetValue("FMATERIALGROUP") as DynamicObject;
                                // Single quotes are doubled so the group number can sit inside an
                                // SQL string literal. For example, A'1 becomes A''1.
                                projectGroupID = MaterialGroup["NUMBER"].ToString().Replace("'", "''");
                            }
                            if (this.View.Model.GetValue("FENDGROUP") != null)
                            {
                                MaterialGroup = this.View.Model.GetValue("FENDGROUP") as DynamicObject;
                                endGroupID = MaterialGroup["NUMBER"].ToString().Replace("'", "''");
                            }
                            // The group bounds choose the clause: only a start gives >=, only an
                            // end gives <=, both give an inclusive BETWEEN, and neither adds no
                            // group clause. The comparison is on the text of `FNUMBER`, not on
                            // numbers.
                            if (projectGroupID != "" && endGroupID == "")
                            {
                                filter = filter + " AND " + $" FMaterialGroup IN (SELECT FID FROM T_BD_MATERIALGROUP WHERE FNUMBER>='{projectGroupID}')";
                            }
                            else if (projectGroupID == "" && endGroupID != "")
                            {
                                filter = filter + " AND " + $" FMaterialGroup IN (SELECT FID FROM T_BD_MATERIALGROUP WHERE FNUMBER<='{endGroupID}')";
                            }
                            else if (projectGroupID != "" && endGroupID != "")
                            {
                                filter = filter + " AND " + $" FMaterialGroup IN (SELECT FID FROM T_BD_MATERIALGROUP WHERE FNUMBER BETWEEN '{projectGroupID}' AND '{endGroupID}')";
                            }
                            break;

                        }

                    }
                case "FOUTSTOCKLINE":
                    {
                        // Here only a null pick organization stops the lookup, unlike the
                        // `IsNullOrEmpty` test used for materials.
                        var SalesOrgObj = this.View.Model.GetValue("FPickOrgId");
                        if (SalesOrgObj == null)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000488", SubSystemType.BASE, new object[0]), MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        //可选的直送路线：组织为拣货组织，已审核且未禁用
                        long fid = Convert.ToInt64(((DynamicObject)SalesOrgObj).GetDynamicValue("ID", 0L));
                        string sql = $"SELECT FID FROM t_SCMS_DistributeRoute WHERE FDistributeOrgId = {fid} and FDocumentStatus = 'C' AND FForbidStatus  = 'A' ";
                        DynamicObjectCollection pickObject = DBUtils.ExecuteDynamicObject(this.Context, sql);
                        if (pickObject.Count > 0)
                        {
                            // The route ids found become an IN list. For example, routes 11 and 12
                            // give " fid IN (11,12)".
                            filter += $" fid IN ({string.Join(",", pickObject.Select(p => p.GetDynamicValue("FID", 0L)).ToList())})";
                        }
                        else
                        {
                            // With no matching routes, the always-false condition empties the
                            // lookup instead of leaving it unfiltered.
                            filter += " 1 = 0 ";
                        }
                        break;
                    }
                case "FORGIDMUL":
                    // The store lookup uses the user and route intersection from
                    // `GetValidOrgList`.
                    this.GetValidOrgList(ref filter);
                    break;
            }

            // Any clause built above is ANDed onto the lookup's existing filter, or replaces it
            // when that filter is empty.
            if (!string.IsNullOrEmpty(filter))
            {
                if (string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    e.ListFilterParameter.Filter = filter;
                    return;
                }
                var listFilterParameter = e.ListFilterParameter;
                listFilterParameter.Filter = listFilterParameter.Filter + " AND " + filter;
            }
        }

        /// <summary>
        /// BeforeSetItemValueByNumber
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(
            BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // This is the typed-number path. Material and material-group fields are limited only
            // to the pick organization's use organization; the group-number range is not applied
            // here.
            if (e.BaseDataField is BaseDataField)
            {
                var filter = string.Empty;
                object SalesOrg;
                switch (e.BaseDataFieldKey.ToUpperInvariant())
                {
                    case "FBEGINMATERIALID":
                    case "FENDMATERIALID":
                    case "FMATERIALGROUP":
                    case "FENDGROUP":
                        SalesOrg = this.Model.GetValue("FPickOrgId");
                        if (ObjectUtils.IsNullOrEmpty(SalesOrg))
                        {
                            this.View.ShowMessage("请先选择拣货组织！", MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            filter = $" FUSEORGID IN ({((DynamicObject)SalesOrg).GetDynamicValue("Id", 0L)}) ";
                        }
                        break;
                    case "FOUTSTOCKLINE":
                        var SalesOrgObj = this.View.Model.GetValue("FPickOrgId");
                        if (SalesOrgObj == null)
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("请先选择库存组织！", "016054000000488", SubSystemType.BASE, new object[0]), MessageBoxType.Advise);
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            //可选的直送路线：组织为拣货组织
                            long fid = Convert.ToInt64(((DynamicObject)SalesOrgObj).GetDynamicValue("ID", 0L));
                            // On this path, every route of the pick organization qualifies, with
                            // no document-status or forbid-status condition.
                            string sql = $"SELECT FID FROM t_SCMS_DistributeRoute WHERE FDistributeOrgId = {fid}  ";
                            DynamicObjectCollection pickObject = DBUtils.ExecuteDynamicObject(this.Context, sql);
                            if (pickObject.Count > 0)
                            {
                                filter += $" fid IN ({string.Join(",", pickObject.Select(p => p.GetDynamicValue("FID", 0L)).ToList())})";
                            }
                            else
                            {
                                filter += "  1 = 0 ";
                            }
                        }
                        break;
                    case "FORGIDMUL":
                        {
                            this.GetValidOrgList(ref filter);
                            break;
                        }
                }
                // The whitespace test means an existing filter of spaces only is replaced rather
                // than joined.
                if (!string.IsNullOrWhiteSpace(filter))
                {
                    if (string.IsNullOrWhiteSpace(e.Filter))
                    {
                        e.Filter = filter;
                        return;
                    }
                    e.Filter = e.Filter + " AND " + filter;
                }
            }
        }


        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            string key;
            if ((key = e.Key.ToUpperInvariant()) != null)
            {
                if (!(key == "FBTNOK"))
                {
                    return;
                }
                var errInfo = string.Empty;
                // Only the OK button is validated; a failure shows the messages under the report
                // title and cancels the button event.
                if (!OkValidate(out errInfo))
                {
                    this.View.ShowMessage(errInfo, Kingdee.BOS.Core.DynamicForm.MessageBoxOptions.OK, ResManager.LoadKDString("配送拣货单", "016054000000489", SubSystemType.BASE, new object[0]), MessageBoxType.Advise);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// 校验数据
        /// </summary>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool OkValidate(out string errMsg)
        {
            var bOK = true;
            StringBuilder errInfo = new StringBuilder();
            //核查日期
            DateTime BeginDate = DateTime.Now;
            // An empty begin or end date falls back to `DateTime.Now`, which includes the current
            // time, so an empty end date still passes when the begin date is any earlier moment
            // today.
            if ((this.View.Model.GetValue("FBeginDate") != null) && (this.View.Model.GetValue("FBeginDate").ToString().Trim().Length > 0))
                BeginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            DateTime EndDate = DateTime.Now;
            if ((this.View.Model.GetValue("FEndDate") != null) && (this.View.Model.GetValue("FEndDate").ToString().Trim().Length > 0))
                EndDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            //时间比较
            if (System.DateTime.Compare(BeginDate, EndDate) > 0)
            {
                errInfo.AppendLine(ResManager.LoadKDString("截止日期必须大于等于起始日期。", "016054000000429", SubSystemType.BASE, new object[0]));
                bOK = false;
            }
            // The message is empty when the dates are in order.
            errMsg = errInfo.ToString();
            return bOK;
        }

        /// <summary>
        /// Builds the store filter: the user's organizations, narrowed to the routes' organizations
        /// when routes are chosen. OutStockLine is assumed non-null. If the intersection is empty,
        /// the filter becomes 1 = 0 and no store is offered.
        /// </summary>
        private void GetValidOrgList(ref string Filter)
        {
            List<long> outOrgId = new List<long>();
            // `FOutStockLine` holds the chosen routes; each entry's `OutStockLine_Id` is the
            // route's id.
            var OutStockLine = this.Model.GetValue("FOutStockLine") as DynamicObjectCollection;
            if (OutStockLine.Count > 0)
            {
                List<long> entryPKIds = OutStockLine.Select(p => p.GetDynamicValue("OutStockLine_Id", 0L)).ToList();
                if (entryPKIds.Count > 0)
                {
                    // The shared service maps the chosen route ids to their organization ids.
                    outOrgId = CommonServiceHelper.GetOutStockLineOrgId(this.Context, entryPKIds);

                }
            }
            List<long> OrgIdMul = this.GetOrganizationID();
            if (outOrgId.Count > 0)
            {
                // Stores must belong both to the user and to the chosen routes. For example, user
                // organizations {1,2,3} and route organizations {2,4} leave {2}. With no routes
                // chosen, `outOrgId` stays empty and the user's list is used unchanged.
                OrgIdMul = OrgIdMul.Intersect(outOrgId).ToList();
            }

            // For example, {2,5} gives " FORGID IN (2,5)". An empty user list also ends in the
            // always-false condition.
            Filter = OrgIdMul.Count > 0 ? $" FORGID IN ({string.Join(",", OrgIdMul)})" : " 1 = 0 ";
        }
    }

}
