/*
 * Restricts which source rows a push may pick when the source is a production order (PRD_MO) or a
 * prepared-material bill (PRD_PREPAREMTRL). The source form ID is resolved once from the selected
 * rows and then cached. OnPrepareProperty loads extra source fields, and OnInSelectedRow builds
 * the selected-row SQL from an outstanding-quantity rule plus an EXISTS status subquery.
 * OnParseFilterOptions adds the quantity rule, target header values and the status subquery to the
 * list filter. Keys kept in LstKeyId go into a scope temp table before source data is read, and
 * the table named by strTempTableName is deleted after conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.MFG.EntityHelper;
using IxbeNo.MFG.App.ConvertPlugIn;
using IxbeNo.MFG.App;
using IxbeNo.Core.MFG.EntityHelper.ConvertStrategies;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn
{
    public class MO2AskGoods : BaseBillConvertServicePlugIn
    {
        /// <summary>
        /// 源单业务类型
        /// </summary>
        private string SourceFormId { get; set; }

        /// <summary>
        /// Each access calls GetTmpDefaultTableName again; the subquery joins and the deletion in
        /// AfterConvert all go through this property.
        /// </summary>
        private string strTempTableName
        {
            get
            {
                return AppServiceContext.DbUtils.GetTmpDefaultTableName(Context, false);
            }
        }
        /// <summary>
        /// Null until OnInSelectedRow handles a push with a selection; OnBeforeGetSourceData skips
        /// the temp table while it is null or empty.
        /// </summary>
        private List<long> LstKeyId { get; set; }
        private bool IsPushMoBill(IEnumerable<ListSelectedRow> selectedRows)
        {
            if (selectedRows != null)
            {
                // The source form ID is cached on the first call, so later calls ignore their
                // rows; with null rows and no cached value the result is false.
                if (SourceFormId == null || SourceFormId.Length <= 0)
                    SourceFormId = GetSourceBillType(selectedRows);
            }
            return "PRD_MO".Equals(SourceFormId);
        }

        protected override void OnPrepareProperty(ConvertContext e)
        {
            base.OnPrepareProperty(e);
            // Both checks share the cached source form ID, so at most one branch applies.
            if (IsPushPrepareMtrlBill(e.SelectedRows))
            {
                e.FieldKeys.Add("FBaseStockReadyQtySub");
                e.FieldKeys.Add("FStockReadyQtySub");

                e.FieldKeys.Add("FPPBomEntryId");
                e.FieldKeys.Add("FBillNo");
                e.FieldKeys.Add("FID");
            }
            else if (IsPushMoBill(e.SelectedRows))
            {
                e.FieldKeys.Add("FBillNo");
                e.FieldKeys.Add("FDocumentStatus");
                e.FieldKeys.Add("FCANCELSTATUS");
                e.FieldKeys.Add("FIsSuspend");
                e.FieldKeys.Add("FStatus");
            }

        }

        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            IEnumerable<ListSelectedRow> selectedRows = e.SelectedRows;
            // Only pushes with at least one selected row are filtered.
            if (selectedRows == null || selectedRows.Count() <= 0 || !base.IsPush) return;
            if (IsPushMoBill(selectedRows))
            {
                string tempInSelectedRowsSql;

                // A row is kept while quantity is still outstanding. Must 10, picked 8, good
                // return 1 and defect return 0 give 3 > 0, so the row stays; picked 10 with no
                // returns gives 0 and drops it.
                tempInSelectedRowsSql = " FMustQty>0 AND (FMustQty - FSelPickedQty + FGoodReturnQty  +  FINCDefectReturnQty) > 0  ";

                bool @bool;
                List<long> lstKeys;
                // The returned flag is passed as isEntryId, which decides whether the temp table
                // joins on entry ID or on header FID.
                @bool = base.GetSelectRowsKeyList(selectedRows, out lstKeys);
                LstKeyId = lstKeys;

                if (lstKeys.Count > 0)
                {
                    tempInSelectedRowsSql = SqlAppendAnd(tempInSelectedRowsSql,
                                                          GetMoEntityFilterSql(@bool, lstKeys));
                }
                else
                {
                    // With no keys the filter becomes 1 = 0, so no row is selected.
                    tempInSelectedRowsSql += " and 1 = 0 ";
                }

                e.InSelectedRowsSQL = tempInSelectedRowsSql;
            }
            else if (IsPushPrepareMtrlBill(selectedRows))
            {
                string tempInSelectedRowsSql;
                tempInSelectedRowsSql = " FMUSTQTY > 0 AND (FMUSTQTY - FPICKEDQTY) > 0  ";
                var lstKeyId = new List<long>();
                base.GetSelectRowsKeyList(selectedRows, out lstKeyId);
                // The list is cleared once and then holds every selected row's bill key.
                lstKeyId.Clear();
                // Each key is a selected row's primary key value, which is matched against M.FID
                // in the prepared-material subquery.
                selectedRows.ToList().ForEach(o =>
                {
                    lstKeyId.Add(Convert.ToInt64(o.PrimaryKeyValue));
                });
                LstKeyId = lstKeyId;


                if (LstKeyId.Count > 0)
                {
                    tempInSelectedRowsSql = SqlAppendAnd(tempInSelectedRowsSql,
                                                          GetPrepareMatrlEntityFilterSql(LstKeyId));
                }
                else
                {
                    // Unlike the production order branch, having no keys leaves only the quantity
                    // rule in force.
                    tempInSelectedRowsSql += " and 1 = 1";
                }

                e.InSelectedRowsSQL = tempInSelectedRowsSql;
            }
        }

        public override void OnParseFilterOptions(ParseFilterOptionsEventArgs e)
        {
            base.OnParseFilterOptions(e);

            //生产订单不缺料相当于已全部领料 需要限制这种情况
            //相当于(FMustQty - FSelPickedQty + FGoodReturnQty  +  FINCDefectReturnQty) > 0          
            string tempFilterOptionsSQL = string.Format(
                                    " {0}>0 AND ({0} - {1} + {2}  +  {3}) > 0 ",
                                    "FMustQty", "FSelPickedQty",
                                        "FGoodReturnQty", "FINCDefectReturnQty");

            //根据主单条件增加过滤
            long stockId = e.TargetData.GetDynamicObjectItemValue<long>("StockId_Id", 0);
            long wshopId = e.TargetData.GetDynamicObjectItemValue<long>("WorkShopId_Id", 0);
            long prdOrgId = e.TargetData.GetDynamicObjectItemValue<long>("PrdOrgId_Id", 0);
            if (stockId > 0)
            {
                // A row with no stock (0) passes as well; stock 100 gives and FStockID IN(0, 100).
                tempFilterOptionsSQL += string.Format(" and {0} IN(0, {1}) ", "FStockID", stockId);
            }
            if (wshopId > 0)
            {
                tempFilterOptionsSQL += string.Format(" and {0} = {1} ", "FWorkshopID", wshopId);
            }
            if (prdOrgId > 0)
            {
                tempFilterOptionsSQL += string.Format(" and {0} = {1} ", "FEntrustPickOrgId", prdOrgId);
            }
            //限制分录状态
            tempFilterOptionsSQL = base.SqlAppendAnd(tempFilterOptionsSQL, GetMoEntityFilterSql());

            // This filter is applied whatever the source form is, and its status subquery has no
            // temp table join because no keys are passed.
            e.FilterOptionsSQL = SqlAppendAnd(e.FilterOptionsSQL, tempFilterOptionsSQL);
        }

        /// <summary>
        /// 生产订单可选行分录状态过滤
        /// 起作用范围：字段设置的缺省过滤系统参数 + 选单列表选中行
        /// </summary>
        /// <param name="lstKeyId">选中的生产订单主/子表ID</param>
        /// <param name="isEntryId">true=子表FEntryId;false=主表FID</param>
        /// <returns>过滤条件</returns>
        private string GetMoEntityFilterSql(bool isEntryId = true, List<long> lstKeyId = null)
        {
            // Builds an EXISTS predicate correlated to the outer row by FMOEntryID; the join to
            // the selection table is added only when keys are given.
            var mosql = " SELECT V1.FENTRYID FROM T_PRD_MO M "
                        + " JOIN T_PRD_MOENTRY V1 ON M.FID=V1.FID "
                        + " JOIN T_PRD_MOENTRY_A V2 ON V1.FENTRYID = V2.FENTRYID";
            if (lstKeyId != null && lstKeyId.Count() > 0)
            {
                mosql += string.Format(" JOIN {0} t ON t.fid = {1} ",
                    strTempTableName, isEntryId ? "V1.FENTRYID" : "M.FID");
            }
            // The constants fill the placeholders in order: product type 1, document status C,
            // cancel status A, suspend flag 0, and status in 3, 5 or 4.
            mosql += string.Format(" WHERE {0} = V1.FENTRYID AND V1.FPRODUCTTYPE = {1} "
                                     + "                  AND M.FDOCUMENTSTATUS = '{2}' "
                                     + "                  AND M.FCANCELSTATUS='{3}' "
                                     + "                  AND V1.FISSUSPEND = '{4}' "
                                     + "                  AND V2.FSTATUS IN ('{5}','{6}','{7}') ",
                    "FMOEntryID", 1,
                     'C', 'A', 0, 3, 5, 4);

            return string.Format(" EXISTS ({0})", mosql);
        }
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
        }
        public override void OnBeforeGetSourceData(BeforeGetSourceDataEventArgs e)
        {
            base.OnBeforeGetSourceData(e);
            if (LstKeyId != null && LstKeyId.Count > 0)
            {

                // Keys go into a scope temp table before source data is read; with no keys nothing
                // is created here.
                AppServiceContext.DbUtils.CreateScopeTempTableForIndex(Context, LstKeyId.ToArray());
            }
        }
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            // The temp table is deleted after each conversion whose table name is not blank.
            if (!string.IsNullOrWhiteSpace(strTempTableName))
            {
                AppServiceContext.DBService.DeleteTemporaryTableName(Context, strTempTableName);
            }
        }
        private string GetPrepareMatrlEntityFilterSql(List<long> lstKeyId = null)
        {
            // The outer FEntity_FENTRYID must match V1.FPPBOMENTRYID. The left join keeps only
            // bills whose number has no PP pick data row, and the bill must also have status C,
            // business type 1 or 2, and a base ready quantity above 0.
            var mosql = " SELECT V1.FENTRYID FROM T_PRD_PREPAREMTRLPPBOMENTRY V1  INNER JOIN T_PRD_PREPAREMTRL M"
                        + " ON M.FID=V1.FID "
                        + " LEFT JOIN T_PRD_PICKMTRLDATA_A"
                        + " PP ON M.FBILLNO =PP.FPMBILLNO ";
            if (lstKeyId != null && lstKeyId.Count() > 0)
            {
                mosql += string.Format(" JOIN {0} T ON T.FID = {1} ",
                    strTempTableName, "M.FID");
            }
            mosql += string.Format(" WHERE {0} = V1.FPPBOMENTRYID "
                                     + " AND V1.FBASESTOCKREADYQTY >0 "
                                     + " AND M.FDOCUMENTSTATUS='C' AND M.FBUSINESSTYPE IN('1', '2') "
                                     + " AND (PP.FID IS NULL OR PP.FID<=0) ",
                    string.Format("{0}_{1}", "FEntity",
                    "FENTRYID"));
            return string.Format(" EXISTS ({0})", mosql);
        }
        private bool IsPushPrepareMtrlBill(IEnumerable<ListSelectedRow> selectedRows)
        {
            if (selectedRows != null)
            {
                if (SourceFormId == null || SourceFormId.Length <= 0)
                    SourceFormId = GetSourceBillType(selectedRows);
            }
            return "PRD_PREPAREMTRL".Equals(SourceFormId);
        }
    }
}
