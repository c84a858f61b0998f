/*
 * Builds the read-only SQL source for a card journal report, formats its numeric columns and sets
 * which columns are totalled. ViewTable wraps one SELECT over the card journal table in a derived
 * table named tmpTbl, joining localized names for the user's locale. DecimalControlList ties every
 * amount and score column to the FDecimal column. GetSummaryColumnInfo sums only the six movement
 * columns. The class is abstract, so a subclass supplies the rest of the report.
 */
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.Enums;

namespace IxbeNo.DE.App.CRM.Report
{
    public abstract class CardJournalRpt : SimpleRptBase
    {
        /// <summary>
        /// Calls the base setup first, then turns on group summary rows and SimpleAllCols.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            base.ReportProperty.IsGroupSummary = true; // 开启分组汇总
            base.ReportProperty.SimpleAllCols = true;
        }

        protected override string ViewTable
        {
            get
            {
                // Each {0} placeholder in the SQL below is filled with the user's locale ID, so
                // every localized join returns names in that locale.
                StringBuilder sb = new StringBuilder();

                sb.Append("SELECT FGUESTCARDID,FCardNo,FCardSeriNo,FCARDNUMBER");
                sb.Append(",w.FWaiterID,w.FWaiterNo,w.FWaiterName");
                // isnull turns a missing guest forbid state or card freeze state into 0, so a
                // journal row with no matching guest still shows a number.
                sb.Append(",FGuestNo,G.FGuestName,isnull(FGuestForbidState,0) FGuestForbidState, isnull(FCardFreezeState, 0) FCardFreezeState");
                sb.Append(",GL.FGuestLevel,GL.FGuestLevelName");
                sb.Append(",GCL.FGuestCardType,GCL.FGuestCardTypeName,FCardState,FCardForbidState");
                sb.Append(",GC.FSTARTTIME,GC.FENDTIME,GC.FACTIVEDATE,O.FCreatorOrgId,O.FCreatorOrgNo,O.FCreatorOrgName");
                sb.Append(",CFO.FDoneOrgId,CFO.FDoneOrgNo,CFO.FDoneOrgName,FDATE,CFOPT.FOptType,CFOPT.FOptTypeName");
                sb.Append(",CF.FID,FBILLNO");
                sb.Append(",CFBT.FBILLFORMID FFormId");
                sb.Append(",CF.FShopday,CF.FPosBillNo,CF.FPosBillAmt");
                sb.Append(",CFBT.FBILLTYPEID,CFBT.FBILLTYPENAME,CFBT.FBILLNAME");
                sb.Append(",CF.FLASTPRINCIPALBALANCE,CF.FLASTPRESENTBALANCE,CF.FLASTUSABLETOTALSCORE");
                // A positive adjustment amount replaces the normal inflow value. For example, with
                // FMODUPRINCIPALAMT = 50 this column is 50; with -30 or 0 it falls back to
                // CF.FREALFILLINGAMOUNT.
                sb.Append(",case when FMODUPRINCIPALAMT>0 then FMODUPRINCIPALAMT else CF.FREALFILLINGAMOUNT end FREALFILLINGAMOUNT");
                sb.Append(",case when FMODUPRESENTAMT>0 then FMODUPRESENTAMT else CF.FPRESENTAMOUNT end FPRESENTAMOUNT");
                sb.Append(",case when FMODUSCORE>0 then FMODUSCORE else CF.FPOINTDECIMAL end FPOINTDECIMAL");
                // A negative adjustment replaces the outflow value. With FMODUPRINCIPALAMT = -30
                // this column is -30; otherwise it is consumption plus actual refund. A zero
                // adjustment leaves both inflow and outflow at their stored values.
                sb.Append(",case when FMODUPRINCIPALAMT<0 then FMODUPRINCIPALAMT else CF.FRELCONSUMEAMOUNT+CF.FACTUALREFUNDAMOUNT end FRELCONSUMEAMOUNT");
                sb.Append(",case when FMODUPRESENTAMT<0 then FMODUPRESENTAMT else CF.FPRESENTCONSUMEAMOUNT end FPRESENTCONSUMEAMOUNT");
                sb.Append(",case when FMODUSCORE<0 then FMODUSCORE else CF.FDEDUCTIONDECIMAL end FDEDUCTIONDECIMAL");
                sb.Append(",CF.FCURRENTBALANCE,CF.FPRINCIPALBALANCE,CF.FPRESENTBALANCE,CF.FUSABLETOTALSCORE");
                // The constant 2 is the precision column that DecimalControlList points the amount
                // columns at.
                sb.Append(",2 FDecimal ");

                sb.Append(" FROM T_CRM_CARDJOURNALACCOUNT CF");
                sb.Append(" Left join (Select FUserID FWaiterID,FName FWaiterName,FNumber FWaiterNo from T_SEC_USER) w on CF.FWaiter = w.FWaiterID");
                // Because these are inner joins, journal rows with no matching bill type,
                // operating org, guest card or creator org drop out of the report. The waiter,
                // operation type, guest and level joins are outer and keep the row.
                sb.Append(" INNER JOIN (SELECT A.FBILLTYPEID,AL.FNAME FBILLTYPENAME,A.FBILLFORMID,B.FNAME FBILLNAME FROM T_BAS_BILLTYPE A INNER JOIN T_BAS_BILLTYPE_L AL ON A.FBILLTYPEID=AL.FBILLTYPEID AND AL.FLOCALEID={0} INNER JOIN T_META_OBJECTTYPE_L B ON A.FBILLFORMID=B.FID AND B.FLOCALEID={0}) CFBT ON CF.FBillTypeID=CFBT.FBILLTYPEID");
                sb.Append(" LEFT JOIN (SELECT A.FENUMID,FVALUE FOptType,FCAPTION FOptTypeName FROM T_META_FORMENUMITEM A INNER join T_META_FORMENUMITEM_L AL ON A.FENUMID=AL.FENUMID AND AL.FLocaleID={0} WHERE A.FENUMID IN (SELECT FENUMID FROM T_META_FORMENUMITEM WHERE FID ='f887c583-ef32-48ed-8204-922dd07f3091')) CFOPT ON CF.FOptype=CFOPT.FOptType");
                sb.Append(" INNER JOIN (SELECT A.FORGID FDoneOrgId,FNUMBER FDoneOrgNo,FNAME FDoneOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) CFO ON CF.FOrgID=CFO.FDoneOrgId");
                // FCardState ORs two flags: 1 when the card document status is 'C' and 4 when the
                // lost status is 'B'. A card with both gets 5. The Ascii(...)-Ascii('A')
                // expressions map 'A' to 0 and 'B' to 1.
                sb.Append(" INNER JOIN (SELECT A.FID,FNUMBER FCardNo,FNAME FCardSeriNo,FCARDTYPEID,(CASE FDOCUMENTSTATUS WHEN 'C' THEN 1  ELSE 0 END)|(CASE FRPTLOSTSTATUS WHEN 'B' THEN 4 ELSE 0 END) FCardState,Ascii(FFORBIDSTATUS)-Ascii('A') FCardForbidState,Ascii(FFREEZESTATUS)-Ascii('A') FCardFreezeState,FSTARTTIME,FENDTIME,FCREATEORGID,FACTIVEDATE,FUSEORGID FROM T_CRM_GuestCard A LEFT JOIN T_CRM_GuestCard_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) GC ON CF.FGuestCardID=GC.FID");
                sb.Append(" INNER JOIN (SELECT A.FORGID FCreatorOrgId,FNUMBER FCreatorOrgNo,FNAME FCreatorOrgName FROM T_ORG_ORGANIZATIONS a LEFT JOIN T_ORG_ORGANIZATIONS_L al ON a.FORGID=al.FORGID AND AL.FLocaleID={0}) O ON GC.FCREATEORGID=O.FCreatorOrgId");
                sb.Append(" LEFT JOIN (SELECT A.FID,FNumber FGuestNo,FName FGuestName,FLEVELID FGuestLevel,Ascii(FFORBIDSTATUS)-Ascii('A') FGuestForbidState FROM T_CRM_GUEST A LEFT JOIN T_CRM_GUEST_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}) G ON CF.FGUESTID=G.FID ");
                sb.Append(" LEFT JOIN (SELECT FENTRYID FGuestLevel,FDATAVALUE FGuestLevelName FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FLOCALEID={0} AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='9d69a3b847634a2dbeec2bea1e8edd88')) GL ON G.FGuestLevel=GL.FGuestLevel");
                sb.Append(" LEFT JOIN (SELECT FENTRYID FGuestCardType,FDATAVALUE FGuestCardTypeName FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FLOCALEID={0} AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID='a5e912a75ed143d39d8eb68cb4008208')) GCL ON GC.FCARDTYPEID=GCL.FGuestCardType");
                // Only journal rows whose document status is 'C' are read.
                sb.Append(" WHERE CF.FDOCUMENTSTATUS='C'");
                // The inner Format fills the locale placeholders. The outer one wraps the query as
                // a derived table so the base report can select from tmpTbl.
                return string.Format("({0}) tmpTbl", string.Format(sb.ToString(), Context.UserLocale.LCID));
            }
        }

