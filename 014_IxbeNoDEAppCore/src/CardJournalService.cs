/*
 * Builds the SQL behind a membership card ledger, with journal rows in T_CRM_CARDJOURNALACCOUNT
 * and card balances in T_CRM_GUESTCARD. The two write-off methods take journal rows from the
 * lookup queries here. Each row becomes a card fund update through GetCardFundSqlObject, and each
 * original journal row becomes a reversing insert through the detail SQL builders. The commands
 * come back as a list, all fund updates before any insert, without being executed. Other methods
 * look up cards by number or mobile, journal rows by POS flow id, and recent or repeated postings.
 * The license methods return key=value text of expiry and devices, AES-encrypted with the stored
 * serial; the older one changes devices under a static lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS;
using IxbeNo.DE.App.Core.Entry;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Data;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System.Transactions;
using IxbeNo.DE.App.Core.CRM;
using IxbeNo.DE.Contracts;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using IxbeNo.DE.ExchangeData;
using System.Net.NetworkInformation;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.LanviTro;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core;
using Newtonsoft;
using System.Web;
using IxbeNo.DE.Common;
using System.Data.SqlClient;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm;
namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 会员卡流水
    /// </summary>
    public partial class CardJournalService : ICardJournalService
    {
        #region 公共定义

        // 储值卡流水表
        private const string CARDJOURNALSQL = "INSERT INTO T_CRM_CARDJOURNALACCOUNT\r\n(\r\n\tFID,\r\n\tFBILLTYPEID,\r\n\tFBILLNO,\r\n\tFORGID,\r\n\tFBUSINESSSTATUS,\r\n\tFDATE,\r\n\tFWORKSPACEID,\r\n\tFGUESTID,\r\n\tFUSERID,\r\n\tFOPTYPE,\r\n\tFGUESTCARDID,\r\n\tFGUESTCARDINTERID,\r\n\tFCARDNUMBER,\r\n\tFSERIALNO,\r\n\tFSETTLECURRID,\r\n\tFEXCHANGETYPEID,\r\n\tFDIRECTIONID,\r\n\tFLASTCURRENTBALANCE,\r\n\tFLASTPRINCIPALBALANCE,\r\n\tFLASTPRESENTBALANCE,\r\n\tFREALFILLINGAMOUNT,\r\n\tFPRESENTRATE,\r\n\tFPRESENTAMOUNT,\r\n\tFSTOREAMOUNT,\r\n\tFCONSUMEAMOUNT,\r\n\tFCOUPONAMOUNT,\r\n\tFRELCONSUMEAMOUNT,\r\n\tFPRESENTCONSUMEAMOUNT,\r\n\tFREFUNDAMOUNT,\r\n\tFPROCEDUREFEEAMOUNT,\r\n\tFACTUALREFUNDAMOUNT,\r\n\tFCURRENTBALANCE,\r\n\tFPRINCIPALBALANCE,\r\n\tFPRESENTBALANCE,\r\n\tFLASTTOTALSCORE,\r\n\tFLASTACCUMULATIVETOTALSCORE,\r\n\tFLASTUSABLETOTALSCORE,\r\n\tFPOINTRATE,\r\n\tFPOINTDECIMAL,\r\n\tFDEDUCTIONDECIMAL,\r\n\tFACCUMULATIVETOTALSCORE,\r\n\tFUSABLETOTALSCORE,\r\n\tFTOTALSCORE,\r\n\tFRECEIPTUSERID,\r\n\tFRECEIPTTIME,\r\n\tFRECEIPTID,\r\n\tFRECEIPTAMOUNT,\r\n\tFFINDREDEEMAMOUNT,\r\n\tFNOTE,\r\n\tFDOCUMENTSTATUS,\r\n\tFCREATORID,\r\n\tFCREATEDATE,\r\n\tFMODIFIERID,\r\n\tFMODIFYDATE,\r\n\tFAPPROVERID,\r\n\tFAPPROVEDATE,\r\n\tFRELATEDAMOUNT,\r\n\tFRECEIPTBILLAMOUNT,\r\n    FPOSFLOWID,\r\n\tFPOSBILLID,\r\n\tFPOSBILLNO,\r\n    FPOSBILLAMT,\r\n\tFSHOPDAY,\r\n\tFMORECOUNT,\r\n\tFINVOICEDAMOUNT,\r\n    FCONSUMETYPE,\r\n    FCONSUMEPERCENT,\r\n    FWAITER,\r\n\tFOPSOURCETYPE,\r\n\tFISCREDITSTORE,\r\n\tFCREDITGUEST,\r\n\tFABSTRACT,\r\n\tFSETTLEORGID,\r\n\tFPAYORGID,\r\n\tFUSERTOKEN,\r\n\tFCOUPONID,\r\n\tFCOUPONQTY,\r\n\tFPOSCardless,\r\n\tFRECHARGETICKETNUM,\r\n\tFWECHATPUBLICAPPID,\r\n\tFWECHATPUBLICNAME,\r\n    FTHIRDFLOWID\r\n)\r\nselect \r\n  --  ISNULL((SELECT max(FID) FROM T_CRM_CARDJOURNALACCOUNT),100000)+1,\r\n\t@FID,\r\n\t@FBILLTYPEID,\r\n\t@FBILLNO,\r\n\t@FORGID,\r\n\t'0',\r\n\t@FDATE,\r\n\t@FWORKSPACEID,\r\n\t@FGUESTID,\r\n\t@FUSERID,\r\n\t@FOPTYPE,\r\n\t@FGUESTCARDID,\r\n\t@FGUESTCARDID,\r\n\t@FCARDNUMBER,\r\n\t@FSERIALNO,\r\n\t@FSETTLECURRID,\r\n\t@FEXCHANGETYPEID,\r\n\t@FDIRECTIONID,\r\n\t@FLASTCURRENTBALANCE,\r\n\t@FLASTPRINCIPALBALANCE,\r\n\t@FLASTPRESENTBALANCE,\r\n\t@FREALFILLINGAMOUNT,\r\n\t@FPRESENTRATE,\r\n\t@FPRESENTAMOUNT,\r\n\t@FSTOREAMOUNT,\r\n\t@FCONSUMEAMOUNT,\r\n\t@FCOUPONAMOUNT,\r\n\t@FRELCONSUMEAMOUNT,\r\n\t@FPRESENTCONSUMEAMOUNT,\r\n\t@FREFUNDAMOUNT,\r\n\t@FPROCEDUREFEEAMOUNT,\r\n\t@FACTUALREFUNDAMOUNT,\r\n\t@FCURRENTBALANCE,\r\n\t@FPRINCIPALBALANCE,\r\n\t@FPRESENTBALANCE,\r\n\t@FLASTTOTALSCORE,\r\n\t@FLASTACCUMULATIVETOTALSCORE,\r\n\t@FLASTUSABLETOTALSCORE,\r\n\t@FPOINTRATE,\r\n\t@FPOINTDECIMAL,\r\n\t@FDEDUCTIONDECIMAL,\r\n\t@FACCUMULATIVETOTALSCORE,\r\n\t@FUSABLETOTALSCORE,\r\n\t@FTOTALSCORE,\r\n\t@FRECEIPTUSERID,\r\n\t@FRECEIPTTIME,\r\n\t@FRECEIPTID,\r\n\t@FRECEIPTAMOUNT,\r\n\t@FFINDREDEEMAMOUNT,\r\n\t'',\r\n\t'C',\r\n\t@FUSERID,            \r\n\t@FDATE,\r\n\t@FUSERID,\r\n\t@FDATE,\r\n\t@FUSERID,\r\n\t@FDATE,\r\n\t@FRELATEDAMOUNT,\r\n\t@FRECEIPTBILLAMOUNT,\r\n    @FPOSFLOWID,\r\n\t@FPOSBILLID,\r\n\t@FPOSBILLNO,\r\n    @FPOSBILLAMT,\r\n\t@FSHOPDAY,\r\n\t@FMORECOUNT,\r\n\t@FINVOICEDAMOUNT,\r\n    @FCONSUMETYPE,\r\n    @FCONSUMEPERCENT,\r\n    @FWAITER,\r\n\t@FOPSOURCETYPE,\r\n\t@FISCREDITSTORE,\r\n\t@FCREDITGUEST,\r\n\t@FABSTRACT,\r\n\t@FSETTLEORGID,\r\n\t@FPAYORGID,\r\n\t@FUSERTOKEN,\r\n\t@FCOUPONID,\r\n\t@FCOUPONQTY,\r\n\t@FPOSCardless,\r\n\t@FRECHARGETICKETNUM,\r\n\t@FWECHATPUBLICAPPID,\r\n\t@FWECHATPUBLICNAME,\r\n    @FTHIRDFLOWID\r\n\t;";
        // 储值卡明细流水表
        private const string CARDJOURNALDETAILSQL = "INSERT INTO T_CRM_CARDJOURNALACCOUNT\r\n(\r\n\tFID,\r\n\tFBILLTYPEID,\r\n\tFBILLNO,\r\n\tFORGID,\r\n\tFBUSINESSSTATUS,\r\n\tFDATE,\r\n\tFWORKSPACEID,\r\n\tFGUESTID,\r\n\tFUSERID,\r\n\tFOPTYPE,\r\n\tFGUESTCARDID,\r\n\tFCARDNUMBER,\r\n\tFSERIALNO,\r\n\tFSETTLECURRID,\r\n\tFEXCHANGETYPEID,\r\n\tFDIRECTIONID,\r\n\tFLASTCURRENTBALANCE,\r\n\tFLASTPRINCIPALBALANCE,\r\n\tFLASTPRESENTBALANCE,\r\n\tFREALFILLINGAMOUNT,\r\n\tFPRESENTRATE,\r\n\tFPRESENTAMOUNT,\r\n\tFSTOREAMOUNT,\r\n\tFCONSUMEAMOUNT,\r\n\tFCOUPONAMOUNT,\r\n\tFRELCONSUMEAMOUNT,\r\n\tFPRESENTCONSUMEAMOUNT,\r\n\tFREFUNDAMOUNT,\r\n\tFPROCEDUREFEEAMOUNT,\r\n\tFACTUALREFUNDAMOUNT,\r\n\tFCURRENTBALANCE,\r\n\tFPRINCIPALBALANCE,\r\n\tFPRESENTBALANCE,\r\n\tFLASTTOTALSCORE,\r\n\tFLASTACCUMULATIVETOTALSCORE,\r\n\tFLASTUSABLETOTALSCORE,\r\n\tFPOINTRATE,\r\n\tFPOINTDECIMAL,\r\n\tFDEDUCTIONDECIMAL,\r\n\tFACCUMULATIVETOTALSCORE,\r\n\tFUSABLETOTALSCORE,\r\n\tFTOTALSCORE,\r\n\tFRECEIPTUSERID,\r\n\tFRECEIPTTIME,\r\n\tFRECEIPTID,\r\n\tFRECEIPTAMOUNT,\r\n\tFFINDREDEEMAMOUNT,\r\n\tFNOTE,\r\n\tFDOCUMENTSTATUS,\r\n\tFCREATORID,\r\n\tFCREATEDATE,\r\n\tFMODIFIERID,\r\n\tFMODIFYDATE,\r\n\tFAPPROVERID,\r\n\tFAPPROVEDATE,\r\n\tFRELATEDAMOUNT,\r\n\tFRECEIPTBILLAMOUNT,\r\n    FPOSFLOWID,\r\n\tFPOSBILLID,\r\n\tFPOSBILLNO,\r\n    FPOSBILLAMT,\r\n\tFSHOPDAY,\r\n\tFMORECOUNT,\r\n\tFINVOICEDAMOUNT,\r\n    FCONSUMETYPE,\r\n    FCONSUMEPERCENT\r\n)\r\nselect \r\n   \t@FID,\r\n\tJC.FBILLTYPEID,\r\n\t@FBILLNO,\r\n\tJC.FORGID,\r\n\tJC.FBUSINESSSTATUS,\r\n\t@FDATE,\r\n\tJC.FWORKSPACEID,\r\n\tJC.FGUESTID,\r\n\tJC.FUSERID,\r\n\tJC.FOPTYPE,\r\n\tJC.FGUESTCARDID,\r\n\tJC.FCARDNUMBER,\r\n\tJC.FSERIALNO,\r\n\tJC.FSETTLECURRID,\r\n\tJC.FEXCHANGETYPEID,\r\n\t@FDIRECTIONID,\r\n    TC.FCURRENTBALANCE-JC.FRELCONSUMEAMOUNT-JC.FPRESENTCONSUMEAMOUNT-@FRelConsumeAmount-@FPresentConsumeAmount,\r\n\tTC.FPRINCIPALBALANCE-JC.FRELCONSUMEAMOUNT-@FRelConsumeAmount,\r\n\tTC.FPRESENTBALANCE-JC.FPRESENTCONSUMEAMOUNT-@FPresentConsumeAmount,\r\n\t(-1)*JC.FREALFILLINGAMOUNT,\r\n\tJC.FPRESENTRATE,\r\n\t(-1)*JC.FPRESENTAMOUNT,\r\n\t(-1)*JC.FSTOREAMOUNT,\r\n\t(-1)*JC.FCONSUMEAMOUNT,\r\n\t(-1)*JC.FCOUPONAMOUNT,\r\n\t(-1)*JC.FRELCONSUMEAMOUNT,\r\n\t(-1)*JC.FPRESENTCONSUMEAMOUNT,\r\n\t(-1)*JC.FREFUNDAMOUNT,\r\n\t(-1)*JC.FPROCEDUREFEEAMOUNT,\r\n\t(-1)*JC.FACTUALREFUNDAMOUNT,\r\n    TC.FCURRENTBALANCE-@FRelConsumeAmount-@FPresentConsumeAmount,\r\n\tTC.FPRINCIPALBALANCE-@FRelConsumeAmount,\r\n\tTC.FPRESENTBALANCE-@FPresentConsumeAmount,    \r\n    TC.FTOTALSCORE+JC.FPOINTDECIMAL+@FPointDecimal,\r\n    TC.FACCUMULATIVETOTALSCORE+JC.FPOINTDECIMAL+@FPointDecimal,\r\n\tTC.FUSABLETOTALSCORE+JC.FPOINTDECIMAL+@FPointDecimal-JC.FDEDUCTIONDECIMAL-@FDeDuctionDecimal,\r\n\tJC.FPOINTRATE,\r\n\t(-1)*JC.FPOINTDECIMAL,\r\n\t(-1)*JC.FDEDUCTIONDECIMAL,\r\n    TC.FACCUMULATIVETOTALSCORE+@FPointDecimal,  \r\n    TC.FUSABLETOTALSCORE+@FPointDecimal-@FDeDuctionDecimal,\r\n    TC.FTOTALSCORE+@FPointDecimal,\r\n    JC.FRECEIPTUSERID,\r\n\tJC.FRECEIPTTIME,\r\n\tJC.FRECEIPTID,\r\n\t(-1)*JC.FRECEIPTAMOUNT,\r\n\t(-1)*JC.FFINDREDEEMAMOUNT,\r\n\t'',\r\n\t'C',\r\n\t@FUSERID,            \r\n\t@FDATE,\r\n\t@FUSERID,\r\n\t@FDATE,\r\n\t@FUSERID,\r\n\t@FDATE,\r\n\t(-1)*JC.FRELATEDAMOUNT,\r\n\t(-1)*JC.FRECEIPTBILLAMOUNT,\r\n    JC.FPOSFLOWID,\r\n\tJC.FPOSBILLID,\r\n\tJC.FPOSBILLNO,\r\n    JC.FPOSBILLAMT,\r\n\tJC.FSHOPDAY,\r\n\tJC.FMORECOUNT,\r\n\tJC.FINVOICEDAMOUNT,\r\n    JC.FCONSUMETYPE,\r\n    JC.FCONSUMEPERCENT\r\nfrom T_CRM_CARDJOURNALACCOUNT JC INNER JOIN T_CRM_GUESTCARD TC ON JC.FGuestCardId=TC.FID where JC.FID=@FSrcId;";
        // 储值卡明细充值流水表
        private const string CHARGECARDJOURNALDETAILSQL = "INSERT INTO T_CRM_CARDJOURNALACCOUNT\r\n(\r\n\tFID,\r\n\tFBILLTYPEID,\r\n\tFBILLNO,\r\n\tFORGID,\r\n\tFBUSINESSSTATUS,\r\n\tFDATE,\r\n\tFWORKSPACEID,\r\n\tFGUESTID,\r\n\tFUSERID,\r\n\tFOPTYPE,\r\n\tFGUESTCARDID,\r\n\tFCARDNUMBER,\r\n\tFSERIALNO,\r\n\tFSETTLECURRID,\r\n\tFEXCHANGETYPEID,\r\n\tFDIRECTIONID,\r\n\tFLASTCURRENTBALANCE,\r\n\tFLASTPRINCIPALBALANCE,\r\n\tFLASTPRESENTBALANCE,\r\n\tFREALFILLINGAMOUNT,\r\n\tFPRESENTRATE,\r\n\tFPRESENTAMOUNT,\r\n\tFSTOREAMOUNT,\r\n\tFCONSUMEAMOUNT,\r\n\tFCOUPONAMOUNT,\r\n\tFRELCONSUMEAMOUNT,\r\n\tFPRESENTCONSUMEAMOUNT,\r\n\tFREFUNDAMOUNT,\r\n\tFPROCEDUREFEEAMOUNT,\r\n\tFACTUALREFUNDAMOUNT,\r\n\tFCURRENTBALANCE,\r\n\tFPRINCIPALBALANCE,\r\n\tFPRESENTBALANCE,\r\n\tFLASTTOTALSCORE,\r\n\tFLASTACCUMULATIVETOTALSCORE,\r\n\tFLASTUSABLETOTALSCORE,\r\n\tFPOINTRATE,\r\n\tFPOINTDECIMAL,\r\n\tFDEDUCTIONDECIMAL,\r\n\tFACCUMULATIVETOTALSCORE,\r\n\tFUSABLETOTALSCORE,\r\n\tFTOTALSCORE,\r\n\tFRECEIPTUSERID,\r\n\tFRECEIPTTIME,\r\n\tFRECEIPTID,\r\n\tFRECEIPTAMOUNT,\r\n\tFFINDREDEEMAMOUNT,\r\n\tFNOTE,\r\n\tFDOCUMENTSTATUS,\r\n\tFCREATORID,\r\n\tFCREATEDATE,\r\n\tFMODIFIERID,\r\n\tFMODIFYDATE,\r\n\tFAPPROVERID,\r\n\tFAPPROVEDATE,\r\n\tFRELATEDAMOUNT,\r\n\tFRECEIPTBILLAMOUNT,\r\n    FPOSFLOWID,\r\n\tFPOSBILLID,\r\n\tFPOSBILLNO,\r\n    FPOSBILLAMT,\r\n\tFSHOPDAY,\r\n\tFMORECOUNT,\r\n\tFINVOICEDAMOUNT,\r\n    FCONSUMETYPE,\r\n    FCONSUMEPERCENT,\r\n\tFOPSOURCETYPE,\r\n\tFCouponId,\r\n\tFCouponQty,\r\n\tFCARDJOURNALID,\r\n\tFCARDJOURNALNO\r\n)\r\nselect \r\n   \t@FID,\r\n\tJC.FBILLTYPEID,\r\n\t@FBILLNO,\r\n\tJC.FORGID,\r\n\tJC.FBUSINESSSTATUS,\r\n\t@FDATE,\r\n\tJC.FWORKSPACEID,\r\n\tJC.FGUESTID,\r\n\tJC.FUSERID,\r\n\t'E',\r\n\tJC.FGUESTCARDID,\r\n\tJC.FCARDNUMBER,\r\n\tJC.FSERIALNO,\r\n\tJC.FSETTLECURRID,\r\n\tJC.FEXCHANGETYPEID,\r\n\t@FDIRECTIONID,\r\n    TC.FCURRENTBALANCE+FStoreAmount,\r\n\tTC.FPRINCIPALBALANCE+FRealFillingAmount,\r\n\tTC.FPRESENTBALANCE+FPresentAmount,\r\n\t(-1)*JC.FREALFILLINGAMOUNT,\r\n\tJC.FPRESENTRATE,\r\n\t(-1)*JC.FPRESENTAMOUNT,\r\n\t(-1)*JC.FSTOREAMOUNT,\r\n\t(-1)*JC.FCONSUMEAMOUNT,\r\n\t(-1)*JC.FCOUPONAMOUNT,\r\n\t(-1)*JC.FRELCONSUMEAMOUNT,\r\n\t(-1)*JC.FPRESENTCONSUMEAMOUNT,\r\n\t(-1)*JC.FREFUNDAMOUNT,\r\n\t(-1)*JC.FPROCEDUREFEEAMOUNT,\r\n\t(-1)*JC.FACTUALREFUNDAMOUNT,\r\n    TC.FCURRENTBALANCE,\r\n\tTC.FPRINCIPALBALANCE,\r\n\tTC.FPRESENTBALANCE,    \r\n    TC.FTOTALSCORE,\r\n    TC.FACCUMULATIVETOTALSCORE+FPointDecimal,\r\n\tTC.FUSABLETOTALSCORE+FPointDecimal,\r\n\tJC.FPOINTRATE,\r\n\t(-1)*JC.FPOINTDECIMAL,\r\n\t(-1)*JC.FDEDUCTIONDECIMAL,\r\n    TC.FACCUMULATIVETOTALSCORE-FPointDecimal,  \r\n    TC.FUSABLETOTALSCORE,\r\n    TC.FTOTALSCORE,\r\n    JC.FRECEIPTUSERID,\r\n\tJC.FRECEIPTTIME,\r\n\tJC.FRECEIPTID,\r\n\t(-1)*JC.FRECEIPTAMOUNT,\r\n\t(-1)*JC.FFINDREDEEMAMOUNT,\r\n\t'',\r\n\t'C',\r\n\t@FUSERID,            \r\n\t@FDATE,\r\n\t@FUSERID,\r\n\t@FDATE,\r\n\t@FUSERID,\r\n\t@FDATE,\r\n\t(-1)*JC.FRELATEDAMOUNT,\r\n\t(-1)*JC.FRECEIPTBILLAMOUNT,\r\n    JC.FPOSFLOWID,\r\n\tJC.FPOSBILLID,\r\n\tJC.FPOSBILLNO,\r\n    JC.FPOSBILLAMT,\r\n\tJC.FSHOPDAY,\r\n\tJC.FMORECOUNT,\r\n\tJC.FINVOICEDAMOUNT,\r\n    JC.FCONSUMETYPE,\r\n    JC.FCONSUMEPERCENT,\r\n\tJC.FOPSOURCETYPE,\r\n\t@FCouponId,\r\n\t@FCouponQty,\r\n\t@FCARDJOURNALID,\r\n\t@FCARDJOURNALNO\r\nfrom T_CRM_CARDJOURNALACCOUNT JC INNER JOIN T_CRM_GUESTCARD TC ON JC.FGuestCardId=TC.FID where JC.FID=@FSrcId;";

        // 储值卡信息表
        private const string CARDSQL = "UPDATE T_CRM_GUESTCARD SET \r\n FCURRENTBALANCE=@FCurrentBalance \r\n,FPRINCIPALBALANCE=@FPrincipalBalance\r\n,FPRESENTBALANCE=@FPresentBalance\r\n,FTOTALSCORE=@FTotalScore\r\n,FACCUMULATIVETOTALSCORE=@FAccumulativeTotalScore\r\n,FUSABLETOTALSCORE=@FUsableTotalScore\r\n,FACCUMULATIVEPREPAY=FACCUMULATIVEPREPAY+(@FStoreAmount)\r\n,FACCUMULATIVEPRESENT=FACCUMULATIVEPRESENT+(@FPresentAmount)\r\n,FACCUMULATIVECONSUME=FACCUMULATIVECONSUME + (@FRelConsumeAmount) + (@FPresentConsumeAmount)\r\n,FAccumulativePrincipalAmount=FAccumulativePrincipalAmount+@FPrincipalAmount\r\n,FUnInvoicedAmount=FUnInvoicedAmount + @FUnInvoicedAmount\r\n,FINVOICEDAMOUNT=FINVOICEDAMOUNT+@FINVOICEDAMOUNT\r\n,FPLEDGEAMOUNT=@FPLEDGEAMOUNT\r\n,FVERSION=@FVERSION+1\r\n WHERE FID=@FID and FVERSION=@FVERSION";
        // 储值卡资金表
        private const string CARDFUNDSQL = "UPDATE T_CRM_GUESTCARD SET \r\n FCURRENTBALANCE=FCURRENTBALANCE-(@FCurrentBalance) \r\n,FPRINCIPALBALANCE=FPRINCIPALBALANCE-(@FPrincipalBalance)\r\n,FPRESENTBALANCE=FPRESENTBALANCE-(@FPresentBalance)\r\n,FTOTALSCORE=FTOTALSCORE-(@FTotalScore)\r\n,FACCUMULATIVETOTALSCORE=FACCUMULATIVETOTALSCORE-(@FAccumulativeTotalScore)\r\n,FUSABLETOTALSCORE=FUSABLETOTALSCORE-(@FUsableTotalScore)\r\n,FACCUMULATIVEPREPAY=FACCUMULATIVEPREPAY-(@FStoreAmount)\r\n,FACCUMULATIVEPRINCIPALAMOUNT = FACCUMULATIVEPRINCIPALAMOUNT -(@FPrincipalAmount)\r\n,FACCUMULATIVEPRESENT=FACCUMULATIVEPRESENT-(@FPresentAmount)\r\n,FUNINVOICEDAMOUNT= (case when FUNINVOICEDAMOUNT > (@FUNINVOICEDAMOUNT) then FUNINVOICEDAMOUNT-(@FUNINVOICEDAMOUNT) else 0 end) \r\n,FACCUMULATIVECONSUME=FACCUMULATIVECONSUME + (@FRelConsumeAmount) + (@FPresentConsumeAmount)\r\n,FPLEDGEAMOUNT=FPLEDGEAMOUNT-(@FPLEDGEAMOUNT)\r\n,FVERSION=FVERSION+1\r\n WHERE FID=@FID";
        #endregion

        #region 会员卡单据
        /// <summary>
        /// 会员卡核销
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="opDate">操作日期</param>
        /// <param name="userID">操作员ID</param>
        /// <param name="journalInfo"></param>
        /// <param name="journalInfoDetail"></param>
        /// <returns></returns>
        public List<SqlObject> CardWriteOff(Context ctx, DateTime opDate, int userID, List<DynamicObject> journalInfoDetail, List<DynamicObject> journalInfo)
        {
            // Commands are collected in a fixed order: every card fund update from journalInfo
            // first, then the reversing journal inserts. If the list is run in that order, the
            // inserts read card balances that the updates have already restored, and the balance
            // arithmetic in CARDJOURNALDETAILSQL relies on that.
            List<SqlObject> result = new List<SqlObject>();
            // Reused across rows; every journalInfo row gets a fresh CardEntry assigned here.
            CardEntry entryCard = null;
            // Each journalInfo row gives one card's net effect in a POS flow. It needs
            // FGuestCardId, the principal, present and usable-score balances with their FLast
            // counterparts, and FConsumeScore, in the shape GetConsumeJournalInfo returns. Every
            // value is parsed from its text, so a null in any of them throws before any command is
            // built.
            foreach (DynamicObject item in journalInfo)
            {
                // 更新会员卡表
                entryCard = new CardEntry
                {
                    FID = long.Parse(item["FGuestCardId"].ToString()), // 会员卡号
                    FCurrentBalance = decimal.Parse(item["FPrincipalBalance"].ToString()) - decimal.Parse(item["FLastPrincipalBalance"].ToString())
                                    + decimal.Parse(item["FPresentBalance"].ToString()) - decimal.Parse(item["FLastPresentBalance"].ToString()), //储值余额   
                    FPrincipalBalance = decimal.Parse(item["FPrincipalBalance"].ToString()) - decimal.Parse(item["FLastPrincipalBalance"].ToString()), // 本金余额 
                    FPresentBalance = decimal.Parse(item["FPresentBalance"].ToString()) - decimal.Parse(item["FLastPresentBalance"].ToString()), //赠送余额 
                    FAccumulativeTotalScore = decimal.Parse(item["FConsumeScore"].ToString()),
                    FTotalScore = decimal.Parse(item["FConsumeScore"].ToString()),
                    FUsableTotalScore = decimal.Parse(item["FUsableTotalScore"].ToString()) - decimal.Parse(item["FLastUsableTotalScore"].ToString()),
                    FPresentConsumeAmount = decimal.Parse(item["FPresentBalance"].ToString()) - decimal.Parse(item["FLastPresentBalance"].ToString()),
                    FRelConsumeAmount = decimal.Parse(item["FPrincipalBalance"].ToString()) - decimal.Parse(item["FLastPrincipalBalance"].ToString())
                };
                // The entry holds after-minus-before deltas that CARDFUNDSQL subtracts from the
                // card. Example: last principal 100, principal 70, last present 20, present 10
                // gives principal -30, present -10 and current -40, so the card gains 30, 10 and
                // 40. FACCUMULATIVECONSUME drops by 40 because the same deltas go in as consume
                // amounts. Total and accumulative scores lose FConsumeScore; usable score loses
                // usable minus last usable. Two rows for one card give two separate updates.
                result.Add(GetCardFundSqlObject(entryCard)); // 添加会员卡明细资金
            }
            // 会员卡流水
            int entryCount = journalInfoDetail.Count;
            // With no detail rows, only the fund updates are returned.
            if (entryCount > 0)
            {
                // ToLookup groups detail rows by card id. Groups keep the order in which each card
                // first appears, and rows keep their input order inside a group; the running
                // offsets below depend on that order.
                var groupResult = journalInfoDetail.ToLookup(obj => Convert.ToInt64(obj["FGuestCardId"]));
                // 组合Entry数据
                List<JournalDetailEntry> journalParamter = new List<JournalDetailEntry>();
                // One entry is appended per detail row, group by group, so journalParamter ends
                // with exactly entryCount items in grouped order rather than input order.
                foreach (var cards in groupResult)
                {
                    // Running totals restart at zero for each card, so offsets never mix amounts
                    // from different cards.
                    decimal relConsumeAmount = 0,
                            presentConsumeAmount = 0,
                            pointDecimal = 0,
                            deDuctionDecimal = 0;
                    foreach (DynamicObject card in cards)
                    {
                        // Each entry carries the totals of the rows before it on the same card,
                        // not its own amounts. Example: rows with principal consumption 20 then 10
                        // get offsets 0 and 20. CARDJOURNALDETAILSQL subtracts this offset and the
                        // row's own amount from the card balance to rebuild each reversal's before
                        // and after balances. FSrcID names the original journal row being copied,
                        // and direction "2" is written on every reversal.
                        journalParamter.Add(
                            new JournalDetailEntry
                            {
                                FSrcID = long.Parse(card["FID"].ToString()),
                                FDate = opDate,
                                FDirectionID = "2",
                                FUserID = userID,
                                FRelConsumeAmount = relConsumeAmount,// 已冲销的本金
                                FPresentConsumeAmount = presentConsumeAmount, // 已冲销的赠金
                                FPointDecimal = pointDecimal,
                                FDeDuctionDecimal = deDuctionDecimal
                            });

                        // Totals grow only after the entry is built, which is what keeps each
                        // row's own amounts out of its offset.
                        relConsumeAmount += Convert.ToDecimal(card["FRelConsumeAmount"]);
                        presentConsumeAmount += Convert.ToDecimal(card["FPresentConsumeAmount"]);
                        // Points and deductions accumulate the same way; in the insert, score
                        // columns add the point offset and usable score also subtracts the
                        // deduction offset.
                        pointDecimal += Convert.ToDecimal(card["FPointDecimal"]);
                        deDuctionDecimal += Convert.ToDecimal(card["FDeDuctionDecimal"]);
                    }
                }

                JournalDetailEntry entryDetail = null;
                // Entries are emitted last to first. In the example, with the card restored to
                // principal 100, the 10 row reverses first with before 100-10-20=70 and after
                // 100-20=80. The 20 row follows with before 80 and after 100, so the reversal rows
                // chain from the consumed balance back up to the restored one.
                for (int index = entryCount - 1; index >= 0; index--)
                {
                    // A new FID and bill number are fetched on every pass, inside the loop, so
                    // each reversal row gets its own key. They are drawn under the consume card
                    // journal type.
                    var cardJournalSequences = CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, CardJournalType.CRM_ConsumeCard);
                    // journalParamter holds exactly entryCount items, so every index from
                    // entryCount-1 down to 0 is valid.
                    entryDetail = journalParamter[index];
                    // 流水FID + FBillNo
                    entryDetail.FID = cardJournalSequences.FID;
                    entryDetail.FBillNo = cardJournalSequences.FBillNo;
                    // Uses the JournalDetailEntry overload, which builds CARDJOURNALDETAILSQL. If
                    // FSrcID matches no journal row, that INSERT ... SELECT inserts nothing.
                    result.Add(GetCardJournalSqlObject(entryDetail)); // 添加明细流水
                }
            }
            return result;
        }

        /// <summary>
        /// 会员充值冲销
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="journals"></param>
        /// <returns></returns>
        public List<SqlObject> CardChargeWriteOff(Context ctx, List<DynamicObject> journals)
        {
            // As in CardWriteOff, fund updates are added inside the loop and journal inserts only
            // after it, so the list holds all updates before any insert.
            List<SqlObject> result = new List<SqlObject>();
            // 会员卡流水
            List<JournalDetailEntry> journalParamter = new List<JournalDetailEntry>();
            // Reassigned for each charge row.
            CardEntry entryCard = null;
            // Recomputed for every charge row in the loop.
            decimal operateInvoiceAmt = 0;
            foreach (DynamicObject info in journals)
            {
                // The part of the charge not yet invoiced: the real filling amount minus what
                // CardCommon.GetInvoiceAmtWithJournal returns for this org, POS flow and card.
                // Example: 200 paid with 50 invoiced gives 150. CARDFUNDSQL removes that from
                // FUNINVOICEDAMOUNT and sets 0 when the stored value is not above 150.
                operateInvoiceAmt = Convert.ToDecimal(info["FRealFillingAmount"]) - CardCommon.GetInvoiceAmtWithJournal(ctx, Convert.ToInt64(info["FOrgId"]), info["FPOSFlowId"].ToString(), Convert.ToInt64(info["FGuestCardId"]));
                // Holds the charge's own amounts, not deltas, because CARDFUNDSQL subtracts them.
                // A charge of 200 paid plus 20 present, store amount 220, lowers current balance
                // and accumulated prepay by 220, principal and accumulated principal by 200, and
                // present and accumulated present by 20. Accumulative and usable scores drop by
                // the points granted. FTotalScore is not set on this entry.
                entryCard = new CardEntry
                {
                    FID = long.Parse(info["FGuestCardId"].ToString()), // 会员卡号
                    FCurrentBalance = decimal.Parse(info["FStoreAmount"].ToString()), //本次储值余额   
                    FPrincipalBalance = decimal.Parse(info["FRealFillingAmount"].ToString()), // 本次本金余额 
                    FPresentBalance = decimal.Parse(info["FPresentAmount"].ToString()), //本次赠送余额 
                    FAccumulativeTotalScore = decimal.Parse(info["FPointDecimal"].ToString()),
                    FUsableTotalScore = decimal.Parse(info["FPointDecimal"].ToString()),
                    FStoreAmount = decimal.Parse(info["FStoreAmount"].ToString()),
                    FPrincipalAmount = decimal.Parse(info["FRealFillingAmount"].ToString()),
                    FPresentAmount = decimal.Parse(info["FPresentAmount"].ToString()),
                    FUnInvoicedAmount = operateInvoiceAmt
                };
                // One fund update per charge row; two charges on one card give two updates that
                // together remove both.
                result.Add(GetCardFundSqlObject(entryCard)); // 添加会员卡明细资金

                // Key and bill number come from the store card journal type and are taken per
                // charge row, before the entry is built.
                var cardJournalSequences = CardJournalSequenceAndBillNoHelper.GetCardJournalSequences(ctx, CardJournalType.CRM_StoreCard);
                // FSrcID and FCardJournalId both point at the original charge row, and
                // FCardJournalNo copies its bill number, so the reversal links back to what it
                // reverses. Unlike CardWriteOff, the date is the current time and the user comes
                // from the context. Coupon id and quantity are copied from the charge;
                // Convert.ToInt16 throws for a quantity outside the short range.
                journalParamter.Add(
                    new JournalDetailEntry
                    {
                        FSrcID = long.Parse(info["FID"].ToString()),
                        FDate = DateTime.Now,
                        FDirectionID = "2",
                        FUserID = (int)ctx.UserId,
                        FID = cardJournalSequences.FID, // 主键
                        FBillNo = cardJournalSequences.FBillNo, // 单据编号
                        FCardJournalId = long.Parse(info["FID"].ToString()),
                        FCardJournalNo = info["FBillNo"].ToString(),
                        FCouponId = Convert.ToInt64(info["FCouponId"]),
                        FCouponQty = Convert.ToInt16(info["FCouponQty"])
                    });
            }


            // 储值卡流水明细表
            foreach (JournalDetailEntry entry in journalParamter)
            {
                // Each entry becomes a CHARGECARDJOURNALDETAILSQL insert that copies the original
                // row with op type 'E' and negated amounts. Run after the fund updates, its
                // last-balance columns add the charged amounts back onto the reduced card balance.
                // Its current-balance columns take the card balance as it now stands: a card at
                // 500 reversing a 220 charge shows 500 before and 280 after.
                result.Add(GetChargeCardJournalSqlObject(entry)); // 添加明细流水
            }

            return result;
        }
        /// <summary>
        /// 「 获取创建销售单据的posflowid 」
        /// </summary>
        /// <returns></returns>
        public Object GetMaxPosFlowId(Context ctx, long orgId)
        {
            // The maximum is taken over every row of the journal table. On an empty table the
            // single FMaxPosFlowID value is null.
            string sql = "select max(FPOSFLOWID) FMaxPosFlowID from T_CRM_CARDJOURNALACCOUNT ";
            return DBUtils.ExecuteDynamicObject(ctx, sql);
        }

        /// <summary>
        /// 会员卡信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="guestCardNo"></param>
        /// <param name="date">如果会员卡有效期，new CommonService().GetDate</param>
        /// <returns></returns>
        public DynamicObjectCollection GetCardInfo(Context ctx, string guestCardNo, long orgId, DateTime date = default(DateTime))
        {
            if (date == default(DateTime))
            {
                date = DateTime.Now;
            }
            #region 取会员卡对应的会员信息，以及会员卡的基本信息和阶段消费统计信息
            //FGuestLevelName FLimitAmount FIsPartner FPartnerAmount 暂时不返回
            string queryCardInfo = string.Format(@"
SELECT a.FDOCUMENTSTATUS, a.FFORBIDSTATUS, a.FRPTLOSTSTATUS,a.FFREEZESTATUS, a.FUSEORGID, a.FID fguestcardid, a.FNUMBER fcardno, al.FNAME fcardserino, a.FPassword, 
CONVERT(DECIMAL(23,10), a.FStartTime) fstarttime, CONVERT(DECIMAL(23,10), a.FEndTime) fendtime, 
a.FAccumulativePrepay, FAccumulativePrincipalAmount,  0 FAccumulateivDayconsume, --DC.FAccumulateivDayconsume,
a.FAccumulativeConsume, a.FAccumulativePresent, a.FCurrentBalance, a.FPrincipalBalance,
a.FPresentBalance, GCL.FGuestCardType, GCL.FGuestCardTypeName, a.FOneBillAmount,
a.FDayAmount, a.FLimitTotalAmount, a.FCreditAmount, a.FUsableTotalScore, a.FAccumulativeTotalScore,
a.FTotalScore, a.FPledgeAmount, G.FGuestID
,G.FREFEREES  --推荐人
, G.FGuestNo, G.FGuestName, GL.FGuestLevel, GL.FGuestLevelName, G.FMobile, G.FDescription,
CONVERT(DECIMAL(23,10), G.FBirthday) fbirthday, G.FGenderId, 	0 FLimitAmount --CL.FLimitAmount
, a.FThirdPartyId, a.FThirdPartyType,  a.FInvoicedAmount	, a.FUnInvoicedAmount, a.FVersion
,a.FFREEZEREAL       --冻结本金
,a.FFREEZEPRESENT    --冻结赠金
,a.FFREEZEAMT        --冻结金额
,a.FAvaliPrincipal   --可用本金
,a.FAvaliPresent     --可用赠金
,a.FAvaliAmt         --可用金额
FROM T_CRM_GuestCard a inner JOIN T_CRM_GuestCard_L al ON (a.FID = al.FID AND al.FLocaleID = 2052) 
LEFT OUTER JOIN (SELECT FENTRYID fguestcardtype, FDATAVALUE fguestcardtypename FROM T_BAS_ASSISTANTDATAENTRY_L 
					WHERE (FLOCALEID = 2052 AND FENTRYID IN (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID = 'a5e912a75ed143d39d8eb68cb4008208'))
				)  gcl ON a.FCARDTYPEID = GCL.FGuestCardType 
LEFT OUTER JOIN (SELECT A.FID fguestid,A.FREFEREES, FNumber fguestno, FMASTERID, FName fguestname, FLEVELID fguestlevel, FBirthday, FMobile, FDescription,
				   CASE FGENDERID WHEN 'eb28b65afd62405299f061c9173a81de' THEN 0 ELSE 1 END fgenderid 
				 FROM T_CRM_GUEST A	 LEFT OUTER JOIN T_CRM_GUEST_L AL ON (A.FID = AL.FID AND AL.FLocaleID = 2052) 
				 WHERE ((FDocumentStatus = 'C' AND FForbidStatus = 'A') AND FIsMember = '1')
				 ) g ON G.FMASTERID = (SELECT TOP 1 FMasterID FROM T_CRM_GUEST WHERE FID = A.FGuestID) 
LEFT OUTER JOIN (SELECT FENTRYID fguestlevel, FDATAVALUE fguestlevelname FROM T_BAS_ASSISTANTDATAENTRY_L 
				 WHERE (FLOCALEID = 2052 AND FENTRYID IN (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID = '9d69a3b847634a2dbeec2bea1e8edd88'))
				) gl ON G.FGuestLevel = GL.FGuestLevel 
WHERE (a.FNumber = @FGuestCardNo AND (a.FCREATEORGID=@FOrgId OR a.FUSEORGID = @FOrgId OR EXISTS (SELECT 1 FROM T_CRM_GuestCard_Issue ai WHERE (ai.FID = a.FID AND FIssueOrgID = @FOrgId))))	
",
                                                /*{0}*/orgId);
            // Matches the card by number among cards the org created, uses or was issued, with
            // localized names for FLocaleID 2052. Member data comes from the audited, enabled
            // member that shares the card holder's master id, so member columns are null when no
            // such member exists. Card statuses are returned but not checked here.
            List<SqlParam> paramsCardInfo = new List<SqlParam>() {
                new SqlParam("@FGuestCardNo", DbType.String, guestCardNo), // 会员卡号
                new SqlParam("@FOrgId", DbType.Int64, orgId) // 组织ID
            };
            // Card number and org id are bound as parameters; a card outside the org returns no
            // rows.
            DynamicObjectCollection colsCardInfo = DBUtils.ExecuteDynamicObject(ctx, queryCardInfo, null, null, CommandType.Text, paramsCardInfo.ToArray());
            foreach (DynamicObject cardInfo in colsCardInfo)
            {
                // Mobile numbers are stored encrypted. They are decrypted in place on the returned
                // rows, and rows whose member join left the mobile null are skipped.
                if (cardInfo["FMobile"] != null)
                {
                    cardInfo["FMobile"] = CRMPhoneEncrypt.Decrypt(cardInfo["FMobile"].ToString());
                }
            }
            return colsCardInfo;
            #endregion
        }
        /// <summary>
        /// Marked obsolete with error set to true, so any call that binds to this overload fails to
        /// compile. Unlike the other overloads, it rejects unusable cards itself and reshapes each
        /// row into an anonymous object.
        /// </summary>
        [Obsolete("过时方法弃用，请使用或参考DynamicObjectCollection GetCardInfo()", true)]
        public List<object> GetCardInfo(Context ctx, long orgId, string guestCardNo, DateTime date = default(DateTime))
        {
            if (date == default(DateTime))
            {
                date = DateTime.Now;
            }
            #region 取会员卡对应的会员信息，以及会员卡的基本信息和阶段消费统计信息
            //FGuestLevelName FLimitAmount FIsPartner FPartnerAmount 暂时不返回
            string queryCardInfo = string.Format(@"
SELECT a.FDOCUMENTSTATUS, a.FFORBIDSTATUS, a.FRPTLOSTSTATUS,a.FFREEZESTATUS, a.FUSEORGID, a.FID fguestcardid, a.FNUMBER fcardno, al.FNAME fcardserino, a.FPassword, 
CONVERT(DECIMAL(23,10), a.FStartTime) fstarttime, CONVERT(DECIMAL(23,10), a.FEndTime) fendtime, 
a.FAccumulativePrepay, FAccumulativePrincipalAmount,  0 FAccumulateivDayconsume, --DC.FAccumulateivDayconsume,
a.FAccumulativeConsume, a.FAccumulativePresent, a.FCurrentBalance, a.FPrincipalBalance,
a.FPresentBalance, GCL.FGuestCardType, GCL.FGuestCardTypeName, a.FOneBillAmount,
a.FDayAmount, a.FLimitTotalAmount, a.FCreditAmount, a.FUsableTotalScore, a.FAccumulativeTotalScore,
a.FTotalScore, a.FPledgeAmount, G.FGuestID, G.FGuestNo, G.FGuestName, GL.FGuestLevel, GL.FGuestLevelName, G.FMobile, G.FDescription,
CONVERT(DECIMAL(23,10), G.FBirthday) fbirthday, G.FGenderId, 	0 FLimitAmount --CL.FLimitAmount 	 
, a.FThirdPartyId, a.FThirdPartyType, a.FInvoicedAmount	, a.FUnInvoicedAmount, a.FVersion
, a.FFreezereal        --冻结本金
, a.FFreezepresent     --冻结赠金
, a.FFreezeamt         --冻结金额
, a.FFREEZESTATUS      --冻结状态(区分上面的冻结,此处冻结后,卡不能再消费)
FROM T_CRM_GuestCard a inner JOIN T_CRM_GuestCard_L al ON (a.FID = al.FID AND al.FLocaleID = 2052) 
LEFT OUTER JOIN (SELECT FENTRYID fguestcardtype, FDATAVALUE fguestcardtypename FROM T_BAS_ASSISTANTDATAENTRY_L 
					WHERE (FLOCALEID = 2052 AND FENTRYID IN (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID = 'a5e912a75ed143d39d8eb68cb4008208'))
				)  gcl ON a.FCARDTYPEID = GCL.FGuestCardType 
LEFT OUTER JOIN (SELECT A.FID fguestid, FNumber fguestno, FMASTERID, FName fguestname, FLEVELID fguestlevel, FBirthday, FMobile, FDescription, 
				   CASE FGENDERID WHEN 'eb28b65afd62405299f061c9173a81de' THEN 0 ELSE 1 END fgenderid 
				 FROM T_CRM_GUEST A	 LEFT OUTER JOIN T_CRM_GUEST_L AL ON (A.FID = AL.FID AND AL.FLocaleID = 2052) 
				 WHERE ((FDocumentStatus = 'C' AND FForbidStatus = 'A') AND FIsMember = '1')
				 ) g ON G.FMASTERID = (SELECT TOP 1 FMasterID FROM T_CRM_GUEST WHERE FID = A.FGuestID) 
LEFT OUTER JOIN (SELECT FENTRYID fguestlevel, FDATAVALUE fguestlevelname FROM T_BAS_ASSISTANTDATAENTRY_L 
				 WHERE (FLOCALEID = 2052 AND FENTRYID IN (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID = '9d69a3b847634a2dbeec2bea1e8edd88'))
				) gl ON G.FGuestLevel = GL.FGuestLevel 
WHERE a.FNumber = @FGuestCardNo AND (a.FCREATEORGID=@FOrgId OR a.FUSEORGID = @FOrgId OR EXISTS (SELECT 1 FROM T_CRM_GuestCard_Issue ai WHERE (ai.FID = a.FID AND FIssueOrgID = @FOrgId)))	
",
                                                /*{0}*/orgId);
            List<SqlParam> paramsCardInfo = new List<SqlParam>() {
                new SqlParam("@FGuestCardNo", DbType.String, guestCardNo), // 会员卡号
                new SqlParam("@FOrgId", DbType.Int64, orgId) // 组织ID
            };
            List<object> result = new List<object>();
            DynamicObjectCollection colsCardInfo = DBUtils.ExecuteDynamicObject(ctx, queryCardInfo, null, null, CommandType.Text, paramsCardInfo.ToArray());
            foreach (DynamicObject colCardInfo in colsCardInfo)
            {
                #region 会员卡审状态判断
                // Statuses are checked per row in this order, and the first failure throws with
                // the card number appended: document status other than 'C', forbid status 'B',
                // lost status 'B', then any freeze status other than 'A'. Only a row that passes
                // all four is added.
                if (colCardInfo["FDOCUMENTSTATUS"].ToString() != "C")
                {
                    throw new Exception(string.Format("{0}{1}", "会员卡状态未审核", colCardInfo["fcardno"].ToString()));
                }
                if (colCardInfo["FFORBIDSTATUS"].ToString() == "B")
                {
                    throw new Exception(string.Format("{0}{1}", "会员卡已被禁用", colCardInfo["fcardno"].ToString()));
                }
                if (colCardInfo["FRPTLOSTSTATUS"].ToString() == "B")
                {
                    throw new Exception(string.Format("{0}{1}", "会员卡已挂失", colCardInfo["fcardno"].ToString()));
                }
                if (colCardInfo["FFREEZESTATUS"].ToString() != "A")
                {
                    throw new Exception(string.Format("{0}{1}", "会员卡已冻结", colCardInfo["fcardno"].ToString()));
                }
                #endregion

                // Text fields become empty strings when null. Ids and amounts are parsed from
                // their text, so a null in any of them throws, including FGuestID when no member
                // matched. fcardaccumulativepresentmoney and fcardmaxsinglechange read columns the
                // query sets to the constant 0. fcardtotalscore reads the usable score, and the
                // mobile is decrypted.
                object consumeCardInfo = new
                {
                    fcarduseorgid = long.Parse(colCardInfo["FUSEORGID"].ToString()),
                    fcardguestcardid = long.Parse(colCardInfo["fguestcardid"].ToString()),
                    fcardno = colCardInfo["fcardno"] == null ? "" : colCardInfo["fcardno"].ToString(),
                    fcardserino = colCardInfo["fcardserino"] == null ? "" : colCardInfo["fcardserino"].ToString(),
                    fcardpassword = colCardInfo["FPassword"] == null ? "" : colCardInfo["FPassword"].ToString(),
                    fcardstarttime = colCardInfo["fstarttime"] == null ? "" : colCardInfo["fstarttime"].ToString(),
                    fcardendtime = colCardInfo["fendtime"] == null ? "" : colCardInfo["fendtime"].ToString(),
                    fcardaccumulativeprepaymoney = double.Parse(colCardInfo["FAccumulativePrepay"].ToString()),
                    fcardaccumulativepervemoney = double.Parse(colCardInfo["FAccumulativePrincipalAmount"].ToString()),
                    fcardaccumulativepresentmoney = double.Parse(colCardInfo["FAccumulateivDayconsume"].ToString()),
                    fcardaccumulativeconsumemoney = double.Parse(colCardInfo["FAccumulativeConsume"].ToString()),
                    fcardaccumulativepresentamount = double.Parse(colCardInfo["FAccumulativePresent"].ToString()),
                    fcardinfostorevalue = double.Parse(colCardInfo["FCurrentBalance"].ToString()),
                    fcardinfoprincipalbalance = double.Parse(colCardInfo["FPrincipalBalance"].ToString()),
                    fcardinfopresentbalance = double.Parse(colCardInfo["FPresentBalance"].ToString()),
                    fcardpledgeamt = double.Parse(colCardInfo["FPledgeAmount"].ToString()),
                    fcardtypeid = colCardInfo["FGuestCardType"] == null ? "" : colCardInfo["FGuestCardType"].ToString(),
                    fcardtypename = colCardInfo["FGuestCardTypeName"] == null ? "" : colCardInfo["FGuestCardTypeName"].ToString(),
                    fcardinfochgamt = double.Parse(colCardInfo["FOneBillAmount"].ToString()),
                    fcardinfodaychgamt = double.Parse(colCardInfo["FDayAmount"].ToString()),
                    fcardinfototalchgamt = double.Parse(colCardInfo["FLimitTotalAmount"].ToString()),
                    fcardcreditamt = double.Parse(colCardInfo["FCreditAmount"].ToString()),
                    fcardtotalscore = double.Parse(colCardInfo["FUsableTotalScore"].ToString()),
                    fcardtotalaccscore = double.Parse(colCardInfo["FAccumulativeTotalScore"].ToString()),
                    fcardhavebillamount = double.Parse(colCardInfo["FInvoicedAmount"].ToString()), // 已开票金额
                    fcardnokpbillamount = double.Parse(colCardInfo["FUnInvoicedAmount"].ToString()), // 未开票金额
                    fcardexpscore = double.Parse(colCardInfo["FTotalScore"].ToString()), // 2017-09-30 增加
                    fcardinfoguestid = long.Parse(colCardInfo["FGuestID"].ToString()),
                    fcardguestno = colCardInfo["FGuestNo"] == null ? "" : colCardInfo["FGuestNo"].ToString(),
                    fcardguestname = colCardInfo["FGuestName"] == null ? "" : colCardInfo["FGuestName"].ToString(),
                    fcardguestlevelid = colCardInfo["FGuestLevel"] == null ? "" : colCardInfo["FGuestLevel"].ToString(),
                    fcardguestlevelname = colCardInfo["FGuestLevelName"] == null ? "" : colCardInfo["FGuestLevelName"].ToString(),
                    fcardinfomoablephone = colCardInfo["FMobile"] == null ? "" : CRMPhoneEncrypt.Decrypt(colCardInfo["FMobile"].ToString()),
                    fcardinfobirthday = colCardInfo["fbirthday"] == null ? "" : colCardInfo["fbirthday"].ToString(),
                    fcardinfosex = colCardInfo["FGenderId"] == null ? "" : colCardInfo["FGenderId"].ToString(),
                    fcardmaxsinglechange = double.Parse(colCardInfo["FLimitAmount"].ToString()), // 添加会员卡最大面值
                    fareaname = colCardInfo["FDescription"] == null ? "" : colCardInfo["FDescription"].ToString(), // 都要求返回 FAreaName
                    FFREEZEREAL = double.Parse(colCardInfo["FFREEZEREAL"].ToString()),    //冻结本金
                    FFREEZEPRESENT = double.Parse(colCardInfo["FFREEZEPRESENT"].ToString()),  //冻结赠金     
                    FFREEZEAMT = double.Parse(colCardInfo["FFREEZEAMT"].ToString()),      //冻结金额
                };
                result.Add(consumeCardInfo);
            }
            #endregion
            return result;
        }
        /// <summary>
        /// Finds member cards by mobile number. orgId is formatted into the SQL as a literal, both
        /// as the FShopID column and in the org filter. Only audited, enabled, not lost and not
        /// frozen cards of audited, enabled members are joined. The inner joins drop cards that
        /// have no level name or card type name row. The match compares the stored encrypted mobile
        /// from position 10, 11 characters long, with the encrypted input.
        /// </summary>
        public List<object> GetCheckGuestCardData(Context ctx, long orgId,string Input,int CheckFlag)
        {
            #region 取会员卡对应的会员信息，以及会员卡的基本信息和阶段消费统计信息
            //FGuestLevelName FLimitAmount FIsPartner FPartnerAmount 暂时不返回
            string queryCardInfo = string.Format(@"SELECT  GC.FDOCUMENTSTATUS,GC.FFORBIDSTATUS,GC.FRPTLOSTSTATUS,GC.FFREEZESTATUS, G.FID AS FGuestID, GC.FID AS FGuestCardID, G.FNUMBER AS FGuestNo, Gl.FNAME AS FGuestName,
     G.FLEVELID AS FGuestLevelID, AL.FDATAVALUE AS FGuestLevelName, GCL.FNAME AS FGuestCardSerialNo,
     GC.FNUMBER as FCardNo, 
	 G.FMobile,
	 G.FTEL as FTel, K.FGuestCardTypeName,  {0:G} AS FShopID
     , GC.FFreezereal        --冻结本金
     , GC.FFreezepresent     --冻结赠金
     , GC.FFreezeamt         --冻结金额
     , GC.FAPPID             --开卡公众号ID
     FROM T_CRM_GUEST G INNER JOIN T_CRM_GUEST_L GL ON GL.FID = G.FID 
     Inner JOIN T_BAS_ASSISTANTDATAENTRY_L AL ON AL.FENTRYID = G.FLEVELID 
     Inner JOIN T_CRM_GUESTCARD GC  ON GC.FGUESTID = G.FID 
     --AND GC.FUSEORGID = G.FUSEORGID 
     AND GC.FDOCUMENTSTATUS = 'C' AND GC.FFORBIDSTATUS = 'A' AND GC.FRptLostStatus = 'A' AND GC.FFREEZESTATUS = 'A'
     Inner JOIN T_CRM_GUESTCARD_L  GCL ON GCL.FID= GC.FID 
     --Inner JOIN T_CRM_GUESTCARD_ISSUE CIS ON GC.FID = CIS.FID AND CIS.FISSUEORGID = {0:G}
     Inner JOIN (SELECT FENTRYID AS FGuestCardType,FDATAVALUE AS FGuestCardTypeName FROM T_BAS_ASSISTANTDATAENTRY_L 
     WHERE FLOCALEID=2052 AND FENTRYID in (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY 
     WHERE FID='a5e912a75ed143d39d8eb68cb4008208')) AS K ON K.FGuestCardType= GC.FCardTypeID 
     WHERE  G.FDOCUMENTSTATUS = 'C' AND G. FFORBIDSTATUS = 'A' AND G.FISMEMBER = '1' 
     AND  substring(G.FMOBILE, 10, 11) = @FMobile  AND (
     G.FCREATEORGID =  {0:G} OR g.FUSEORGID=  {0:G} OR EXISTS 
     (SELECT 1 FROM dbo.T_CRM_GUESTCARD_ISSUE ai WHERE (ai.FID= GC.FID AND ai.FISSUEORGID = {0:G})))", orgId);
            // The input is encrypted before binding, so the comparison happens in the stored
            // encrypted form.
            List<SqlParam> paramsCardInfo = new List<SqlParam>() {
                new SqlParam("@FMobile", DbType.String, CRMPhoneEncrypt.Encrypt(Input, false)) // 手机号
            };
            List<object> result = new List<object>();
            DynamicObjectCollection colsCardInfo = DBUtils.ExecuteDynamicObject(ctx, queryCardInfo, null, null, CommandType.Text, paramsCardInfo.ToArray());
            // Audited public app rows are read once, before the loop, and reused to filter every
            // card.
            string queryPub = @"/*dialect*/select t.FPUBLICAPPID,a.FRELATEIONORGID  from T_CRM_PublicApp t 
left join T_CRM_PublicEntity a on t.FID=a.FID
where t.FDOCUMENTSTATUS='C'";
            DynamicObjectCollection colsPub = DBUtils.ExecuteDynamicObject(ctx, queryPub, null, null, CommandType.Text);
            foreach (DynamicObject colCardInfo in colsCardInfo)
            {
                // Each row goes through CardCommon.VerifyCardStatus before it is shaped into a
                // result object.
                CardCommon.VerifyCardStatus(colCardInfo);
                // A null app id is treated as empty, which sends the card straight to the
                // unconditional add below.
                string appStr = colCardInfo["FAPPID"] == null ? "" : colCardInfo["FAPPID"].ToString();
                object consumeCardInfo = new
                {
                    fcardguestid = long.Parse(colCardInfo["FGuestID"].ToString()),
                    fcardguestcardid = long.Parse(colCardInfo["FGuestCardID"].ToString()),
                    fcardguestno = colCardInfo["FGuestNo"].ToString(),
                    fcardguestname = colCardInfo["FGuestName"].ToString(),
                    fcardguestlevelid = colCardInfo["FGuestLevelID"].ToString(),
                    fcardguestlevelname = colCardInfo["FGuestLevelName"].ToString(),
                    fcardguestcardserialno = colCardInfo["FGuestCardSerialNo"].ToString(),
                    fcardcardno = colCardInfo["FCardNo"].ToString(),
                    fcardmobile = CRMPhoneEncrypt.Decrypt(colCardInfo["FMobile"].ToString()),
                    fcardcardtypename = colCardInfo["FGuestCardTypeName"].ToString(),
                    fcardshopid = colCardInfo["FShopID"].ToString(),
                };
                // Filters by the card's opening public app. A card with a blank app id is always
                // returned. With an app id, it is returned only when some audited app row has that
                // id and a relation org of "0" or this org. When there are no app rows at all, the
                // check is skipped and the card is returned. Example: app id X with rows (X, 7)
                // and orgId 5 drops the card; a row (X, 0) keeps it.
                if (!string.IsNullOrEmpty(appStr.Trim()))
                {
                    if (colsPub.Count > 0)
                    {
                        // FRELATEIONORGID is compared as text, so orgId is converted with
                        // ToString. A null relation org in any app row throws here.
                        if (colsPub.Any(x => x["FPUBLICAPPID"].ToString() == appStr && (x["FRELATEIONORGID"].ToString() == "0" || x["FRELATEIONORGID"].ToString() == orgId.ToString())))
                        {
                            result.Add(consumeCardInfo);
                            continue;
                        }
                        else continue;
                    }
                }
                // Reached for blank app ids and when there are no app rows at all.
                result.Add(consumeCardInfo);
            }
            #endregion
            return result;
        }

        /// <summary>
        /// 取得当前消费单的相关记录信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="posFlowID"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetStoreJournalInfo(Context ctx, string posFlowID, long orgId)
        {
            #region 查询当前POS销售单据所产生的流水单记录
            // 先取得POS流水单型所有储值信息
            string queryStoreJournalInfo = string.Format(@"SELECT FORGID,FPOSFlowId,FGuestCardID,FCardNumber,FDirectionId,FReceiptId,FLastCurrentBalance,FLastPrincipalBalance,FLastPresentBalance,FLastAccumulativeTotalScore,FLastTotalScore,FLastUsableTotalScore,FLastTotalScore,fprincipalbalance,fpresentbalance,fusabletotalscore,0 fconsumescore, FWaiter
FROM T_CRM_CARDJOURNALACCOUNT where FORGID=@FOrgId AND FPOSFLOWID=@FPOSFLOWID  AND FBILLTYPEID='{0}'",
                                                      /*{0}*/"f3d3e2e688c441abb293c80a83666f76"
                                                       );
            // Returns every journal row of one POS flow in one org with the fixed bill type id,
            // including balances before and after. fconsumescore is always the constant 0.
            List<SqlParam> paramsStoreJournalInfo = new List<SqlParam>() {
                        new SqlParam("@FPOSFLOWID", DbType.String, posFlowID), // 前台流水号
                        new SqlParam("@FOrgId", DbType.Int64, orgId) // 组织ID
                    };
            // Flow id and org id are bound as parameters.
            return DBUtils.ExecuteDynamicObject(ctx, queryStoreJournalInfo, null, null, CommandType.Text, paramsStoreJournalInfo.ToArray());
            #endregion
        }

        /// <summary>
        /// 取得当前消费单的相关记录信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="posFlowID"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetConsumeJournalInfo(Context ctx, string posFlowID, long orgId)
        {
            #region 查询当前POS销售单据所产生的流水单记录
            // 先取得POS流水单型所有储值信息
            string queryConsumeJournalInfo = string.Format(@"SELECT a.FOrgId,a.FPOSFlowId,a.FGuestCardId,a.FCardNumber,a.FDirectionId,a.FReceiptId
    ,a.FLastCurrentBalance,a.FLastPrincipalBalance,a.FLastPresentBalance,a.FLastAccumulativeTotalScore,a.FLastTotalScore,a.FLastUsableTotalScore
	,CASE a.FDirectionId WHEN '1' then a.FLastPrincipalBalance-b.FPrincipalAmt ELSE a.FPrincipalBalance end FPrincipalBalance
	,CASE a.FDirectionId WHEN '1' then a.FLastPresentBalance-b.FPresentAmt ELSE a.FPresentBalance end FPresentBalance
	,CASE a.FDirectionId WHEN '1' then a.FLastUsableTotalScore+b.FPointDecimal-b.FDeductionDecimal ELSE a.FUsableTotalScore end FUsableTotalScore
	,b.FPointDecimal FConsumeScore,b.FDeductionDecimal
    ,GC.FFORBIDSTATUS as FCardForbidStatus,GC.FDOCUMENTSTATUS AS FCardStatus
	, GC.FThirdPartyType, GC.FThirdPartyId
FROM
(SELECT FOrgId,FPOSFlowId,FGuestCardId,FCardNumber,FDirectionId,FReceiptId,FLastCurrentBalance,FLastPrincipalBalance,FLastPresentBalance,FPrincipalBalance,FPresentBalance 
,FLastAccumulativeTotalScore,FLastTotalScore,FLastUsableTotalScore,FUsableTotalScore,FPointDecimal,FDeductionDecimal
FROM T_CRM_CARDJOURNALACCOUNT 
WHERE FID IN (SELECT MIN(FID) FROM T_CRM_CARDJOURNALACCOUNT WHERE  FORGID=@FOrgId AND FPOSFLOWID=@FPOSFLOWID AND  FBillTypeID ='{0}' GROUP BY FGUESTCARDID,FDIRECTIONID)) a
INNER JOIN 
(
	SELECT FOrgId,FPOSFlowId,FGuestCardId,FDirectionId,sum(FRelconsumeAmount) FPrincipalAmt,sum(FPresentConsumeAmount) FPresentAmt,sum(FPointDecimal) FPointDecimal,sum(FDeductionDecimal) FDeductionDecimal
	FROM T_CRM_CARDJOURNALACCOUNT 
	WHERE FORGID=@FOrgId AND FPOSFLOWID=@FPOSFLOWID AND FBillTypeID ='{0}'
	GROUP BY FOrgId,FPOSFlowId,FGUESTCARDID,FDirectionId
)  b  ON a.FOrgId=b.FOrgId AND a.FPOSFlowId=b.FPOSFlowId AND a.FDirectionId=b.FDirectionId AND a.FGuestCardId=b.FGuestCardId
 INNER JOIN T_CRM_GUESTCARD GC ON a.FGuestCardId=GC.FID",
                                 /*{0}*/"b70985e87d4246bb870a7e4659da3a5a"
                                 );
            // Subquery a takes, per card and direction, the journal row with the lowest FID in the
            // flow; b sums principal, present, points and deductions per card and direction. For
            // direction '1', balances become the first row's last balance minus the sums, and
            // usable score becomes last usable plus points minus deductions. Other directions keep
            // the first row's own values. Example: last principal 100 with rows of 20 and 10 gives
            // 70, which CardWriteOff turns into a delta of -30.
            List<SqlParam> paramsConsumeJournalInfo = new List<SqlParam>() {
                        new SqlParam("@FPOSFLOWID", DbType.String, posFlowID), // 前台流水号
                        new SqlParam("@FOrgId", DbType.Int64, orgId) // 组织ID
                    };
            // Only rows of the fixed bill type are read. FConsumeScore is the summed points, and
            // the card join adds forbid status, document status and third-party fields.
            return DBUtils.ExecuteDynamicObject(ctx, queryConsumeJournalInfo, null, null, CommandType.Text, paramsConsumeJournalInfo.ToArray());
            #endregion
        }

        /// <summary>
        /// 取得当前消费单的相关记录信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="posFlowID"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetJournalInfoDetail(Context ctx, string posFlowID, long orgId)
        {
            #region 查询当前POS销售单据所产生的流水单记录
            // 先取得POS流水单型所有储值信息
            string queryJournalInfoDetail = @"SELECT FID,FGuestCardId,FDirectionId,FOptype,FOpSourceType,FConsumeAmount,FRelConsumeAmount,FPresentConsumeAmount,FPointDecimal,FDeDuctionDecimal
FROM T_CRM_CARDJOURNALACCOUNT
WHERE FORGID = @FOrgId AND FPOSFLOWID=@FPOSFLOWID";
            // Unlike the other flow queries, this one has no bill type filter, so every journal
            // row of the flow in the org comes back. CardWriteOff groups these rows by card and
            // builds its running offsets in the order they arrive.
            List<SqlParam> paramsJournalInfoDetail = new List<SqlParam>() {
                        new SqlParam("@FPOSFLOWID", DbType.String, posFlowID), // 前台流水号
                        new SqlParam("@FOrgId", DbType.Int64, orgId) // 组织ID
                    };
            return DBUtils.ExecuteDynamicObject(ctx, queryJournalInfoDetail, null, null, CommandType.Text, paramsJournalInfoDetail.ToArray());
            #endregion
        }

        /// <summary>
        /// 取得当前消费单的相关记录信息(冲消储值单使用)
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="posFlowId"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetChargeJournalInfoDetail(Context ctx, string posFlowId, long orgId)
        {
            #region 查询当前POS销售单据所产生的流水单记录
            // 先取得POS流水单型所有储值信息
            string queryConsumeJournalInfo = string.Format(
                    @"/*dialect*/select 
					CF.FID, FBillTypeId, FBillNo, FOrgId, FDate, FWorkspaceId, CF.FGuestId, FOpType, FGuestCardId,gc.FNUMBER FCardNumber, FSerialNo,
					CF.FSettleCurrId, CF.FExchangeTypeId, FDirectionId, cf.FOpSourceType, FLastCurrentBalance, FLastPrincipalBalance, FLastPresentBalance,
					FRealFillingAmount, FPresentAmount, FStoreAmount,
					CF.FDeDuctionDecimal,cf.FPushedToOtherRecAmt, cf.FPushedToRecAmt,
					CF.FCurrentBalance, CF.FPrincipalBalance, CF.FPresentBalance, FLastAccumulativeTotalScore,
					FPointRate,CF.FPointDecimal, CF.FAccumulativeTotalScore, CF.FUsableTotalScore,
					FReceiptId, FReceiptAmount, FPOSFlowId, FShopDay, FGuestCardInterId, FCouponId, FCouponQty, FIsCanceled,FCardJournalId, FCardJournalNo
					, gc.FCURRENTBALANCE CardCurrentBalance, gc.FPRINCIPALBALANCE CardPrincipalBalance, gc.FPRESENTBALANCE CardPresentBalance, gc.FUSABLETOTALSCORE CardUsableTotalScore, gc.FACCUMULATIVETOTALSCORE CardAccumulativeTotalScore
					, (((ASCII(UPPER(GC.FDOCUMENTSTATUS))-67) | (ASCII(UPPER(GC.FFORBIDSTATUS))-65)) | ( (ASCII(UPPER(GC.FRPTLOSTSTATUS))-65) | (ASCII(UPPER(GC.FFREEZESTATUS))-65))) CardStatus
					, cf.FRECHARGETICKETNUM
					, st.FSETTLECATEGORY
                    , ISNULL(a.FUNFREEZECONDITION,100) as FUNFREEZECONDITION
					 from T_CRM_CARDJOURNALACCOUNT cf
					 left join T_CRM_GUESTCARD gc on gc.FID = cf.FGUESTCARDID
					 left join T_BD_SETTLETYPE st on st.FID	= cf.FRECEIPTID
                     left join (select FSTOREBILLFID,FUNFREEZECONDITION from T_CRM_CARDFREEZEFUNDS group by FSTOREBILLFID,FUNFREEZECONDITION) a on a.FSTOREBILLFID=cf.FID	 
					where FPOSFLOWID=@FPOSFLOWID and FORGID={0} and FBILLTYPEID='f3d3e2e688c441abb293c80a83666f76';"
                    , orgId);
            // orgId is formatted into the text and the flow id is a parameter. CardStatus is 0
            // only when document status is 'C' and forbid, lost and freeze statuses are all 'A'.
            // Each uppercased letter's ASCII code minus 67 or 65 is zero only for that letter, and
            // the OR of the four differences is zero only when all are. Example: forbid status 'B'
            // gives 66-65=1, so CardStatus is nonzero.
            List<SqlParam> paramsChargeJournalInfo = new List<SqlParam>() {
                        new SqlParam("@FPOSFLOWID", DbType.String, posFlowId) // 前台流水号
                    };
            // Left joins keep journal rows whose card or settle type is missing.
            // FUNFREEZECONDITION is 100 when the row has no freeze record. A row with several
            // distinct freeze conditions appears once per condition.
            return DBUtils.ExecuteDynamicObject(ctx, queryConsumeJournalInfo, null, null, CommandType.Text, paramsChargeJournalInfo.ToArray());
            #endregion
        }
        #endregion

        #region 流水方法
        /// <summary>
        /// 储值卡流水插入语句SQL
        /// </summary>
        /// <param name="entry">储值卡流水条目</param>
        /// <returns></returns>
        public SqlObject GetCardJournalSqlObject(JournalEntry entry)
        {
            // Binds one parameter per placeholder of CARDJOURNALSQL; the entry must already carry
            // its FID and bill number. The SQL itself fixes business status '0', an empty note and
            // document status 'C'. It writes FGUESTCARDID into both card id columns and uses
            // FUSERID and FDATE as creator, modifier and approver with their dates. The WeChat
            // name, app id and third-party flow id are coalesced to empty strings.
            List<SqlParam> paramList = new List<SqlParam>
                    {
                        new SqlParam("@FID",DbType.Int64,entry.FID),
                        new SqlParam("@FBILLTYPEID",DbType.String,entry.FBillTypeID),
                        new SqlParam("@FBILLNO", DbType.String, entry.FBillNo),
                        new SqlParam("@FORGID", DbType.Int64, entry.FOrgID),
                        new SqlParam("@FDATE", DbType.DateTime, entry.FDate),
                        new SqlParam("@FWORKSPACEID", DbType.Int32, entry.FWorkSpaceID),
                        new SqlParam("@FGUESTID", DbType.Int32, entry.FGuestID),
                        new SqlParam("@FUSERID", DbType.Int32, entry.FUserID),
                        new SqlParam("@FOPTYPE", DbType.String, entry.FOpType),
                        new SqlParam("@FGUESTCARDID", DbType.Int64, entry.FGuestCardID),
                        new SqlParam("@FCARDNUMBER", DbType.String, entry.FCardNumber),
                        new SqlParam("@FSERIALNO", DbType.String, entry.FSerialNo),
                        new SqlParam("@FSETTLECURRID", DbType.Int64, entry.FSettleCurrID),
                        new SqlParam("@FEXCHANGETYPEID", DbType.Int64, entry.FExchangeTypeID),
                        new SqlParam("@FDIRECTIONID", DbType.String, entry.FDirectionID),
                        new SqlParam("@FLASTCURRENTBALANCE", DbType.Decimal, entry.FLastCurrentBalance),
                        new SqlParam("@FLASTPRINCIPALBALANCE", DbType.Decimal, entry.FLastPrincipalBalance),
                        new SqlParam("@FLASTPRESENTBALANCE", DbType.Decimal, entry.FLastPresentBalance),
                        new SqlParam("@FREALFILLINGAMOUNT", DbType.Decimal, entry.FRealFillingAmount),

                        new SqlParam("@FPRESENTRATE", DbType.Decimal, entry.FPresentRate),
                        new SqlParam("@FPRESENTAMOUNT", DbType.Decimal, entry.FPresentAmount),
                        new SqlParam("@FSTOREAMOUNT", DbType.Decimal, entry.FStoreAmount),
                        new SqlParam("@FCONSUMEAMOUNT", DbType.Decimal, entry.FConsumeAmount),
                        new SqlParam("@FCOUPONAMOUNT", DbType.Decimal, entry.FCouponAmount),
                        new SqlParam("@FRELCONSUMEAMOUNT", DbType.Decimal, entry.FRelConsumeAmount),
                        new SqlParam("@FPRESENTCONSUMEAMOUNT", DbType.Decimal, entry.FPresentConsumeAmount),
                        new SqlParam("@FREFUNDAMOUNT", DbType.Decimal, entry.FReFundAmount),
                        new SqlParam("@FPROCEDUREFEEAMOUNT", DbType.Decimal, entry.FProcedureFeeAmount),
                        new SqlParam("@FACTUALREFUNDAMOUNT", DbType.Decimal, entry.FActualRefundAmount),
                        new SqlParam("@FCURRENTBALANCE", DbType.Decimal, entry.FCurrentBalance),
                        new SqlParam("@FPRINCIPALBALANCE", DbType.Decimal, entry.FPrincipalBalance),
                        new SqlParam("@FPRESENTBALANCE", DbType.Decimal, entry.FPresentBalance),

                        new SqlParam("@FLASTTOTALSCORE", DbType.Decimal, entry.FLastTotalScore),
                        new SqlParam("@FLASTACCUMULATIVETOTALSCORE", DbType.Decimal, entry.FLastAccumulativeTotalScore),
                        new SqlParam("@FLASTUSABLETOTALSCORE", DbType.Decimal, entry.FLastUsableTotalScore),
                        new SqlParam("@FPOINTRATE", DbType.Decimal, entry.FPointRate),
                        new SqlParam("@FPOINTDECIMAL", DbType.Decimal, entry.FPointDecimal),
                        new SqlParam("@FDEDUCTIONDECIMAL", DbType.Decimal, entry.FDeductionDecimal),
                        new SqlParam("@FACCUMULATIVETOTALSCORE", DbType.Decimal, entry.FAccumulativeTotalScore),
                        new SqlParam("@FUSABLETOTALSCORE", DbType.Decimal, entry.FUsableTotalScore),
                        new SqlParam("@FTOTALSCORE", DbType.Decimal, entry.FTotalScore),
                        new SqlParam("@FRECEIPTUSERID", DbType.Int32, entry.FReceiptUserID),
                        new SqlParam("@FRECEIPTTIME", DbType.DateTime, entry.FReceiptTime),
                        new SqlParam("@FRECEIPTID", DbType.Int32, entry.FReceiptID),
                        new SqlParam("@FRECEIPTAMOUNT", DbType.Decimal, entry.FReceiptAmount),

                        new SqlParam("@FFINDREDEEMAMOUNT", DbType.Decimal, entry.FFindRedeemAmount),

                        new SqlParam("@FRELATEDAMOUNT", DbType.Decimal, entry.FRelatedAmount),
                        new SqlParam("@FRECEIPTBILLAMOUNT", DbType.Decimal, entry.FReceiptBillAmount),

                        new SqlParam("@FPOSFLOWID",DbType.String,entry.FPOSFlowId),
                        new SqlParam("@FPOSBILLID",DbType.String,entry.FPOSBillId),
                        new SqlParam("@FPOSBILLNO",DbType.String,entry.FPOSBillNo),
                        new SqlParam("@FPOSBILLAMT",DbType.Decimal,entry.FPOSBillAmt),
                        new SqlParam("@FSHOPDAY",DbType.DateTime,entry.FShopDay),
                        new SqlParam("@FMORECOUNT",DbType.String,entry.FMoreCount),
                        new SqlParam("@FINVOICEDAMOUNT",DbType.Decimal,entry.FInvoicedAmount),

                        new SqlParam("@FCONSUMETYPE",DbType.String,entry.FConsumeType),
                        new SqlParam("@FCONSUMEPERCENT",DbType.String,entry.FConsumePercent),
                        new SqlParam("@FWAITER",DbType.Int64,entry.FWaiter),
                        new SqlParam("@FOPSOURCETYPE",DbType.String,entry.FOpSourceType),
                        new SqlParam("@FISCREDITSTORE",DbType.String,entry.FIsCreditStore),
                        new SqlParam("@FCREDITGUEST",DbType.Int64,entry.FCreditGuest),
                        new SqlParam("@FABSTRACT",DbType.String,entry.FAbstract),
                        new SqlParam("@FSETTLEORGID",DbType.Int32,entry.FSettleOrgId), // 结算组织ID（收款账户对应管理组织）
                        new SqlParam("@FPAYORGID",DbType.Int32,entry.FPayOrgId), // 付款组织（前端的商户组织）

                        new SqlParam("@FUSERTOKEN",DbType.String,entry.FUserToken),
                        new SqlParam("@FCOUPONID",DbType.Int32,entry.FCouponId),
                        new SqlParam("@FCOUPONQTY",DbType.Int16,entry.FCouponQty),
                        new SqlParam("@FPOSCardless",DbType.String,entry.FPOSCardless),
                        new SqlParam("@FRECHARGETICKETNUM",DbType.Int32,entry.FRechargeTicketNum), // 充值赠送券数量
                        new SqlParam("@FWECHATPUBLICNAME", DbType.String, entry.FWechatPublicName??""), // 微信公众号名称
                        new SqlParam("@FWECHATPUBLICAPPID", DbType.String, entry.FWechatPublicAPPID??""), // 微信公众号APPID
                        new SqlParam("@FTHIRDFLOWID", DbType.String, entry.FThirdFlowId??"")// 第三方流水
                    };

            // Nothing runs here; the SqlObject only pairs the fixed insert text with these
            // parameters.
            return new SqlObject(CARDJOURNALSQL, paramList);
        }

        /// <summary>
        /// 储值卡流水明细插入语句SQL
        /// </summary>
        /// <param name="entry">储值卡流水条目</param>
        /// <returns></returns>
        public SqlObject GetCardJournalSqlObject(JournalDetailEntry entry)
        {
            // Only ten values are bound: new key, bill number, date, user, direction and the four
            // running offsets. Everything else is copied from the source row FSrcId joined to its
            // card, with amounts negated. Before and after balances are the card's balance at
            // execution minus the offsets and the source row's own amounts. Scores go the other
            // way: they add point offsets, and usable score also subtracts deductions.
            List<SqlParam> paramList = new List<SqlParam>
                    {
                        new SqlParam("@FSrcId", DbType.Int64, entry.FSrcID),
                        new SqlParam("@FID",DbType.Int64,entry.FID),
                        new SqlParam("@FBILLNO", DbType.String, entry.FBillNo),
                        new SqlParam("@FDATE", DbType.DateTime, entry.FDate),
                        new SqlParam("@FUSERID", DbType.Int32, entry.FUserID),
                        new SqlParam("@FDIRECTIONID", DbType.String, entry.FDirectionID),
                        new SqlParam("@FRelConsumeAmount", DbType.Decimal, entry.FRelConsumeAmount),
                        new SqlParam("@FPresentConsumeAmount", DbType.Decimal, entry.FPresentConsumeAmount),
                        new SqlParam("@FPointDecimal", DbType.Decimal, entry.FPointDecimal),
                        new SqlParam("@FDeDuctionDecimal", DbType.Decimal, entry.FDeDuctionDecimal)
                    };

            // If FSrcId has no row, the INSERT ... SELECT inserts nothing and raises no error.
            return new SqlObject(CARDJOURNALDETAILSQL, paramList);
        }

        /// <summary>
        /// 储值卡明细充值流水表
        /// </summary>
        /// <param name="entry">储值卡流水条目</param>
        /// <returns></returns>
        public SqlObject GetChargeCardJournalSqlObject(JournalDetailEntry entry)
        {
            // Binds the same ten values as the detail overload plus coupon id and quantity and the
            // id and bill number of the reversed charge. CHARGECARDJOURNALDETAILSQL writes op type
            // 'E' and copies the source type into the new row.
            List<SqlParam> paramList = new List<SqlParam>
            {
                new SqlParam("@FSrcId", DbType.Int64, entry.FSrcID),
                new SqlParam("@FID",DbType.Int64,entry.FID),
                new SqlParam("@FBILLNO", DbType.String, entry.FBillNo),
                new SqlParam("@FDATE", DbType.DateTime, entry.FDate),
                new SqlParam("@FUSERID", DbType.Int32, entry.FUserID),
                new SqlParam("@FDIRECTIONID", DbType.String, entry.FDirectionID),
                new SqlParam("@FRelConsumeAmount", DbType.Decimal, entry.FRelConsumeAmount),
                new SqlParam("@FPresentConsumeAmount", DbType.Decimal, entry.FPresentConsumeAmount),
                new SqlParam("@FPointDecimal", DbType.Decimal, entry.FPointDecimal),
                new SqlParam("@FDeDuctionDecimal", DbType.Decimal, entry.FDeDuctionDecimal),
                new SqlParam("@FCouponId", DbType.Int64, entry.FCouponId),
                new SqlParam("@FCouponQty", DbType.Int16, entry.FCouponQty),
                new SqlParam("@FCARDJOURNALID", DbType.Int64, entry.FCardJournalId),
                new SqlParam("@FCARDJOURNALNO", DbType.String, entry.FCardJournalNo)
            };

            // As with the consume reversal, a source id with no journal row produces an insert
            // that affects nothing.
            return new SqlObject(CHARGECARDJOURNALDETAILSQL, paramList);
        }
        #endregion

        #region 卡相关方法
        /// <summary>
        /// 取会员卡信息
        /// </summary>
        /// <param name="entry">储值卡条目</param>
        /// <returns></returns>
        public SqlObject GetCardSqlObject(CardEntry entry)
        {
            // CARDSQL sets balances and scores to the absolute values given and adds store,
            // present, principal, consumption and invoice amounts onto the running totals. It
            // updates only while FVERSION still equals entry.FVersion, writing FVersion+1, so the
            // caller must pass the version it read. If another write has bumped the version, zero
            // rows change. Pledge amount is overwritten, not added.
            List<SqlParam> paramList = new List<SqlParam>
                    {
                        new SqlParam("@FID", DbType.Int64, entry.FID),
                        new SqlParam("@FCURRENTBALANCE", DbType.Decimal, entry.FCurrentBalance),
                        new SqlParam("@FPRINCIPALBALANCE", DbType.Decimal, entry.FPrincipalBalance),
                        new SqlParam("@FPRESENTBALANCE", DbType.Decimal, entry.FPresentBalance),

                        new SqlParam("@FTOTALSCORE", DbType.Decimal, entry.FTotalScore),
                        new SqlParam("@FACCUMULATIVETOTALSCORE", DbType.Decimal, entry.FAccumulativeTotalScore),
                        new SqlParam("@FUSABLETOTALSCORE", DbType.Decimal, entry.FUsableTotalScore),

                        new SqlParam("@FStoreAmount", DbType.Decimal, entry.FStoreAmount),
                        new SqlParam("@FPrincipalAmount", DbType.Decimal, entry.FPrincipalAmount),
                        new SqlParam("@FPresentAmount", DbType.Decimal, entry.FPresentAmount),
                        new SqlParam("@FRelConsumeAmount", DbType.Decimal, entry.FRelConsumeAmount),
                        new SqlParam("@FPresentConsumeAmount", DbType.Decimal, entry.FPresentConsumeAmount),
                        new SqlParam("@FUnInvoicedAmount", DbType.Decimal, entry.FUnInvoicedAmount),

                        new SqlParam("@FINVOICEDAMOUNT", DbType.Decimal, entry.FInvoicedAmount),
                        new SqlParam("@FPLEDGEAMOUNT", DbType.Decimal, entry.FPledgeAmount),
                        new SqlParam("@FVERSION", DbType.Int32, entry.FVersion)
                    };

            return new SqlObject(CARDSQL, paramList);
        }

        /// <summary>
        /// 取会员卡资金
        /// </summary>
        /// <param name="entry">储值卡条目</param>
        /// <returns></returns>
        public SqlObject GetCardFundSqlObject(CardEntry entry)
        {
            // CARDFUNDSQL subtracts every amount from the current balances, so callers pass
            // deltas. A negative delta increases the balance. FPLEDGEAMOUNT is subtracted too, so
            // an unset pledge amount leaves the stored one as it is.
            List<SqlParam> paramList = new List<SqlParam>
                    {
                        new SqlParam("@FID", DbType.Int64, entry.FID),
                        new SqlParam("@FCURRENTBALANCE", DbType.Decimal, entry.FCurrentBalance),
                        new SqlParam("@FPRINCIPALBALANCE", DbType.Decimal, entry.FPrincipalBalance),
                        new SqlParam("@FPRESENTBALANCE", DbType.Decimal, entry.FPresentBalance),

                        new SqlParam("@FTOTALSCORE", DbType.Decimal, entry.FTotalScore),
                        new SqlParam("@FACCUMULATIVETOTALSCORE", DbType.Decimal, entry.FAccumulativeTotalScore),
                        new SqlParam("@FUSABLETOTALSCORE", DbType.Decimal, entry.FUsableTotalScore),

                        new SqlParam("@FStoreAmount", DbType.Decimal, entry.FStoreAmount),
                        new SqlParam("@FPrincipalAmount", DbType.Decimal, entry.FPrincipalAmount),
                        new SqlParam("@FPresentAmount", DbType.Decimal, entry.FPresentAmount),
                        new SqlParam("@FRelConsumeAmount", DbType.Decimal, entry.FRelConsumeAmount),
                        new SqlParam("@FPresentConsumeAmount", DbType.Decimal, entry.FPresentConsumeAmount),

                        new SqlParam("@FPLEDGEAMOUNT", DbType.Decimal, entry.FPledgeAmount),
                        new SqlParam("@FUNINVOICEDAMOUNT", DbType.Decimal, entry.FUnInvoicedAmount) // 未开票余额
                    };

            // FUNINVOICEDAMOUNT is lowered only while it stays above the parameter; otherwise it
            // is set to 0. For example, 100 less 150 gives 0, and a parameter of 0 leaves a
            // positive value unchanged. FVERSION is incremented with no version condition, so a
            // CARDSQL update prepared with the earlier version then matches no row.
            return new SqlObject(CARDFUNDSQL, paramList);
        }
        #endregion

        /// <summary>
        /// 「 取销售单菜品组合信息 」
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="foodid"></param>
        /// <returns></returns>
        public List<object> GetFoodCombineInfo(Context ctx, int foodid)
        {
            // Reads combination rows left-joined to food definitions on FOGNO. Number, name and
            // price are null when the definition is missing.
            string sql = @"SELECT FENTRYID,FOGNO,b.FNUMBER,FNAME,b.FPRICE,QTY,AMT,pf.FOODID,SELECTQTY,MUTEXGROUP,ISSELECT,FISDEFAULTFOOD FROM POS_FoodCombine pf
            LEFT JOIN (SELECT a.FOODID,a.FNUMBER,a.FPRICE,al.FNAME FROM POS_FOODDEF a LEFT JOIN POS_FOODDEF_l al ON a.FOODID=al.FOODID ) b ON pf.FOGNO=b.FOODID";
            // foodid 0 returns every combination. Any other value is appended to the text as a
            // number and filters on it.
            if (foodid != 0)
                sql += " where pf.FOODID= " + foodid;
            var result = new List<object>();
            var rows = DBUtils.ExecuteDynamicObject(ctx, sql);
            foreach (var row in rows)
            {
                // Numeric columns are parsed from their text, so a null number or price from the
                // left join throws. Name and the two flags fall back to empty strings.
                var con = new
                {
                    fentryid = long.Parse(row["FENTRYID"].ToString()),
                    fogno = long.Parse(row["FOGNO"].ToString()),
                    fnumber = long.Parse(row["FNUMBER"].ToString()),
                    fname = row["FNAME"] == null ? "" : row["FNAME"].ToString(),
                    fprice = double.Parse(row["FPRICE"].ToString()),
                    qty = double.Parse(row["QTY"].ToString()),
                    amt = double.Parse(row["AMT"].ToString()),
                    foodid = long.Parse(row["FOODID"].ToString()),
                    selectqty = double.Parse(row["SELECTQTY"].ToString()),
                    mutexgroup = long.Parse(row["MUTEXGROUP"].ToString()),
                    isselect = row["ISSELECT"] == null ? "" : row["ISSELECT"].ToString(),
                    isdefaultfood = row["FISDEFAULTFOOD"] == null ? "" : row["FISDEFAULTFOOD"].ToString()
                };
                result.Add(con);
            }
            return result;
        }

        #region GetCardInfo
        /// <summary>
        /// GetCardInfo
        /// （会员卡核销，提前付款退款消费会员卡需要手动会员卡号时，根据记录信息验证会员是否有此卡）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="guestCardNo"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetCardInfo(Context ctx, string guestCardNo, long orgId)
        {
            #region 取会员卡对应的会员信息，以及会员卡的基本信息和阶段消费统计信息
            // Verification lookup returning use org, id and number of a card that is audited,
            // enabled and not reported lost, and used by or issued to the org. Freeze status is
            // not checked, and unlike the longer overload, being the creating org alone does not
            // qualify. A call with (ctx, string, long) binds here rather than to the overload with
            // the optional date, because C# prefers a candidate that needs no default arguments.
            string queryCardInfo = string.Format(
                                                 @"SELECT a.FUSEORGID,a.FID as FGuestCardId,a.FNUMBER as FCardNo  
                         FROM T_CRM_GuestCard a WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS = 'A' And a.FRptLostStatus='A'
                         AND a.FNumber=@FGuestCardNo AND (a.FUSEORGID=@FOrgId OR EXISTS (SELECT 1 FROM T_CRM_GuestCard_Issue ai WHERE ai.FID=a.FID AND FIssueOrgID=@FOrgId))"
                                                );
            List<SqlParam> paramsCardInfo = new List<SqlParam>() {
                new SqlParam("@FGuestCardNo", DbType.String, guestCardNo), // 会员卡号
                new SqlParam("@FOrgId", DbType.Int64, orgId) // 组织ID
            };
            DynamicObjectCollection colsCardInfo = DBUtils.ExecuteDynamicObject(ctx, queryCardInfo, null, null, CommandType.Text, paramsCardInfo.ToArray());
            return colsCardInfo;
            #endregion
        }
        #endregion

        #region 最后消费单获取，防止最后消费单重复提交相关方法
        /// <summary>
        ///  GetRecord
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="cardId">会员卡ID</param>
        /// <param name="storeAmount">储值发生额(订单付款金额)-负值</param>
        /// <param name="receiptId">结算方式ID：微信/支付宝结算方式ID</param>
        /// <returns></returns>
        public string GetRecord(Context ctx, long cardId, decimal storeAmount, int receiptId)
        {
            // Counts journal rows for this card with the same store amount and receipt id created
            // in the last ten minutes, up to now. All three values are formatted into the SQL
            // text. Example: a row created five minutes ago with store amount -25 and receipt 3
            // makes GetRecord(ctx, id, -25, 3) return "1"; at eleven minutes it returns "0".
            string chkSql = string.Format(@"SELECT count(FID) FROM T_CRM_CARDJOURNALACCOUNT WHERE FGUESTCARDID={0} AND FSTOREAMOUNT={1} AND FRECEIPTID={2} and  FCREATEDATE<=GETDATE() AND FCREATEDATE >DATEADD(MINUTE,-10,GETDATE()) ",
                                          cardId, storeAmount, receiptId);
            // An empty parameter list, since every value is already in the text.
            List<SqlParam> paramsCardJournal = new List<SqlParam>();
            // Stays "0" unless a matching row is counted.
            string result = "0";
            DynamicObjectCollection colsCardJournal = DBUtils.ExecuteDynamicObject(ctx, chkSql, null, null, CommandType.Text, paramsCardJournal.ToArray());
            if (colsCardJournal.Count > 0)
            {
                // The count is the first column of the single row the aggregate returns.
                int count = Convert.ToInt32(colsCardJournal[0][0]);
                if (count > 0)
                {
                    result = "1"; // 有相同的记录
                }
            }
            return result;
        }
        #endregion

        #region 判断POS流水ID是否已存在(防止单据重复提交)
        /// <summary>
        /// FPosFlowIdIsExists
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="fposflowid"></param>
        /// <returns></returns>
        public bool FPosFlowIdIsExists(Context ctx, string fposflowid, long orgid, string billtypeid)
        {
            // Selects 1 for each row with this org, bill type and POS flow id. The org is
            // formatted into the text; the other two are parameters.
            string sql = string.Format(@"/*dialect*/ select 1 from T_CRM_CARDJOURNALACCOUNT where FORGID={0} and FBILLTYPEID=@FBILLTYPEID and FPOSFLOWID=@FPOSFLOWID;", orgid);
            List<SqlParam> paramsFlow = new List<SqlParam>() {
                new SqlParam("@FBILLTYPEID", DbType.String, billtypeid),
                new SqlParam("@FPOSFLOWID", DbType.String, fposflowid)
            };
            // The result type is bool, taken from the false argument, and a found row yields the
            // selected 1.
            return DBUtils.ExecuteScalar(ctx, sql, false, paramsFlow.ToArray());
        }
        #endregion

        #region GetWorkStationData更新时增加1-存储22最大值，2-POS流水最大值
        /// <summary>
        /// 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public List<object> GetPosBillMaxID(Context ctx, long orgId)
        {
            // Returns one row per named table with its maximum id in this shop or org; ISNULL
            // turns an empty table's maximum into 0. All seven placeholders receive orgId, with
            // SYS_Logs filtered on FORGID and the rest on FSHOPID. Each branch yields exactly one
            // aggregate row with a distinct name, so UNION keeps all seven.
            string chkSql = string.Format(@"SELECT Name AS FName, ISNULL(maxId, 0) AS FMaxID FROM (
                SELECT 'pos_bill' AS Name, MAX(billid) as maxId From POS_bill where FSHOPID={0:G}
                UNION
                select 'pos_billfood' AS Name, MAX(ORDERID) as maxId From pos_billfood where FSHOPID={1:G}
                UNION
                select 'POS_BILLBALANCE' AS Name, MAX(BLNCID) as maxId From POS_BILLBALANCE where FSHOPID={2:G}
                UNION
                select 'POS_BILLINVOICE' AS Name, MAX(INVID) as maxId From POS_BILLINVOICE where FSHOPID={3:G}
                UNION
                select 'POS_BILLSTATE' AS Name, MAX(BILLSTATEID) as maxId From POS_BILLSTATE where FSHOPID={4:G}
                UNION
                SELECT 'SYS_Logs' AS Name, MAX(FLOGSID) as maxId From SYS_Logs where FORGID={5:G}
                UNION
                select 'POS_BookBalance' AS Name, MAX(FBKBID) as maxId From POS_BookBalance where FSHOPID={6:G}
                ) A", orgId, orgId, orgId, orgId, orgId, orgId, orgId);
            List<object> result = new List<object>();
            DynamicObjectCollection cols = DBUtils.ExecuteDynamicObject(ctx, chkSql);
            foreach (DynamicObject row in cols)
            {
                // long.Parse always gets a number here because ISNULL replaces a missing maximum
                // with 0.
                var con = new
                {
                    fname = row["FName"] == null ? "" : row["FName"].ToString(),
                    fmaxid = long.Parse(row["FMaxID"].ToString())
                };
                result.Add(con);
            }
            return result;
        }
        #endregion
        #region Lic相关方法
        /// <summary>
        /// Static, so one instance is created for the class and shared by every CardJournalService.
        /// </summary>
        private static CommonService common = new CommonService();
        /// <summary>
        /// Static lock shared by all instances in the process; GetLICInfoString_Old holds it while
        /// it forbids surplus devices.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// 取得序列号
        /// </summary>
        /// <returns></returns>
        public static string GetLICInfoString(Context ctx, ContactInfo contactInfo)
        {
            // The license text is built inside the token callback and captured through these
            // locals. If the callback never assigns result, an empty string is returned.
            string result = "";
            string sExpireDate = "";
            string UserName = "";
            string RegUsers = "";
            string FVersion = "";
            // Error template: the four data keys stay empty, and only FCode, FMessage and the
            // license and used counts are filled, in that placeholder order.
            string sErrResult = "ExpireDate=\r\n" +
                                "UserName=\r\n" +
                                "RegUsers=\r\n" +
                                "FVersion=\r\n" +
                                "FCode={0:G}\r\n" +
                                "FMessage={1:G}\r\n" +
                                "Licensecount={2:G}\r\n" +
                                "Usedcount={3:G}";

            // Each early return leaves the callback with result holding the error text, so none of
            // the later checks run.
            contactInfo.PostData.HandleToken(
                filter =>
                {
                    long orgId = 0;
                    // The org id comes from the FOrgId value in the token's filter.
                    orgId = filter.GetValue<long>("FOrgId");

                    string sql = "select * from t_talnovel_Storesn";
                    DynamicObjectCollection columsobj = DBUtils.ExecuteDynamicObject(ctx, sql); // 序列号
                    // Code 101 when the serial table has no row.
                    if (columsobj.Count() <= 0)
                    {
                        result = string.Format(sErrResult, "101", "序列号信息为空,请输入序列号信息", 0, 0);
                        return;
                    }
                    else
                    {
                        // Only the first row of t_talnovel_Storesn is used. Its SN is both the UserName
                        // field and the AES key for the encrypted values.
                        UserName = columsobj[0]["SN"].ToString();
                        if (UserName.Trim() == "")
                        {
                            // A blank serial also gives 101, since it is needed as the encryption
                            // key below.
                            result = string.Format(sErrResult, "101", "序列号信息为空,请输入序列号信息", 0, 0);
                            return;
                        }
                    }
                    UpdateOrderInformation loader = new UpdateOrderInformation();
                    // Loads the shop's license data and registered machines for this org.
                    ShopMachineInfo shopMachineInfo = loader.ShopGetWorkStationData(orgId.ToString(), ctx, "POSYDT");
                    // Any code other than "1" is passed back with its own message and counts.
                    if (shopMachineInfo.code.Trim() != "1")
                    {
                        result = string.Format(sErrResult, shopMachineInfo.code.Trim(), shopMachineInfo.message, shopMachineInfo.licensecount, shopMachineInfo.usedcount);
                        return;
                    }
                    sExpireDate = shopMachineInfo.end_time;
                    FVersion = shopMachineInfo.fversion;
                    // 102 when the license has no expiry.
                    if (sExpireDate.Trim() == "")
                    {
                        result = string.Format(sErrResult, "102", "门店 LIC 有效期为空", shopMachineInfo.licensecount, shopMachineInfo.usedcount);
                        return;
                    }

                    // 103 when the machine list is null or empty or the registration count is not
                    // positive.
                    if (shopMachineInfo.shopMachineList == null || shopMachineInfo.shopMachineList.Count() <= 0 || shopMachineInfo.regCount <= 0)
                    {
                        result = string.Format(sErrResult, "103", "门店注册设备数为0", shopMachineInfo.licensecount, shopMachineInfo.usedcount);
                        return;
                    }
                    // Only machines with status "0" are listed, as "name,id,type" entries joined
                    // by semicolons. Example: two such machines give "P1,11,T;P2,12,T".
                    for (int i = 0; i < shopMachineInfo.shopMachineList.Count(); i++)
                    {
                        if (shopMachineInfo.shopMachineList[i].status != "0")
                        {
                            continue;
                        }
                        else
                        {
                            if (RegUsers == "")
                            {
                                RegUsers = shopMachineInfo.shopMachineList[i].machineName + "," + shopMachineInfo.shopMachineList[i].machineID + "," + shopMachineInfo.shopMachineList[i].machineType;
                            }
                            else
                            {
                                RegUsers = RegUsers + ";" + shopMachineInfo.shopMachineList[i].machineName + "," + shopMachineInfo.shopMachineList[i].machineID + "," + shopMachineInfo.shopMachineList[i].machineType;
                            }
                        }
                    }
                    // 104 when machines exist but none has status "0".
                    if (RegUsers.Trim() == "")
                    {
                        result = string.Format(sErrResult, "104", "门店没有设备注册信息", shopMachineInfo.licensecount, shopMachineInfo.usedcount);
                        return;
                    }
                    // Success text: expiry and device list are AES-encrypted with the serial as
                    // key, serial and version stay plain, FCode is 0, and both counts are
                    // appended.
                    result = "ExpireDate=" + AESHelper.EncryptAES(sExpireDate, UserName) + "\r\n" +
                             "UserName=" + UserName + "\r\n" +
                             "RegUsers=" + AESHelper.EncryptAES(RegUsers, UserName) + "\r\n" +
                             "FVersion=" + FVersion + "\r\n" +
                             "FCode=0\r\n" +
                             "FMessage=\r\n" +
                             "Licensecount=" + shopMachineInfo.licensecount.ToString() + "\r\n" +
                             "Usedcount=" + shopMachineInfo.usedcount.ToString();
                }
            );
            return result;
        }

        /// <summary>
        /// Older license path. It checks the online order info and the local device table and
        /// throws on each failure instead of returning a code. As a side effect, it can forbid
        /// surplus devices.
        /// </summary>
        public static string GetLICInfoString_Old(Context ctx, ContactInfo contactInfo)
        {
            string result = "";
            string sExpireDate = "";
            string UserName = "";
            string RegUsers = "";
            contactInfo.PostData.HandleToken(
                filter =>
                {
                    long orgId = 0;
                    orgId = filter.GetValue<long>("FOrgId");
                    // 取得在线licnese_key
                    GetOrderInformation orderInformation = new GetOrderInformation();
                    OrderInfo oInfo = null;
                    try
                    {
                        // Any failure loading order info is rethrown with its message and stack
                        // trace in the text.
                        oInfo = orderInformation.getOrderInformation(ctx);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("getLicInfo-" + ex.Message + ex.StackTrace);
                    }
                    // A version identification of 0 throws with the text "试用版".
                    if (oInfo.VersionIdentification == 0)
                    {
                        result = "试用版";
                        throw new Exception(result);
                    }
                    if (oInfo == null)
                    {
                        result = "LICINFO IS NULL(LIC 信息为空) \r\n";
                        throw new Exception(result); //没有对应的在线LIC版本
                    }
                    // A nonzero errcode throws with the order's description.
                    if (oInfo.errcode != 0)
                    {
                        result = oInfo.description;
                        throw new Exception(result);
                    }

                    int iDevCountNums = oInfo.devicenumber;
                    // The purchased device count must be positive.
                    if (iDevCountNums <= 0)
                    {
                        result = "DevCountNums is 0(购买的总设备数为0) \r\n";
                        throw new Exception(result);
                    }
                    sExpireDate = oInfo.end_time;
                    if (sExpireDate.Trim() == "")
                    {
                        result = "ExpireDate IS NULL(LIC 有效期为空) \r\n";
                        throw new Exception(result);
                    }
                    // 加密用户名(此处为序列号)

                    string sql = "select * from t_talnovel_Storesn";
                    DynamicObjectCollection columsobj = DBUtils.ExecuteDynamicObject(ctx, sql); // 序列号
                    if (columsobj.Count() <= 0)
                    {
                        result = "Serial is null(序列号信息为空) \r\n";
                        throw new Exception(result);
                    }
                    else
                    {
                        // The first serial row's SN is both the UserName line and the AES key
                        // below; a blank value throws.
                        UserName = columsobj[0]["SN"].ToString();
                        if (UserName.Trim() == "")
                        {
                            result = "Serial is null(序列号信息为空) \r\n";
                            throw new Exception(result);
                        }
                    }

                    // 开始按参数更新绑定的注册设备
                    sql = @"SELECT COUNT(FDEVICEID) AS NUM FROM POS_StationMacIP WHERE FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ";
                    columsobj = DBUtils.ExecuteDynamicObject(ctx, sql); // 设备
                    // Counts approved, enabled devices across all orgs and compares the count with
                    // the purchased number.
                    int regDevCount = int.Parse(columsobj[0]["NUM"].ToString());
                    if (regDevCount > iDevCountNums)
                    {
                        // Only threads in this process are serialized. The device list is re-read
                        // inside the lock so that a thread which waited sees devices the previous
                        // thread has already forbidden.
                        lock (lockObj)
                        {
                            sql = @"SELECT * FROM POS_StationMacIP WHERE FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ORDER BY FID DESC";
                            columsobj = DBUtils.ExecuteDynamicObject(ctx, sql); // 更新ID数据并取得注册设备数
                            regDevCount = columsobj.Count();

                            // Surplus devices are taken newest first because of ORDER BY FID DESC.
                            // Example: 7 enabled with 5 purchased forbids the two highest FIDs.
                            int OutCount = regDevCount - iDevCountNums;
                            if (OutCount > 0)
                            {
                                sql = "";
                                foreach (DynamicObject cols1 in columsobj)
                                {
                                    if (OutCount <= 0)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        OutCount--;
                                        // Statements are concatenated and sent as one batch after
                                        // the loop.
                                        sql = sql + " " + string.Format("UPDATE POS_StationMacIP SET FFORBIDSTATUS = 'B' WHERE FID = {0:G}", cols1["FID"].ToString());
                                    }
                                }
                                if (sql != "")
                                {
                                    DBUtils.Execute(ctx, sql);
                                }
                            }
                        }
                    }

                    // Lists the remaining enabled devices of this org only, as "name,id" pairs
                    // joined by semicolons.
                    sql = string.Format("SELECT FDEVICENAME, FDEVICEID FROM POS_StationMacIP WHERE FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FUSEORGID = {0:G}", orgId);
                    columsobj = DBUtils.ExecuteDynamicObject(ctx, sql); // 取得绑定设备数据
                    foreach (DynamicObject cols1 in columsobj)
                    {
                        if (RegUsers == "")
                        {
                            RegUsers = cols1["FDEVICENAME"].ToString() + "," + cols1["FDEVICEID"].ToString();
                        }
                        else
                        {
                            RegUsers = RegUsers + ";" + cols1["FDEVICENAME"].ToString() + "," + cols1["FDEVICEID"].ToString();
                        }
                    }
                    // Throws when the org has no enabled device left.
                    if (RegUsers.Trim() == "")
                    {
                        result = "RegUsers IS NULL(注册设备数不存在) \r\n";
                        throw new Exception(result);
                    }
                    // Unlike the newer method, the result has only three lines, with no version,
                    // code or counts.
                    result = "ExpireDate=" + AESHelper.EncryptAES(sExpireDate, UserName) + "\r\n" +
                             "UserName=" + UserName + "\r\n" +
                             "RegUsers=" + AESHelper.EncryptAES(RegUsers, UserName);
                }
            );
            return result;
        }
        #endregion

    }
}
