/*
 * Answers guest lookups for the membership service by reading CRM and POS tables with raw dialect
 * SQL. Each method reads its filter from contactInfo.PostData through
 * ContactExtension.HandleToken. It then finds the guest by card number, third-party id, guest id
 * or mobile number, runs one or more queries through DBUtils, and returns a ResponseInfo. Result
 * reports success, and ReturnValue carries a DataTable or an anonymous object. Mobile numbers are
 * matched in the form produced by CRMPhoneEncrypt.Encrypt against a substring of FMOBILE. The
 * methods keep no state of their own between calls; GetGuestCard also builds its query from the
 * class's SQL fragment fields.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.Core.CRM;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 会员服务类
    /// </summary>
    public partial class MembershipService : IMembershipService
    {

        #region 根据手机查询会员卡信息

        /// <summary>
        /// 查询会员卡信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetGuestCard(Context ctx, ContactInfo contactInfo)
        {
            // The default is success with an empty string, and it is returned unchanged when the
            // query yields no DataSet or no table.
            ResponseInfo result = new ResponseInfo
            {
                Result = true,
                ReturnValue = string.Empty
            };
            string GuestCardNumber = string.Empty, phone = string.Empty, thirdPartyType = string.Empty, thirdPartyId = string.Empty, publicAppId = string.Empty, publicName = string.Empty;
            int orgId = -1;
            // The callback fills the locals from the request filter. The card number, mobile and
            // third-party fields fall back to empty strings, while FPublicAppId and FPublicName
            // keep whatever GetValue returns.
            ContactExtension.HandleToken(contactInfo.PostData, filter =>
            {
                GuestCardNumber = filter.GetValue<string>("FGuestCardNo") ?? string.Empty;
                phone = filter.Value<string>("FMobile") ?? string.Empty;
                thirdPartyType = filter.Value<string>("FThirdPartyType") ?? string.Empty;
                thirdPartyId = filter.Value<string>("FThirdPartyId") ?? string.Empty;
                orgId = filter.GetValue<int>("FOrgId");
                publicAppId = filter.GetValue<string>("FPublicAppId");
                publicName = filter.GetValue<string>("FPublicName");
            });
            // A request must carry either a third-party id or a positive organization id;
            // otherwise message 302 is returned before any SQL is built.
            if (string.IsNullOrEmpty(thirdPartyId) && orgId <= 0)
            {
                return new ResponseInfo
                {
                    Result = false,
                    ReturnValue = MessageHelper.BuildMessage(302, "")//第三方商户号不能为空
                };
            }
            string sqlWhere = string.Empty;
            // Records the where-clause length before any filter is added, so the later comparison
            // can tell whether a filter was appended.
            int originalLevel = sqlWhere.Length;
            string tempSql = string.Empty;
            string presentGuestNumberSql = string.Empty;
            List<SqlParam> paramList = new List<SqlParam>();
            // Each filter is appended as an AND condition with its own parameter, and filters
            // combine, so sending both a card number and a phone requires both to match.
            if (!string.IsNullOrEmpty(GuestCardNumber))
            {
                sqlWhere += " AND t.FNUMBER=@FGuestCardNo ";
                paramList.Add(new SqlParam("@FGuestCardNo", KDDbType.String, GuestCardNumber));
            }
            if (!string.IsNullOrEmpty(phone))
            {
                // With a phone, the batch first declares @FGUESTID and sets it to the first guest
                // with the listed status values whose FMOBILE substring from position 10 equals
                // the encrypted phone. The main query then filters cards by that id; if no guest
                // matches, the variable stays NULL and no card row is returned.
                tempSql = @"/*dialect*/DECLARE @FGUESTID INT;select @FGUESTID=
