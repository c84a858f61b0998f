/*
 * Provides member-card lookups for the membership service: card journal history with dish lines,
 * the dishes of one POS bill, a POS bill summary assembled from a flow id, and a check for whether
 * a guest already exists. Each lookup reads its inputs from contactInfo.PostData through a
 * HandleToken callback, runs dialect SQL through DBUtils.ExecuteDynamicObject, and wraps the rows
 * in a ResponseInfo. Result reports whether anything was found, and ReturnValue carries the data.
 * The methods share no state, so none of them depends on another having run first.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.App.Core.Entry;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.ExchangeData;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace IxbeNo.DE.App.Core.CRM
{
    public partial class MembershipService : IMembershipService
    {

        /// <summary>
        /// 获取会员账户类型组织级获取卡账户流水和菜品信息
        /// </summary>
        private ResponseInfo GetCardJournalAndFoodDetail(Context ctx, ContactInfo contactInfo)
        {
            // Result starts false and becomes true only when at least one journal is built from
            // the query rows.
            ResponseInfo result = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            //变量参数
            string cardNumber = string.Empty;
            string maxFID = string.Empty;
            int journalType = -1;
            string typeStr = string.Empty;
            //处理参数
            contactInfo.PostData.HandleToken((filter) =>
            {
                cardNumber = filter.GetValue<string>("CARDNUMBER");
                maxFID = filter.GetValue<string>("MAXFID");
                journalType = filter.GetValue<int>("JOURNALTYPE");
                typeStr = filter.GetValue<string>("TYPESTR");
            });
            // Both values are required. MAXFID is later passed to Convert.ToInt64, so a
            // non-numeric value throws a FormatException instead of returning this error response.
            if (string.IsNullOrEmpty(cardNumber) || string.IsNullOrEmpty(maxFID))
            {
                return new ResponseInfo { Result = false, ReturnValue = "参数错误。" };
            }
            // One result row is produced per journal and dish pair. Dishes come from POS_BILLFOOD,
            // or from CRMPosBillFood for bills that have no POS_BILL row. Because the join is a
            // LEFT JOIN, a journal without dishes still appears once with null dish columns. Only
            // journals with FID above MAXFID are returned, newest first. The {0} placeholder
            // receives the FOPTYPE IN list built below.
            string sqlWhere = @"/*dialect*/
		SELECT  FOPTYPE ,
        t.FID ,
        FBILLNO ,
        FPOSFLOWID ,
        ISNULL(t.FPOSBILLID, '0') FPOSBILLID ,
        t.FORGID ,
        ISNULL(orgL.FNAME, '') AS FORGNAME ,--业务发生组织
        FOPTYPE ,--卡操作类型,A储值,B消费
        FCARDNUMBER ,--会员卡号
        FDATE ,--发生时间
        FPOSBILLAMT ,--账单金额
        FCONSUMEAMOUNT ,--应收金额
        FRECEIPTAMOUNT ,--收款金额
        FDIRECTIONID ,--储值方向,1储值，2冲销
        pbf.FOODID ,
        ISNULL(pbf.FOODNAME, '') FoodName ,
        pbf.FAmt ,
        pbf.FQTY ,
        ISNULL(pbf.FoodNo, '') AS FoodNo