        protected override List<DecimalControlField> DecimalControlList
        {
            get
            {
                // Appends to the list returned by the base property rather than replacing it.
                List<DecimalControlField> fieldList = base.DecimalControlList;
                DecimalControlField field = null;
                List<string> strList = new List<string> { "FPosBillAmt","FLASTPRINCIPALBALANCE","FLASTPRESENTBALANCE","FLASTUSABLETOTALSCORE", "FREALFILLINGAMOUNT", "FPRESENTAMOUNT",
                "FPOINTDECIMAL", "FRELCONSUMEAMOUNT", "FPRESENTCONSUMEAMOUNT", "FDEDUCTIONDECIMAL", "FCURRENTBALANCE", "FPRINCIPALBALANCE", "FPRESENTBALANCE", "FUSABLETOTALSCORE" };
                // Each listed column takes its decimal places from FDecimal, which the SQL fixes
                // at 2.
                foreach (var str in strList)
                {
                    field = new DecimalControlField();
                    field.ByDecimalControlFieldName = str;
                    field.DecimalControlFieldName = "FDecimal";
                    fieldList.Add(field);
                }
                return fieldList;
            }
        }
        public override List<SummaryField> GetSummaryColumnInfo(IRptParams filter)
        {
            List<SummaryField> SummaryFields = new List<SummaryField>();
            // Only inflow and outflow movements are summed. Balance columns are left out, because
            // adding running balances across rows gives no meaningful total.
            string[] sumFieldKeys = new string[] { "FREALFILLINGAMOUNT", "FPRESENTAMOUNT", "FPOINTDECIMAL", "FRELCONSUMEAMOUNT", "FPRESENTCONSUMEAMOUNT", "FDEDUCTIONDECIMAL" };
            SummaryField SummaryField = null;
            foreach (string item in sumFieldKeys)
            {
                // Each key becomes a SUM column in the group summary rows enabled in Initialize.
                SummaryField = new SummaryField(item, Kingdee.BOS.Core.Enums.BOSEnums.Enu_SummaryType.SUM);
                SummaryFields.Add(SummaryField);
            }
            return SummaryFields;
        }
    }
}