( SELECT top(1) FID FROM T_CRM_GUEST WHERE SUBSTRING(FMOBILE, 10, 11) = @FMobile  and FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' )";
                paramList.Add(new SqlParam("@FMobile", KDDbType.String, CRMPhoneEncrypt.Encrypt(phone, false)));
                sqlWhere += " AND T.FGUESTID=@FGUESTID";
            }
            // With a public app id, FCouponSum counts the guest's coupons with the listed status
            // values whose batch belongs to that app or has an empty app id. Without one the
            // column is a constant 0, so the result keeps the same columns.
            if (!string.IsNullOrEmpty(publicAppId))
            {
                presentGuestNumberSql = @"
                                            ,(select COUNT(1) from T_CRM_Coupon tc
										left join T_CRM_CouponBatchCreate tcc on tc.FBATCHRULEID=tcc.FID
										where tc.FIsOutDated=0 and tc.FUSESTATUS='A' and tc.FDOCUMENTSTATUS='C' and tc.FFORBIDSTATUS='A' and tc.FGuestID > 0 and FGuestID=T.FGUESTID  and (tcc.FPUBLICAPPID=@FPublicAppId or tcc.FPUBLICAPPID='')) as FCouponSum";
                paramList.Add(new SqlParam("@FPublicAppId", KDDbType.String, publicAppId));
            }
            else
            {
                presentGuestNumberSql = ", 0 as FCouponSum";
            }
            // FAccumulativeConsumeNum counts distinct POS flows of type 'B' with direction '1'
            // minus those with direction '2', so 5 and 1 give 4. FCONSUMEAMOUNT sums all type 'B'
            // rows of the card, or 0 when there are none.
            var FConsumeNumSql = @"
                             ,((SELECT count(DISTINCT FPOSFLOWID) from T_CRM_CARDJOURNALACCOUNT tcj WHERE t.FID=tcj.FGUESTCARDID AND FOPTYPE='B' AND FDIRECTIONID='1')-(select count(DISTINCT FPOSFLOWID) from T_CRM_CARDJOURNALACCOUNT tcj WHERE t.FID=tcj.FGUESTCARDID AND FOPTYPE='B' AND FDIRECTIONID='2')) AS FAccumulativeConsumeNum  --消费次数
                             ,(SELECT ISNULL(sum(FCONSUMEAMOUNT),0 )from T_CRM_CARDJOURNALACCOUNT tcj WHERE t.FID=tcj.FGUESTCARDID AND FOPTYPE='B')  AS FCONSUMEAMOUNT  --应收消费总金额" ;
            // The third-party filter applies only when both type and id are present; an id alone
            // passes the first check but adds no condition.
            if (!string.IsNullOrEmpty(thirdPartyType) && !string.IsNullOrEmpty(thirdPartyId))
            {
                sqlWhere += " AND t.FTHIRDPARTYID=@FThirdPartyId AND t.FTHIRDPARTYTYPE=@FThirdPartyType";
                paramList.Add(new SqlParam("@FThirdPartyId", KDDbType.String, thirdPartyId));
                paramList.Add(new SqlParam("@FThirdPartyType", KDDbType.String, thirdPartyType));
            }
            // Rejects a request that set no filter, so an organization id alone cannot select
            // every card.
            if (sqlWhere.Length == originalLevel)
            {
                return new ResponseInfo
                {
                    Result = false,
                    ReturnValue = MessageHelper.BuildMessage(302, "")
                };
            }
            // A positive orgId uses selectSql and lastSql through string.Format with orgId as {0},
            // including the consumption columns; any brace in these fragments is read as a
            // placeholder. Otherwise WXSelectSQL and WXLastSQL are joined as they are, without the
            // consumption columns. tempSql comes first in both cases so @FGUESTID is declared
            // before use.
            string sql = orgId > 0 ?
                 tempSql + string.Format(selectSql + presentGuestNumberSql + FConsumeNumSql + lastSql, orgId) + sqlWhere : tempSql + WXSelectSQL + presentGuestNumberSql + WXLastSQL + sqlWhere;
            DataSet ds = DBUtils.ExecuteDataSet(ctx, sql, paramList);
            if (ds == null || ds.Tables.Count == 0)
            {
                return result;
            }
            DataTable dt = ds.Tables[0];
            // Result is true only when at least one card row came back; the table is returned
            // either way.
            result.Result = dt.Rows.Count > 0;
            result.ReturnValue = dt;
            return result;
        }

        #endregion

        /// <summary>
        /// 根据手机号查询会员资料
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetGuestInfoByPhone(Context ctx, ContactInfo contactInfo)
        {

            // Each failure path below sets Result to false and leaves ReturnValue as the empty
            // string.
            ResponseInfo result = new ResponseInfo
            {
                Result = true,
                ReturnValue = string.Empty
            };
            string phone = "";
            ContactExtension.HandleToken(contactInfo.PostData, filter =>
            {
                phone = filter.Value<string>("FMobile") ?? string.Empty;
            });

            // The encrypted phone is compared with the FMOBILE substring from position 10; an
            // empty encrypted value ends the call with Result false.
            var FMobile = CRMPhoneEncrypt.Encrypt(phone, false);
            if (FMobile == "")
            {
                result.Result = false;
                return result;
            }

            // Only {1}, the user's locale LCID, appears in the text and selects the localized name
            // and description; the mobile value travels as the @FMobile parameter.
            string sql = string.Format(@"/*dialect*/select 
            TCG.FID				--客户ID			
            ,TCGL.FName			--客户名称
            ,TCG.FMobile		--手机号码
            ,TCG.FBirthday 		--生日
            ,TCGL.FDescription	--备注
            from 
            T_CRM_GUEST TCG
            left join T_CRM_GUEST_L TCGL on TCG.FID=TCGL.FID and TCGL.FLOCALEID={1} --多语言
            --left join T_CRM_GuestCard TCGC on TCG.FID=TCGC.FGUESTID --会员卡表
            where SUBSTRING(TCG.FMOBILE, 10, 11) = @FMobile ", FMobile, ctx.UserLocale.LCID);

            DataSet guestSet = DBUtils.ExecuteDataSet(ctx, sql, new List<SqlParam> { new SqlParam("@FMobile", KDDbType.String, FMobile) });
            string FID = string.Empty;
            string FName = string.Empty;
            string FMobile1 = string.Empty;
            string FBirthday = string.Empty;
            string FDescription = string.Empty;

            if (guestSet == null || guestSet.Tables.Count <= 0)
            {
                result.Result = false;
                return result;
            }

            DataTable guestTable = guestSet.Tables[0];
            // Only the first matching guest is used; when several guests share the number the
            // others are ignored, and all later queries use this row's FID.
            if (guestTable.Rows.Count > 0)
            {
                FID = Convert.ToString(guestTable.Rows[0]["FID"]);
                FName = Convert.ToString(guestTable.Rows[0]["FName"]);
                // FMobile1 echoes the phone from the request rather than the stored column.
                FMobile1 = phone;
                FBirthday = Convert.ToString(guestTable.Rows[0]["FBirthday"]);
                FDescription = Convert.ToString(guestTable.Rows[0]["FDescription"]);
            }
            else
            {
                result.Result = false;
                return result;
            }
            // Lists every card of the guests matching the phone, with the card type name in the
            // user's locale, the usable score, and FAvaliAmt as FPresentBalance minus FFreezeReal
            // and FFreezePresent (100 - 20 - 5 = 75). The FID IS NOT NULL test drops card-less
            // guests that the left join would otherwise keep.
            sql = string.Format(@"/*dialect*/select 
            TCG.FID						        --客户ID			
			,TCGC.FID FCardId					--会员卡id
			,TCGC.FNUMBER  FNumber				--会员卡编码
            ,TBAYL.FDATAVALUE FDataValue        --会员卡类别名称
			,TCGC.FUSABLETOTALSCORE	FTotalScore --可用积分
			,FPresentBalance-FFreezeReal-FFreezePresent FAvaliAmt
            from 
            T_CRM_GUEST TCG
            left join T_CRM_GuestCard TCGC on TCG.FID=TCGC.FGUESTID --会员卡表
			left join T_CRM_GUESTCARD_L TCGCL on TCGCL.FID=TCGC.FID and TCGCL.FLOCALEID={1}
			left join T_BAS_ASSISTANTDATAENTRY_L TBAYL on TBAYL.FENTRYID=TCGC.FCARDTYPEID and TBAYL.FLOCALEID={1}
            where TCGC.FID is not null and SUBSTRING(TCG.FMOBILE, 10, 11) = @FMobile ", FMobile, ctx.UserLocale.LCID);

            DataSet cardSet = DBUtils.ExecuteDataSet(ctx, sql, new List<SqlParam> { new SqlParam("@FMobile", KDDbType.String, FMobile) });
            DataTable dataTable1 = new DataTable();
            if (cardSet.Tables.Count > 0 || cardSet != null)
            {
                dataTable1 = cardSet.Tables[0];
            }

            // Selects the guest's coupons, with FID placed into the text by string.Format. A
            // coupon qualifies when its end time is still ahead or FIsOutDated is 0.
            var couponSql = string.Format(@"/*dialect*/
            select TCC.FID,TCCL.FName,TCC.FCOUPONMEDIUM,FDISCRATE,FDISCAMT,FDENOMINATION 
            from T_CRM_Coupon TCC left join T_CRM_Coupon_L TCCL on TCC.FID=TCCL.FID and TCCL.FLOCALEID={1}
            where FGUESTID={0}  AND  (GETDATE()<FENDTIME or FIsOutDated=0)", guestTable.Rows[0]["FID"], ctx.UserLocale.LCID);

            DataSet couponSet = DBUtils.ExecuteDataSet(ctx, couponSql);
            DataTable dtc = new DataTable();
            if (couponSet.Tables.Count > 0 || couponSet != null)
            {
                dtc = couponSet.Tables[0];
            }

            // Selects the guest's preference entries joined to assistant data by master id; the
            // inner join drops entries whose type has no assistant-data row.
            var hobbySql = string.Format(@"/*dialect*/
                select 
                TCHY.FID			--客户id
                ,TCHY.FEntryId 		--客户分类id
                ,TCHY.FHobbyId 		--偏好 1 喜欢 2禁忌
                ,TCHY.FHobbyTypeId   --辅助资料id
                ,TBAY.FNumber		--辅助资料编码
                ,TBAYL.FDataValue   	--辅助资料值
                ,TCHY.FHobbyNote    	--备注
                 from T_CRM_HOBBYENTRY TCHY
                 inner join T_BAS_ASSISTANTDATAENTRY TBAY
                 on TCHY.FHOBBYTYPEID=TBAY.FMASTERID
                 left join  T_BAS_ASSISTANTDATAENTRY_L TBAYL
                 on TBAYL.FENTRYID=TBAY.FENTRYID and TBAYL.FLOCALEID={1}
                 where  TCHY.FID={0}", guestTable.Rows[0]["FID"], ctx.UserLocale.LCID);
            DataSet hobbySet = DBUtils.ExecuteDataSet(ctx, hobbySql);
            DataTable spfl = new DataTable();
            if (hobbySet.Tables.Count > 0 || hobbySet != null)
            {
                spfl = hobbySet.Tables[0];
            }

            // Style 23 turns each memorial date into yyyy-mm-dd text, and DATESTR starts as an
            // empty column filled in below. The label join has no locale condition.
            var memorialSql = string.Format(@"/*dialect*/select 
                 TCGY.FID
                 ,TCGY.FENTRYID
                 ,TCGY.FMEMORIALID
                 --,TCGY.FMEMORIALDATE
                 ,CONVERT(varchar(100), TCGY.FMEMORIALDATE, 23) FMEMORIALDATE
                 ,TBAY.FNUMBER		--辅助资料编码
                ,TBAYL.FDATAVALUE	--辅助资料值
                ,'' DATESTR 
                 from T_CRM_GUESTMEMORIALENTRY TCGY
                  inner join T_BAS_ASSISTANTDATAENTRY TBAY
                 on TCGY.FMEMORIALID=TBAY.FMASTERID
                 left join  T_BAS_ASSISTANTDATAENTRY_L TBAYL
                 on TBAYL.FENTRYID=TBAY.FENTRYID
                 where TCGY.FID={0}", guestTable.Rows[0]["FID"]);

            DataSet memorialSet = DBUtils.ExecuteDataSet(ctx, memorialSql);
            DataTable spjn = new DataTable();
            if (memorialSet.Tables.Count > 0)
            {
                spjn = memorialSet.Tables[0];
                // For each row with a date, DATESTR becomes month/day followed by GetNLMonth and
                // GetNLDay in parentheses, so month 3, day 5 gives "03/05(" plus those results
                // plus ")". Rows without a date keep the empty string.
                for (int i = 0; i < spjn.Rows.Count; i++)
                {
                    if (Convert.ToString(spjn.Rows[i]["FMEMORIALDATE"]) != "")
                    {
                        var memorialDate = Convert.ToDateTime(spjn.Rows[i]["FMEMORIALDATE"]);
                        spjn.Rows[i]["DATESTR"] = memorialDate.ToString("MM/dd") + "(" + GetNLMonth(memorialDate) + GetNLDay(memorialDate) + ")";
                    }
                }
            }
            // These local names become the member names of the returned object, so renaming a
            // local changes what readers of ReturnValue see.
            var dat = new { FID, FName, FMobile1, FBirthday, FDescription, dataTable1, dtc, spfl, spjn };
            result.ReturnValue = dat;
            return result;
        }

        #region 根据手机号查询客户消费账单

        /// <summary>
        /// 根据手机号查询客户消费账单
        /// </summary>
        /// <param name="ctx">当前的上下文</param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        private ResponseInfo GetGuestConsumeList(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo
            {
                Result = true,
                ReturnValue = string.Empty
            };
            string phone = string.Empty, guestid = string.Empty;
            ContactExtension.HandleToken(contactInfo.PostData, filter =>
            {
                phone = filter.Value<string>("FMobile") ?? string.Empty;
                guestid = filter.Value<string>("GuestId") ?? string.Empty;
            });

            // A supplied GuestId takes precedence. The phone is encrypted and looked up only when
            // no id was sent, and the first matching guest's FID is then used.
            if (string.IsNullOrEmpty(guestid))
            {
                var FMobile = CRMPhoneEncrypt.Encrypt(phone, false);
                if (FMobile == "")
                {
                    result.Result = false;
                    return result;
                }

                string sql = @"/*dialect*/select 
                TCG.FID from T_CRM_GUEST TCG
                where SUBSTRING(TCG.FMOBILE, 10, 11) = @FMobile ";

                var dc = DBUtils.ExecuteDynamicObject(ctx, sql, parameters: new SqlParam[] { new SqlParam("@FMobile", KDDbType.String, FMobile) });
                if ((dc).Count > 0)
                {
                    guestid = Convert.ToString(dc[0]["FID"]);
                }
                else
                {
                    result.Result = false;
                    return result;
                }
            }

            // Selects bills that are not revoked and have BILLSTATE 49 where the guest is the
            // bill's guest, discount guest or score guest. FoodName and DoneTimeStr are empty
            // columns filled per row below, and the locale id is written into the text while the
            // guest id is a parameter.
            string billSql = $@" 
            SELECT 
            b.BillId 		--账单id
            ,b.FShopId 		--店铺id
            ,ISNULL(orgL.FNAME, '') AS FOrgName  --业务发生组织
            ,bs.StreamId 	--
            ,bs.DoneTime 	--消费时间   
            --,CONVERT(varchar(100), bs.DoneTime , 23) as DoneDate
            ,'' DoneTimeStr --消费时间
            ,bs.PerSonNum 	--消费人数
            ,bs.BillAmt 	--消费金额
            ,'' as  FoodName 
            FROM POS_BILL b   --账单
            INNER JOIN POS_BILLSTATE bs --账单信息
            on b.BILLSTATEID = bs.BILLSTATEID AND b.FSHOPID = bs.FSHOPID
            LEFT JOIN T_ORG_ORGANIZATIONS_L orgL ON orgL.FORGID = b.FSHOPID AND orgL.FLOCALEID = {ctx.UserLocale.LCID}
            WHERE b.ISREVOKED = 0 AND bs.BILLSTATE = 49
            AND (b.GUESTID = @GuestId OR b.GUESTDISCID = @GuestId or b.GUESTSCOREID = @GuestId)";

            DataTable dt = new DataTable();
            DataSet ds = DBUtils.ExecuteDataSet(ctx, billSql, new List<SqlParam> { new SqlParam("@GuestId", KDDbType.String, guestid) });
            if (ds != null || ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }

            if (dt.Rows.Count > 0)
            {
                // The distinct bill ids and shop ids are each passed as one comma-joined string,
                // so bills 7, 7 and 9 become "7,9", which fn_StrSplit splits back into rows.
                List<SqlParam> param = new List<SqlParam>()
                {
                    new SqlParam("@BillId", KDDbType.NVarChar, string.Join(",", dt.AsEnumerable().Select(r => Convert.ToString(r["BillId"])).Distinct())),
                    new SqlParam("@FShopId", KDDbType.NVarChar, string.Join(",", dt.AsEnumerable().Select(r => Convert.ToString(r["FShopId"])).Distinct()))
                };
                // Keeps food lines where QTY + CANCELQTY + FREEQTY is positive. The two EXISTS
                // tests are independent, so a line can match a listed bill and a listed shop that
                // never occurred together; the per-row match below on both keys keeps only real
                // pairs.
                string billFoodSql = @"select  
                FShopID		
                ,BILLID		
                ,FOODNAME	 
                from POS_BILLFOOD A 
                WHERE QTY + CANCELQTY + FREEQTY > 0
                and EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@BillId, ',',1)) B WHERE B.FID=A.BILLID)
                and EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FShopId, ',',1)) C WHERE C.FID=A.FShopID)
                ";
                var dy = DBUtils.ExecuteDynamicObject(ctx, billFoodSql, parameters: param.ToArray());
                // Groups food names by shop and bill and joins them with commas, so lines "A" and
                // "B" on shop 1, bill 7 give "A,B". The grouping is a deferred query that runs
                // again on each Count and FirstOrDefault call in the loop.
                var grouped = dy.GroupBy(p => new { fshopid = Convert.ToString(p["fshopid"]), billid = Convert.ToString(p["billid"]) }).Select(g => new
                {
                    g.Key.fshopid,
                    g.Key.billid,
                    FoodName = string.Join(",", g.Select(k => k["FOODNAME"].ToString()))
                });

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (grouped != null || grouped.Count() > 0)
                    {
                        // A bill is matched on both shop and bill id, and a bill with no
                        // qualifying food line gets an empty FoodName.
                        var get = grouped.FirstOrDefault(x => x.fshopid == Convert.ToString(dt.Rows[i]["FShopId"]) && x.billid == Convert.ToString(dt.Rows[i]["BillId"]));
                        if (get != null)
                        {
                            dt.Rows[i]["FoodName"] = get.FoodName;
                        }

                        else
                        {
                            dt.Rows[i]["FoodName"] = "";
                        }
                    }
                    // DoneTimeStr holds only the date part, in yyyy-MM-dd form.
                    if ((dt.Rows[i]["DoneTime"] != null) && Convert.ToString(dt.Rows[i]["DoneTime"]) != "")
                    {
                        dt.Rows[i]["DoneTimeStr"] = Convert.ToDateTime(dt.Rows[i]["DoneTime"]).ToString("yyyy-MM-dd");
                    }
                }
            }
            // Result is true only when bills were found, and the table is returned either way.
            result.Result = dt.Rows.Count > 0;
            result.ReturnValue = dt;
            return result;
        }

        #endregion

        #region 查询消费统计
        /// <summary>
        /// Returns bill totals, per-bill and per-person averages, and a count per food kind for one
        /// guest, resolved from GuestId or the phone the same way as the bill list.
        /// </summary>
        private ResponseInfo GetGuestConsumeStatistics(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo result = new ResponseInfo
            {
                Result = true,
                ReturnValue = string.Empty
            };
            string phone = string.Empty, guestid = string.Empty;
            ContactExtension.HandleToken(contactInfo.PostData, filter =>
            {
                phone = filter.Value<string>("FMobile") ?? string.Empty;
                guestid = filter.Value<string>("GuestId") ?? string.Empty;
            });

            if (string.IsNullOrEmpty(guestid))
            {
                var FMobile = CRMPhoneEncrypt.Encrypt(phone, false);
                if (FMobile == "")
                {
                    result.Result = false;
                    return result;
                }

                string sql = @"/*dialect*/select 
                TCG.FID from T_CRM_GUEST TCG
                where SUBSTRING(TCG.FMOBILE, 10, 11) = @FMobile ";

                var dc = DBUtils.ExecuteDynamicObject(ctx, sql, parameters: new SqlParam[] { new SqlParam("@FMobile", KDDbType.String, FMobile) });
                if (dc.Count > 0)
                {
                    guestid = Convert.ToString(dc[0]["FID"]);
                }
                else
                {
                    result.Result = false;
                    return result;
                }
            }

            #region 

            // Aggregates bills with the same filter as the bill list. An aggregate without GROUP
            // BY returns exactly one row, so Rows[0] exists even for a guest with no bills, and
            // isnull turns empty sums into 0.
            string totalsSql = $@" 
            SELECT 
			count(b.BillId) BillNum	        --账单总数
            ,isnull(sum(bs.PerSonNum),0) PerNum 	    --消费总人数
            ,isnull(sum(bs.BillAmt),0) AmtNum	        --消费总金额
            FROM POS_BILL b                 --账单
            INNER JOIN POS_BILLSTATE bs     --账单信息
            on b.BILLSTATEID = bs.BILLSTATEID AND b.FSHOPID = bs.FSHOPID
            LEFT JOIN T_ORG_ORGANIZATIONS_L orgL ON orgL.FORGID = b.FSHOPID AND orgL.FLOCALEID = {ctx.UserLocale.LCID}
            WHERE b.ISREVOKED = 0 AND bs.BILLSTATE = 49
            AND (b.GUESTID = @GuestId OR b.GUESTDISCID = @GuestId or b.GUESTSCOREID = @GuestId)";
            var ds = DBUtils.ExecuteDataSet(ctx, totalsSql, new List<SqlParam> { new SqlParam("@GuestId", KDDbType.String, guestid) });

            int BillNum = 0;
            decimal AmtNum = 0;
            double DBNum = 0, SRNum = 0;
            if (ds != null && ds.Tables.Count > 0)
            {
                var dsw = ds.Tables[0];
                BillNum = Convert.ToInt32(dsw.Rows[0]["BillNum"]);
                AmtNum = Convert.ToDecimal(dsw.Rows[0]["AmtNum"]);
                // DBNum is the average amount per bill and SRNum the average per person; the "0"
                // checks keep a zero count from becoming the divisor and leave the value at 0. For
                // 600 over 4 bills and 10 persons, DBNum is 150 and SRNum is 60.
                if (Convert.ToString(dsw.Rows[0]["BillNum"]) != "" && Convert.ToString(dsw.Rows[0]["BillNum"]) != "0")
                {
                    DBNum = (Convert.ToDouble(dsw.Rows[0]["AmtNum"]) / Convert.ToDouble(dsw.Rows[0]["BillNum"]));
                }
                if (Convert.ToString(dsw.Rows[0]["PerNum"]) != "" && Convert.ToString(dsw.Rows[0]["PerNum"]) != "0")
                {
                    SRNum = (Convert.ToDouble(dsw.Rows[0]["AmtNum"]) / Convert.ToDouble(dsw.Rows[0]["PerNum"]));
                }
            }
            #endregion

            // Counts joined food lines of the guest's bills per localized food-kind name, so a
            // bill with three lines of one kind adds 3. Unlike the totals query, the
            // organization-name join is inner, so bills whose shop has no name in the user's
            // locale are left out.
            string foodKindCountSql = $@"
              select FD.FName,COUNT(b.BILLID) Num from POS_BILL b   --账单
            INNER JOIN POS_BILLSTATE bs --账单信息
            on b.BILLSTATEID = bs.BILLSTATEID AND b.FSHOPID = bs.FSHOPID
            inner JOIN T_ORG_ORGANIZATIONS_L orgL ON orgL.FORGID = b.FSHOPID AND orgL.FLOCALEID = {ctx.UserLocale.LCID}
            inner  join(
            SELECT FShopID,BILLID,FOODNAME,PFK.FNAME FROM POS_BILLFOOD PBD
			left join 
			( select PFK.FID,PFK.FNUMBER,PFKL.FNAME,PFK.FUSEORGID from Pos_FoodKind PFK
			left join POS_FOODKIND_L PFKL on PFK.FID=PFKL.FID and PFKL.FLOCALEID={ctx.UserLocale.LCID} 
			) PFK 
             on PBD.KINDNO=PFK.FNUMBER and PBD.FSHOPID=PFK.FUSEORGID -- todo fshopid=fuseorgid
             where PBD.QTY + PBD.CANCELQTY + PBD.FREEQTY > 0
            ) FD 
			ON b.BILLID = FD.BILLID AND b.FSHOPID = FD.FSHOPID
            WHERE b.ISREVOKED = 0 AND bs.BILLSTATE = 49
            AND (b.GUESTID = @GuestId OR b.GUESTDISCID = @GuestId or b.GUESTSCOREID = @GuestId)
            group by FD.FNAME        
            ";

            var foodKindCountSet = DBUtils.ExecuteDataSet(ctx, foodKindCountSql, new List<SqlParam> { new SqlParam("@GuestId", KDDbType.String, guestid) });
            DataTable dt = new DataTable();
            if (foodKindCountSet != null && foodKindCountSet.Tables.Count > 0)
            {
                dt = foodKindCountSet.Tables[0];
            }
            // Past guest resolution, Result stays true on every path; the member names here set
            // the shape of the returned object.
            var dat = new { BillNum, AmtNum, DBNum, SRNum, dt };
            result.ReturnValue = dat;
            return result;
        }
        #endregion


    }
}
