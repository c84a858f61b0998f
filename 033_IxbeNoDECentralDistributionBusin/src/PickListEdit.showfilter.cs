/*
 * Opens a picking session in one of two ways. showFilterForm shows the modal filter dialog and, on
 * return, resets the session, builds the WHERE clause, loads the temp tables, rebuilds the store
 * columns and fills the header. ShowRecentPickData instead restores stores, source bills, header
 * values and the show table from a saved pick header and its detail rows. Both finish with
 * SetEntityValue, which loads page 1, counts pages and clears isOnload, so that later edits are
 * tracked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    public partial class PickListEdit : AbstractDynamicFormPlugIn
    {
        #region 拣货单条件填写界面
        /// <summary>
        /// 加载最近一次未完成的拣货数据
        /// </summary>
        /// <param name="recentPickFid"></param>
        private void ShowRecentPickData(int recentPickFid)
        {
            // Restores stores and routes from the saved detail rows, joining routes of the saved
            // picking organisation and ordering by route and sequence. It returns without loading
            // anything when the header has no rows, no stores or no stored source bill ids.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(string.Format(@"/*dialect*/SELECT DISTINCT TKP.FPickOrgId,FORGID,FORGNAME,ISNULL(TSDR.FNAME,'0') OutStockLine,TSDR.seq,FDateScope,FDateType,FCategoryScope,FMaterialScope
                        FROM T_JALMEREN_PickList TKP
                        INNER JOIN T_JALMEREN_PickListDetail TKPD ON TKPD.FID = TKP.FID
                        LEFT JOIN (SELECT TSDR.fid,FDISTRIBUTEORGID,fshopID,FNAME,min(fseq) seq 
                        FROM t_SCMS_DistributeRoute TSDR 
                        LEFT JOIN t_SCMS_DistributeRoute_L TSDR_L ON TSDR.FID = TSDR_L.FID AND TSDR_L.FLOCALEID = {1}
                        LEFT JOIN t_SCMS_DistributeRouteEntity TSDRE ON TSDR.FID = TSDRE.FID AND CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) >= FValidDate and CONVERT(DATETIME,CONVERT(varchar(100), GETDATE(), 23)) <= FInValidDate
                        WHERE TSDR.FDocumentStatus = 'C' AND TSDR.FForbidStatus  = 'A' 
                        group by TSDR.fid,FDISTRIBUTEORGID,fshopID,FNAME) TSDR ON TSDR.FShopId = TKPD.FORGID AND TSDR.FDISTRIBUTEORGID = TKP.FPickOrgId 
                        where TKP.FID = {0} 
                        order by OutStockLine,TSDR.seq",recentPickFid,Context.UserLocale.LCID.ToString()));

            DynamicObjectCollection dyColl = DBUtils.ExecuteDynamicObject(Context, strSql.ToString());
            if (dyColl.Count == 0)
            {
                return;
            }
            dicOrgName_OrgId = dyColl.GroupBy(x => x.GetDynamicValue<string>("FORGNAME")).ToDictionary(g => g.Key, g => g.First().GetDynamicValue<long>("FORGID"));
            dicOrgName_Line = dyColl.GroupBy(x => x.GetDynamicValue<string>("FORGNAME")).ToDictionary(g => g.Key, g => g.First().GetDynamicValue<string>("OutStockLine"));
            listOrgName = dicOrgName_OrgId.Keys.ToList();
            if (dicOrgName_OrgId.Keys.Count ==0)
            {
                return;
            }
            string sqlFid = $@"SELECT FSourceBillFids FROM T_JALMEREN_PickList where FID = {recentPickFid} ";
            string FID = DBUtils.ExecuteScalar(Context, sqlFid,"");
            if (FID == "")
            {
                return;
            }

            listFid = FID.Split(',').ToList();
            // Saves made after resuming replace this header instead of creating a new one.
            pickListFid = recentPickFid;
            // Store columns must exist before CreateShowTable and the header fields are filled,
            // since all of them follow listOrgName.
            ReBuildFields();

            PickOrgId = dyColl.First().GetDynamicValue<string>("FPickOrgId");
            View.Model.SetValue("FPicKOrgId", PickOrgId);
            View.Model.SetValue("FOrgScope", string.Join(",", listOrgName));
            View.Model.SetValue("FDateScope", dyColl.First().GetDynamicValue<string>("FDateScope"));
            View.Model.SetValue("FDateType", dyColl.First().GetDynamicValue<string>("FDateType"));
            View.Model.SetValue("FCategoryScope", dyColl.First().GetDynamicValue<string>("FCategoryScope"));
            View.Model.SetValue("FMaterialScope", dyColl.First().GetDynamicValue<string>("FMaterialScope"));
            // Only the show table is needed, because quantities come straight from the saved
            // detail rather than from the source bills.
            CreateShowTable();
            InsertRecentPickListData(recentPickFid);

            sortString = "FMATERIALNO, FStockNO";
            View.Model.SetValue("FPageRowNum", pageRowNum);
            SetEntityValue();
        }

        /// <summary>
        /// 从历史单插入
        /// </summary>
        /// <param name="recentPickFid"></param>
        private void InsertRecentPickListData(int recentPickFid)
        {
            // Pivots the saved detail back into one column per store, in listOrgName order. The
            // other columns are equal across a show row's store entries, so the rows collapse: (W,
            // M, store A, 3) and (W, M, store B, 0) become one row with columns 3 and 0. Stores
            // without a value become 0.
            StringBuilder fields = new StringBuilder();
            StringBuilder body = new StringBuilder();
            StringBuilder showfields = new StringBuilder();
            for (int i = 0; i < listOrgName.Count; i++)
            {
                fields.AppendFormat(" ,FOrgQty{0}", i);
                body.AppendFormat(",ISNULL([{0}],0)", listOrgName[i].Replace("]", "]]"));
                showfields.AppendFormat(",[{0}]", listOrgName[i].Replace("]", "]]"));
            }

            string sql = $@"/*dialect*/INSERT INTO {tmpShowTbl}
            (FStockId,FStockNO,FStockNAME,
            FMaterialId,FmasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALGROUPID,FMATERIALGROUPNAME,
            FSTOREUNITID,FSTOREUNITNAME,FInStockQty,FSumQty{fields})
            SELECT FStockId,FStockNo,FStockName,         
	        FMaterialId,FMasterId,FMATERIALNO,FMATERIALNAME,FMATERIALMODEL,FMATERIALGROUPID,FMATERIALGROUPNAME,
            FSTOREUNITID,FStoreUnitName,FInstockQty,FSumQty{body}
            FROM(
            SELECT TKPD.FOrgName,TKPD.FStockId,TBS.FNUMBER FStockNo,TBS_L.FNAME FStockName,             
	        TBM.FMaterialId,TBM.FMasterId,TBM.FNUMBER FMATERIALNO,TBM_L.FNAME FMATERIALNAME,TBM_L.FSPECIFICATION FMATERIALMODEL,TMC.FID FMATERIALGROUPID,TMC_L.FName FMATERIALGROUPNAME,
            TKPD.FSTOREUNITID,TBU_L.FNAME FStoreUnitName,TKPD.FInstockQty,TKPD.FSumQty,FOrgQty
            FROM T_JALMEREN_PickList TKP
            INNER JOIN T_JALMEREN_PickListDetail TKPD ON TKPD.FID = TKP.FID
            LEFT JOIN t_BD_Stock TBS ON TBS.FSTOCKID = TKPD.FSTOCKID 
            LEFT JOIN t_BD_Stock_L TBS_L ON TBS_L.FSTOCKID = TKPD.FSTOCKID AND TBS_L.FLOCALEID = {Context.UserLocale.LCID.ToString()}
            INNER JOIN T_BD_MATERIAL TBM ON TBM.FMATERIALID = TKPD.FMATERIALID 
            INNER JOIN T_BD_MATERIAL_L TBM_L ON TBM_L.FMATERIALID = TBM.FMATERIALID AND TBM_L.FLOCALEID = {Context.UserLocale.LCID.ToString()}
            INNER JOIN t_BD_MaterialBase TBMB ON TBM.FMATERIALID= TBMB.FMATERIALID
            INNER JOIN T_BD_MATERIALGROUP TMC ON TBM.FMATERIALGROUP = TMC.FID
            INNER JOIN T_BD_MATERIALGROUP_L TMC_L ON TMC.FID = TMC_L.FID  AND TMC_L.FLOCALEID = {Context.UserLocale.LCID.ToString()}
            INNER JOIN T_BD_UNIT_L TBU_L ON TBU_L.FUNITID = TKPD.FSTOREUNITID AND TBU_L.FLOCALEID = {Context.UserLocale.LCID.ToString()}
            where TKP.FID = {recentPickFid}) ST
            PIVOT(SUM(FOrgQty) FOR FOrgName IN({showfields.ToString().TrimStart(',')})) AS T ;";
            //执行所有Sql语句
            DBUtils.Execute(Context, sql);
        }

        /// <summary>
        /// 根据门店重新生成字段
        /// </summary>
        private void ReBuildFields()
        {
            // Removes fields from the end down to constFieldCount, so the indices of the fields
            // still to be removed do not shift, and removes each field's appearance as well.
            Entity entity = _currInfo.GetEntity("FEntity");
            _currLayout.GetEntityAppearance("FEntity");
            int fieldsCount = entity.Fields.Count;
            for (int j = fieldsCount - 1; j >= this.constFieldCount; j--)
            {
                Field localF = entity.Fields[j];
                _currInfo.Remove(localF);
                Appearance appearance = _currLayout.GetAppearance(localF.Key);
                _currLayout.Remove(appearance);
            }

            for (int j = 0; j < listOrgName.Count(); j++)
            {
                var orgName = listOrgName[j];
                #region 指数字段
                // Each store column is keyed FOrgQty{j} and named after the store, the name
                // DataChanged uses to find the org id; its precision follows the row's FUnitID.
                QtyField pFQM = new QtyField();
                pFQM.ConditionType = "1";
                pFQM.FieldScale = 8;
                pFQM.FieldPrecision = 13;
                pFQM.Key = "FOrgQty" + j;
                pFQM.Name = new LocaleValue(orgName);
                pFQM.PropertyName = pFQM.Key;
                pFQM.EntityKey = "FEntity";
                pFQM.Entity = entity;
                pFQM.ElementType = 22;
                pFQM.ControlFieldKey = "FUnitID";
                pFQM.DisplayByReallyPrecision = true;
                pFQM.FireUpdateEvent = 1;
                _currInfo.Add(pFQM);
                #endregion

                #region 外观
                QtyFieldAppearance pFQMdc = new QtyFieldAppearance();
                pFQMdc.Key = pFQM.Key;
                pFQMdc.Caption = pFQM.Name;
                // The caption becomes "route&store" when the store has a route.
                if (dicOrgName_Line[orgName] != "0")
                {
                    pFQMdc.Caption = new LocaleValue(dicOrgName_Line[orgName] + "&" + orgName);
                }
                pFQMdc.EntityKey = pFQM.EntityKey;
                pFQMdc.Width = new LocaleValue("100");
                pFQMdc.LabelWidth = new LocaleValue("80");
                pFQMdc.Tabindex = constFieldCount + j - 1;
                pFQMdc.Field = pFQM;
                _currLayout.Add(pFQMdc);
                #endregion
            }

            // The grid is rebuilt from the changed layout, and the data type is regenerated so
            // that CreateNewData builds rows with the new properties.
            var entry = View.GetControl<EntryGrid>("FEntity");
            entry.SetAllowLayoutSetting(false);
            EntityAppearance ptahEntry = _currLayout.GetEntityAppearance("FEntity");
            entry.CreateDyanmicList(ptahEntry);

            _currInfo.GetDynamicObjectType(true);

            Model.CreateNewData();//清理数据源
        }

        /// <summary>
        /// 设置表头值
        /// </summary>
        /// <param name="filter">过滤条件</param>
        private void SetHeadValue(FilterParameter filter)
        {
            // Fills the header only when stores were found. The date scope is "begin~end"; with
            // only an end date it reads "~end".
            string Date = string.Empty;
            DynamicObject customFilter = filter.CustomFilter;
            string sOrg = string.Empty;
            if (listOrgName.Count > 0)
            {
                sOrg = string.Format("{0}", string.Join(";", listOrgName));
                if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "BeginDate")))
                {
                    Date = dtBeginDate.ToString();
                }
                if (!string.IsNullOrWhiteSpace(GetDataByKey(customFilter, "EndDate")))
                {
                    Date = string.Format("{0}~{1}", Date, dtEndDate.ToString());
                }

                View.Model.SetValue("FPicKOrgId", PickOrgId);
                View.Model.SetValue("FOrgScope", sOrg);
                View.Model.SetValue("FDateType", DateTypeName);
                View.Model.SetValue("FDateScope", Date);
                View.Model.SetValue("FMaterialScope", GetTitleScrope((DynamicObject)customFilter["BeginMaterialId"], (DynamicObject)customFilter["EndMaterialId"]));
                View.Model.SetValue("FCategoryScope", GetTitleScrope((DynamicObject)customFilter["MaterialGroup"], (DynamicObject)customFilter["EndGroup"]));
            }
        }


        /// <summary>
        /// 刷新实体
        /// </summary>
        private void SetEntityValue()
        {
            SetRptData(1);
            string sql = $@"select Count(*) from {tmpShowTbl}";
            // Divides as decimals so the ceiling applies: 60 rows at 25 per page gives 2.4, which
            // rounds up to 3 pages.
            decimal pageRow = DBUtils.ExecuteScalar(Context, sql, new decimal(0));
            pageCount = Convert.ToInt16(Math.Ceiling(pageRow / pageRowNum));
            View.Model.SetValue("FCurrentPage", 1);
            View.Model.SetValue("FPageCount", pageCount);
            View.GetControl("FFirstPage").Enabled = false;
            View.GetControl("FPreviousPage").Enabled = false;
            if (pageRow <= pageRowNum)
            {
                View.GetControl("FNextPage").Enabled = false;
                View.GetControl("FLastPage").Enabled = false;
            }
            else
            {
                View.GetControl("FNextPage").Enabled = true;
                View.GetControl("FLastPage").Enabled = true;
            }
            // From here on, store edits and page-size changes are handled by DataChanged.
            isOnload = false;
        }


        /// <summary>
        /// 显示拣货单参数界面
        /// </summary>
        private void showFilterForm()
        {
            // Set before the dialog opens, so field changes during reload are not taken as edits;
            // the branch with no data leaves it set.
            isOnload = true;//调用表单窗口
            //设置接收参数和要打开单据信息
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "JALMEREN_PickListRptFilter";//显示主界面
            showParameter.OpenStyle.ShowType = ShowType.Modal;
            showParameter.PageId = SequentialGuid.NewGuid().ToString();//必须指定,返回单据才可以关闭
            showParameter.ParentPageId = View.PageId;
            //返回单据时,刷新主界面
            View.ShowForm(showParameter, result =>
            {
                // A null return (dialog closed without a result) leaves the current session as it
                // is.
                if (result.ReturnData != null)
                {
                    finishPick = false;
                    pickListFid = 0;
                    // A new filter starts a fresh, unsaved session, and the previous temp tables
                    // are released first.
                    if (tmpShowTbl != string.Empty)
                    {
                        DropTmpTbl();
                    }

                    FilterParameter filter = result.ReturnData as FilterParameter;
                    string strWhere = GetWhere(filter);


                    // GetWhere must run first because it sets PickOrgId, sbWhereStock and
                    // sortString, which GetRptDataSql and paging read.
                    var haveData = GetRptDataSql(strWhere);
                    if (haveData)
                    {
                        ReBuildFields();
                        // Set while isOnload is still true, so DataChanged does not rebuild the
                        // page twice.
                        View.Model.SetValue("FPageRowNum", pageRowNum);
                        SetHeadValue(filter);
                        SetEntityValue();
                        View.GetMainBarItem("tbSave").Enabled = true;
                        View.GetMainBarItem("tbPickFinish").Enabled = true;
                        View.GetMainBarItem("tbCreateOutStockBill").Enabled = false;
                    }
                    else
                    {
                        View.Model.DeleteEntryData("FEntity");
                        View.GetMainBarItem("tbCreateOutStockBill").Enabled = false;
                        View.ShowNotificationMessage("按当前条件，没有有效数据！", "", MessageBoxType.Advise);
                    }
                }
            });
        }
        #endregion
    }
}
