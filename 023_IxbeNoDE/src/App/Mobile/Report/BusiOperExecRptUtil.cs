using System;
using System.Text;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.Mobile.Report
{
    /// <summary>
    /// 营销政策执行情统计Util
    /// </summary>
    public static class BusiOperExecRptUtil
    {
        #region 买赠方案、限购方案、预售方案、折扣方案
        /// <summary>
        /// 买赠方案、限购方案、预售方案、折扣方案
        /// </summary>
        /// <param name="sbSQL">返回SQL语句</param>
        /// <param name="schemeTypeName">方案类型</param>
        /// <param name="tableEntry">方案单据体表</param>
        /// <param name="tableHead">方案单据表头</param>
        /// <param name="tableHeadL">方案单据表头_L</param>
        /// <param name="schemeType">方案类型 1买赠方案  2套餐方案  3 限购方案  4预售方案  5 折扣方案</param>
        /// <param name="schemeId">方案ID</param>
        public static void SchemeAppendSQL(this StringBuilder sbSQL, String schemeTypeName, String tableEntry, String tableHead, String tableHeadL, String lcid, Int32 schemeType, Int32 schemeId)
        {
            // One row per scheme entry. Sales are summed from order lines on orders with document
            // status 'C', cancel status 'A' and pay state not '2', leaving out gift lines
            // (FISPRESENT '0'). Only discount rows whose scheme type matches the code in {5} are
            // counted. They are matched by entry id and material master id, so any material
            // version with the same master counts. Sold base-unit quantity is turned into the
            // entry's sale unit as qty*denominator/numerator. For example, 24 base units with
            // numerator 12 and denominator 1 gives 2. Remaining quantity is floored at 0: total 10
            // with 12 sold gives 0. ISNULL turns a missing total or no sales into 0.
            sbSQL.AppendLine(String.Format(
                @"SELECT {0} FSchemeType,T.FNUMBER FSchemeNumber,TL.FNAME FSchemeName,M.FNUMBER FMaterialNumber,ML.FNAME FMaterialName,'' FSetMeal 
                                    ,ISNULL(TE.FTOTALSALEQTY,0) FTotalQty
                                    ,ISNULL(A.FSaleQty,0)*TBUC.FCONVERTDENOMINATOR/TBUC.FCONVERTNUMERATOR FSaleQty
                                    ,CASE WHEN ISNULL(TE.FTOTALSALEQTY,0)-(ISNULL(A.FSaleQty,0)*TBUC.FCONVERTDENOMINATOR/TBUC.FCONVERTNUMERATOR)<0 THEN 0 ELSE ISNULL(TE.FTOTALSALEQTY,0)-(ISNULL(A.FSaleQty,0)*TBUC.FCONVERTDENOMINATOR/TBUC.FCONVERTNUMERATOR) END FSurplusQty 
                                        FROM {1} TE 
                                        LEFT JOIN {2} T ON T.FID=TE.FID 
                                        LEFT JOIN {3} TL ON TL.FID=T.FID AND TL.FLocaleID={4}
                                        LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=TE.FMATERIALID 
                                        LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND ML.FLocaleID={4}
                                        LEFT JOIN (SELECT AGDE.FSCHEMEENTRYID,AM.FMASTERID,SUM(AGE.FBASEUNITQTY) FSaleQty 
											FROM T_SCMS_ApplyGoolsDiscEntry AGDE 
											LEFT JOIN T_SCMS_ApplyGoolsEntry AGE ON AGE.FENTRYID=AGDE.FENTRYID 
											LEFT JOIN T_SCMS_ApplyGools AG ON AG.FID=AGE.FID 
											LEFT JOIN T_BD_MATERIAL AM ON AM.FMATERIALID=AGE.FMATERIALID
											WHERE AG.FDOCUMENTSTATUS='C' AND AG.FCANCELSTATUS='A' AND AG.FPAYSTATE!='2' AND AGDE.FSCHEMETYPE={5} AND AGE.FISPRESENT='0' 
                                                            GROUP BY AGDE.FSCHEMEENTRYID,AM.FMASTERID) A ON A.FSCHEMEENTRYID=TE.FENTRYID AND A.FMASTERID=M.FMASTERID
                                        LEFT JOIN T_BD_UNIT TU ON TU.FUNITID=TE.FSALUNITID 
                                        LEFT JOIN T_BD_UNITCONVERTRATE TBUC ON TBUC.FUNITID = TU.FUNITID
                                        WHERE T.FDOCUMENTSTATUS='C' AND T.FFORBIDSTATUS='A' ",
                    /*方案类型*/ schemeTypeName, /*方案单据体表*/ tableEntry, /*方案单据表头*/ tableHead, /*方案单据表头_L*/ tableHeadL, /*区域语言*/ lcid, /*方案类型*/ schemeType));
            // 0 means every scheme of this type.
            if(schemeId != 0)
            {
                sbSQL.AppendFormat(" AND T.FID={0}", /*方案ID*/ schemeId);
            }
        }
        #endregion

        #region 套餐方案
        /// <summary>
        /// 套餐方案
        /// </summary>
        /// <param name="sbSQL">返回SQL语句</param>
        /// <param name="schemeTypeName">方案类型</param>
        /// <param name="tableDetail">套餐内物料表</param>
        /// <param name="tableEntry">方案单据体表</param>
        /// <param name="tableHead">方案单据表头</param>
        /// <param name="tableHeadL">方案单据表头_L</param>
        /// <param name="schemeType">方案类型 1买赠方案  2套餐方案  3 限购方案  4预售方案  5 折扣方案</param>
        /// <param name="schemeId">方案ID</param>
        public static void SchemeBySetMealAppendSQL(this StringBuilder sbSQL, String schemeTypeName, String tableDetail, String tableEntry, String tableHead, String tableHeadL, String lcid, Int32 schemeType, Int32 schemeId)
        {
            // Set meal rows are per set meal entry, not per material. Empty material columns keep
            // the row shape the same as the other UNION ALL branches. The sold quantity is
            // FSETMENUREQQTY, taken once per order and scheme entry and then summed over orders, rather than a SUM over
            // order lines. It is counted only for order lines on orders with status 'C', cancel
            // 'A' and pay state not '2'. The remaining quantity is floored at 0, the same as in
            // the other branches.
            sbSQL.AppendLine(String.Format(
                @"SELECT {0} FSchemeType,T.FNUMBER FSchemeNumber,TL.FNAME FSchemeName,'' FMaterialNumber,'' FMaterialName,TE.FSetMealName FSetMeal 
                                    ,ISNULL(TE.FTOTALSALEQTY,0) FTotalQty,ISNULL(A.FSaleQty,0) FSaleQty
                                    ,CASE WHEN ISNULL(TE.FTOTALSALEQTY,0)-ISNULL(A.FSaleQty,0)<0 THEN 0 ELSE ISNULL(TE.FTOTALSALEQTY,0)-ISNULL(A.FSaleQty,0) END FSurplusQty 
                                        FROM {2} TE 
                                        LEFT JOIN {3} T ON T.FID=TE.FID 
                                        LEFT JOIN {4} TL ON TL.FID=T.FID AND TL.FLocaleID={5}
                                        --LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=TD.FMATERIALID 
                                        --LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID 
                                        LEFT JOIN (SELECT B.FSCHEMEENTRYID,SUM(B.FSaleQty) FSaleQty FROM (SELECT DISTINCT AGDE.FSCHEMEENTRYID,AGE.FID,AGDE.FSETMENUREQQTY FSaleQty FROM T_SCMS_ApplyGoolsDiscEntry AGDE
                                                    INNER JOIN T_SCMS_ApplyGoolsEntry AGE ON AGE.FENTRYID=AGDE.FENTRYID INNER JOIN T_SCMS_ApplyGools AG ON AG.FID=AGE.FID
                                                    WHERE AGDE.FSCHEMETYPE={6} AND AG.FDOCUMENTSTATUS='C' AND AG.FCANCELSTATUS='A' AND AG.FPAYSTATE!='2') B GROUP BY B.FSCHEMEENTRYID
                                                ) A ON A.FSCHEMEENTRYID=TE.FENTRYID 
                                     WHERE T.FDOCUMENTSTATUS='C' AND T.FFORBIDSTATUS='A' ",
                    /*方案类型*/ schemeTypeName, /*套餐内物料表*/ tableDetail, /*方案单据体表*/ tableEntry, /*方案单据表头*/ tableHead, /*方案单据表头_L*/ tableHeadL, /*区域语言*/ lcid, /*方案类型*/ schemeType));
            // 0 means every set meal scheme.
            if (schemeId != 0)
            {
                sbSQL.AppendLine(String.Format(" AND T.FID={0}", /*方案ID*/ schemeId));
            }
        }
        #endregion

    }
}