FROM    T_CRM_CARDJOURNALACCOUNT t
        LEFT JOIN T_CRM_GUESTCARD gc ON gc.FID = t.FGUESTCARDID
        LEFT JOIN T_ORG_ORGANIZATIONS_L orgL ON orgL.FORGID = t.FORGID
                                                AND orgL.FLOCALEID = 2052
        LEFT JOIN ( SELECT  BILLID ,
                            FSHOPID ,
                            FOODID ,
                            FOODNAME ,
                            FOODNO ,
                            TOTALAMT AS FAmt ,
                            QTY AS FQTY
                    FROM    POS_BILLFOOD
                    WHERE   QTY + CANCELQTY + FREEQTY > 0
                    UNION ALL
                --微信扫码点餐，没有上传FPOSBILLID，所以从CRMPosBillFood取菜品
                    SELECT  a.FPosBillId ,
                            a.FOrgId ,
                            bf.FOODID ,
                            FoodName ,
                            bf.FNUMBER AS FOODNO ,
                            FAmt ,
                            a.FQty
                    FROM    CRMPosBillFood a
                            INNER JOIN POS_FOODDEF bf ON a.FoodId = bf.FOODID
                    WHERE   FQty > 0
                            and a.FIsCancel='0' 
                            AND NOT EXISTS ( SELECT *
                                             FROM   POS_BILL b
                                             WHERE  b.BILLID = a.FPosBillId
                                                    AND b.FSHOPID = a.FOrgId )
                  ) AS pbf ON pbf.FSHOPID = t.FORGID
                              AND pbf.BILLID = t.FPOSBILLID
				where t.FID >  @MaxFID 
				and gc.FNUMBER=@CardNumber 
				and FOPTYPE in {0} 
                ORDER BY FDATE DESC ";

            // Generated type parameter names use sqlParams.Count, so they start at @Type2. For
            // example, TYPESTR "A,B" yields "(@Type2,@Type3)", and the codes themselves are bound
            // as values rather than inserted into the SQL.
            List<SqlParam> sqlParams = new List<SqlParam>();
            sqlParams.Add(new SqlParam("@MaxFID", KDDbType.Int64, Convert.ToInt64(maxFID)));
            sqlParams.Add(new SqlParam("@CardNumber", KDDbType.String, cardNumber));
            string type = string.Empty;
            if (!string.IsNullOrEmpty(typeStr))
            {
                // Split keeps empty pieces, so "A,,B" binds an empty-string code as one of the
                // three parameters.
                List<string> typeList = typeStr.Split(',').ToList();
                string typeString = string.Empty;
                foreach (string item in typeList)
                {
                    string paramName = "@Type" + sqlParams.Count;
                    typeString += string.Format("{0},", paramName);
                    sqlParams.Add(new SqlParam(paramName, KDDbType.String, item));
                }
                // A non-empty typeStr always yields at least one piece, so there is always a
                // trailing comma to remove here.
                typeString = typeString.Substring(0, typeString.Length - 1);
                type = string.Format("({0})", typeString);
            }
            else
            {
                // JOURNALTYPE is used only when TYPESTR is absent. Value 0 means A and B, values 1
                // to 9 map to the single codes A to I, and 10 means all nine codes. Any other
                // value falls through to ('') and filters on an empty code.
                switch (journalType)
                {
                    case 0:
                        type = "('A','B')";//储值消费
                        break;
                    case 1:
                        type = "('A')";//储值
                        break;
                    case 2:
                        type = "('B')";//消费
                        break;
                    case 3:
                        type = "('C')";
                        break;
                    case 4:
                        type = "('D')";
                        break;
                    case 5:
                        type = "('E')";
                        break;
                    case 6:
                        type = "('F')";
                        break;
                    case 7:
                        type = "('G')";
                        break;
                    case 8:
                        type = "('H')";
                        break;
                    case 9:
                        type = "('I')";
                        break;
                    case 10:
                        type = "('A','B','C','D','E','F','G','H','I')";//全部
                        break;
                    default:
                        type = "('')";
                        break;
                }
            }
            // Only literal codes or parameter names are formatted into {0}. The card number and
            // MAXFID stay bound parameters.
            DynamicObjectCollection query = DBUtils.ExecuteDynamicObject(ctx, string.Format(sqlWhere, type), null, null, CommandType.Text, sqlParams.ToArray());
            // Grouping by FID collapses the per-dish rows back into one journal each. LINQ
            // grouping keeps groups in the order their first row appears, so the FDATE DESC
            // ordering carries over.
            var q = from p in query
                    group p by new { FID = Convert.ToInt64(p["FID"]) } into g
                    select g;
            List<CardJournalEntity> Journal = new List<CardJournalEntity>();
            foreach (var item in q)
            {
                CardJournalEntity journal = new CardJournalEntity();
                journal.FID = item.Key.FID;
                // All rows of one FID repeat the same journal columns, so the header is read from
                // the first row only.
                journal.FBILLNO = item.First()["FBILLNO"].ToString();
                journal.FPOSBILLID = item.First()["FPOSBILLID"].ToString();
                journal.FORGID = Convert.ToInt32(item.First()["FORGID"]);
                journal.FORGNAME = item.First()["FORGNAME"].ToString();
                journal.FOPTYPE = item.First()["FOPTYPE"].ToString();
                journal.FCARDNUMBER = item.First()["FCARDNUMBER"].ToString();
                journal.FDATE = item.First()["FDATE"].ToString();
                journal.FPOSBILLAMT = Convert.ToDecimal(item.First()["FPOSBILLAMT"]);
                journal.FCONSUMEAMOUNT = Convert.ToDecimal(item.First()["FCONSUMEAMOUNT"]);
                journal.FDIRECTIONID = item.First()["FDIRECTIONID"].ToString();
                // Each row in the group becomes one dish entry. A journal with no matching dish,
                // such as a top-up, still gets one entry with FoodId 0, an empty FoodNo and
                // FoodName (taken from the ISNULL in the SQL), and FAmt and FQty of 0.
                foreach (var posBillFood in item)
                {
                    CardJournalFoodEntity posfood = new CardJournalFoodEntity();
                    posfood.FOrgId = journal.FORGID;
                    posfood.FOrgName = journal.FORGNAME;
                    posfood.FPosBillId = journal.FPOSBILLID;
                    posfood.FConsumeAmount = journal.FCONSUMEAMOUNT;
                    posfood.FoodId = posBillFood["FoodId"] is DBNull ? 0 : Convert.ToInt32(posBillFood["FoodId"]);
                    posfood.FoodNo = posBillFood["FoodNo"].ToString();
                    posfood.FoodName = posBillFood["FoodName"].ToString();
                    posfood.FAmt = posBillFood["FAmt"] is DBNull ? 0m : Convert.ToDecimal(posBillFood["FAmt"]);
                    posfood.FQty = posBillFood["FQty"] is DBNull ? 0m : Convert.ToDecimal(posBillFood["FQty"]);
                    journal.foodDetail.Add(posfood);
                }
                Journal.Add(journal);
            }
            // ReturnValue is always an array, which may be empty, and Result is true only when it
            // holds at least one journal.
            result.Result = Journal.Count > 0;
            result.ReturnValue = Journal.ToArray();
            return result;
        }

        /// <summary>
        /// 获取会员卡账户流水
        /// </summary>
        private ResponseInfo GetCardJournalFoodDetail(Context ctx, ContactInfo contactInfo)
        {
            // The initial true is replaced below by whether the query returned any rows.
            ResponseInfo result = new ResponseInfo { Result = true, ReturnValue = string.Empty };
            //变量参数
            int orgId = 0;
            string posBillId = string.Empty;
            //处理参数
            contactInfo.PostData.HandleToken((filter) =>
            {
                orgId = filter.GetValue<int>("FOrgId");
                posBillId = filter.GetValue<string>("FPosBillId");
            });
            // The WHERE clause tests pbf.FIsCancel, so a journal with no CRMPosBillFood row is
            // dropped despite the LEFT JOIN; only bills with uncancelled dish lines return rows.
            // The query is also limited to direction 1. orgId is an int, so formatting it into {0}
            // adds only digits.
            string sqlWhere = @"/*dialect*/
					select 
					t.FOrgId,orgl.FNAME as FOrgName,
					t.FDate,t.FConsumeAmount,
					t.FPosBillId, pbf.FoodId, pbf.FoodName, pbf.FAmt, pbf.FQty
					from T_CRM_CARDJOURNALACCOUNT t
					left join CRMPosBillFood pbf on pbf.FOrgId=t.FORGID and pbf.FPosBillId = t.FPOSBILLID
					left join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = t.FORGID and orgl.FLOCALEID=2052
					where t.FORGID={0} and t.FPOSBILLID=@PosBillId and t.FDIRECTIONID=1 and pbf.FIsCancel=0;
			";
            DynamicObjectCollection query = DBUtils.ExecuteDynamicObject(ctx, string.Format(sqlWhere, orgId), null, null, CommandType.Text, new SqlParam("@PosBillId", KDDbType.String, posBillId));
            // The raw row collection is returned as is, with one row per dish.
            result.Result = query.Count > 0;
            result.ReturnValue = query;
            return result;
        }

        /// <summary>
        /// K3.CN二维码扫码pos同步获取pos账单明细
        /// </summary>
        private ResponseInfo GetPosBillInfo(Context ctx, ContactInfo contactInfo)
        {
            // Result stays false and the method returns early when no journal matches the flow id.
            ResponseInfo result = new ResponseInfo { Result = false, ReturnValue = string.Empty };
            //变量参数
            int orgId = 0;
            string posFlowId = string.Empty;
            //处理参数
            contactInfo.PostData.HandleToken((filter) =>
            {
                orgId = filter.GetValue<int>("FOrgId");
                posFlowId = filter.GetValue<string>("FPosFlowId");
            });
            // The query selects direction-1 journals for this organisation and flow id.
            // FPosFoodDetail is an empty placeholder column that is filled only in the JSON built
            // for consumption journals.
            string sqlWhere = @"/*dialect*/
					select 
						t.FId, FBillTypeId, FBillNo, t.FOrgId, orgl.FNAME FOrgName, FGuestId, gl.FNAME FGuestName,
						FGuestCardId,FCardNumber FGuestCardNo,FDate,FOpType,
						FDirectionId,
						FPosFlowId,t.FPosBillId,FPosBillNo,
						FPosBillAmt,
						FReceiptId,
                        t1.FNAME as FReceiptName,
						FConsumeAmount,
						FStoreAmount,
						FRealFillingAmount,
						isnull(FOpSourceType, 0) FOpSourceType
						, '' as FPosFoodDetail
						from T_CRM_CARDJOURNALACCOUNT t
						left join T_CRM_GUEST_L gl on gl.FID = t.FGuestID  and gl.FLOCALEID=2052
						left join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = t.FORGID	and orgl.FLOCALEID=2052
                        left join T_BD_SETTLETYPE_L  t1  on t.FReceiptId=t1.FID
						where t.FORGID={0} and t.FPOSFLOWID=@PosFlowId and t.FDIRECTIONID=1 ";
            DynamicObjectCollection query = DBUtils.ExecuteDynamicObject(ctx, string.Format(sqlWhere, orgId), null, null, CommandType.Text, new SqlParam("@PosFlowId", KDDbType.String, posFlowId));
            if (query.Count <= 0)
            {
                return result;
            }
            JSONObject objJson = new JSONObject();
            // Header fields for the response come from the first matching row.
            DynamicObject queryObj = query[0];
            //消费流水
            if (queryObj["FOpType"].ToString() == "B")
            {
                objJson["FBillTypeId"] = queryObj["FBillTypeId"];
                objJson["FOrgId"] = queryObj["FOrgId"];
                objJson["FOrgName"] = queryObj["FOrgName"];
                objJson["FGuestId"] = queryObj["FGuestId"];
                objJson["FGuestName"] = queryObj["FGuestName"];
                objJson["FGuestCardId"] = queryObj["FGuestCardId"];
                objJson["FGuestCardNo"] = queryObj["FGuestCardNo"];
                objJson["FDate"] = queryObj["FDate"];
                objJson["FOpType"] = queryObj["FOpType"];
                objJson["FPosFlowId"] = queryObj["FPosFlowId"];
                objJson["FPosBillId"] = queryObj["FPosBillId"];
                objJson["FPosBillNo"] = queryObj["FPosBillNo"];
                objJson["FPosBillAmt"] = queryObj["FPosBillAmt"];
                objJson["FStoreAmount"] = queryObj["FStoreAmount"];
                objJson["FRealFillingAmount"] = queryObj["FRealFillingAmount"];
                // Empty values and values made only of NUL characters become "-1". For example,
                // "\0" becomes "-1", while a value of 0 from the SQL isnull is kept as "0".
                objJson["FOpSourceType"] = string.IsNullOrEmpty(queryObj["FOpSourceType"].ToString().Replace("\0", "")) ? "-1" : queryObj["FOpSourceType"].ToString();
                // Every row of the flow adds one receipt entry holding its settlement type id,
                // settlement name and consumed amount, so a bill paid two ways gives two entries.
                List<object> receipts = new List<object>();
                foreach (DynamicObject item in query)
                {
                    if (item["FDirectionId"].ToString() == "1")
                    {
                        var receiptsObj = new
                        {
                            FReceiptId = item["FReceiptId"],
                            FReceiptName = item["FReceiptName"],
                            FConsumeAmount = item["FConsumeAmount"]
                        };
                        receipts.Add(receiptsObj);
                    }
                }
                objJson["FReceipts"] = receipts;
                // The dishes are looked up by the bill id of the first journal row and are limited
                // to uncancelled lines.
                string strSql = @"/*dialect*/
					select FOrgId, FPosBillId, FoodId, FoodName, FAmt, FQty from CRMPosBillFood where FOrgId={0} and FPosBillId=@PosBillId and FIsCancel='0';";
                // The bill id is bound as a parameter. orgId is a number, so formatting it into
                // the SQL inserts no text.
                DynamicObjectCollection posFood = DBUtils.ExecuteDynamicObject(ctx, string.Format(strSql, orgId), null, null, CommandType.Text, new SqlParam("@PosBillId", KDDbType.String, queryObj["FPosBillId"].ToString()));
                //菜品信息
                objJson["FPosFoodDetail"] = posFood;
                // The coupons listed are those used by this organisation whose FPOSUSEBILLID
                // equals the journal's bill id. Each becomes a number and name pair.
                List<object> coupons = new List<object>();
                string couponSql = @"/*dialect*/ select cl.FNAME, c.FNUMBER from T_CRM_COUPON c
											left join T_CRM_COUPON_L cl on cl.FID = c.FID
											where FUSEORGID={0} and FPOSUSEBILLID=@PosUseBillId;";
                DynamicObjectCollection usedCoupons = DBUtils.ExecuteDynamicObject(ctx, string.Format(couponSql, orgId), null, null, CommandType.Text, new SqlParam("@PosUseBillId", KDDbType.String, queryObj["FPosBillId"].ToString()));
                foreach (DynamicObject item in usedCoupons)
                {
                    var coupon = new
                    {
                        FNumber = item["FNUMBER"],
                        FName = item["FNAME"]
                    };
                    coupons.Add(coupon);
                }
                //线下劵
                objJson["FCoupons"] = coupons;
                // Result is true here even when the dish and coupon lists are empty, because a
                // journal was found.
                result.Result = true;
                result.ReturnValue = objJson;
            }
            else
            {
                result.Result = true;
                // For non-consumption journals the caller receives the DynamicObject row itself
                // instead of a JSONObject.
                result.ReturnValue = queryObj;
            }
            return result;
        }

        /// <summary>
        /// 判断微信会员是否存在
        /// </summary>
        private bool IsOpenIdOrMobileExists(Context ctx, string thirdPartyId, string mobile)
        {
            // The two branches are combined with UNION ALL, so a match on either the third-party
            // id or the mobile number yields a row. The mobile check compares eleven characters of
            // FMOBILE, starting at position 10, against the value produced by
            // CRMPhoneEncrypt.Encrypt.
            string sqlWhere = @"/*dialect*/
				select 1 from T_CRM_GUESTCARD where FTHIRDPARTYID=@ThirdPartyId
				union all
				select 1 from T_CRM_GUEST where substring(FMOBILE, 10, 11)=@Mobile";
            // A null third-party id, or a null result from Encrypt, is bound as an empty string so
            // that no parameter is null.
            DynamicObjectCollection query = DBUtils.ExecuteDynamicObject(ctx, sqlWhere, null, null, CommandType.Text,
                new SqlParam("@ThirdPartyId", KDDbType.String, thirdPartyId ?? string.Empty),
                new SqlParam("@Mobile", KDDbType.String, CRMPhoneEncrypt.Encrypt(mobile, false) ?? string.Empty));
            // The method returns true when either branch found at least one row; the number of
            // rows does not matter.
            return query.Count > 0;
        }
    }
}
