/*
 * Adds coupon-service operations that load a coupon pack with the names of the coupon rules it
 * contains, mark coupon batch rules as referenced by an activity, raise a rule's distributed
 * count, and list distributed or used coupons. The request-facing methods read their filters from
 * ContactInfo.PostData through ContactExtension.HandleToken, check them, build SQL, run it through
 * DBUtils and wrap the rows in a ResponseInfo. The private MarkRuleReferenced overload parses the
 * JSON and hands the work to the public overload that takes an id string. The methods share no
 * fields; the database is their only common state.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using System.Web; 
using System.Transactions; 
using Kingdee.BOS; using Kingdee.BOS.App; using Kingdee.BOS.App.Data; using Kingdee.BOS.BusinessEntity; using Kingdee.BOS.Contracts; using Kingdee.BOS.Core; using Kingdee.BOS.Core.BusinessFlow; using Kingdee.BOS.Core.DynamicForm; using Kingdee.BOS.Core.DynamicForm.PlugIn; using Kingdee.BOS.Core.DynamicForm.PlugIn.Args; using Kingdee.BOS.Core.Metadata; using Kingdee.BOS.Core.Metadata.ConvertElement; using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs; using Kingdee.BOS.Core.Metadata.FieldElement; using Kingdee.BOS.Core.Metadata.FormElement; using Kingdee.BOS.Core.Permission; using Kingdee.BOS.Core.Report; using Kingdee.BOS.Core.SqlBuilder; using Kingdee.BOS.Core.Validation; using Kingdee.BOS.Orm; using Kingdee.BOS.Orm.DataEntity; using Kingdee.BOS.Orm.Metadata; using Kingdee.BOS.Orm.Metadata.DataEntity; using Kingdee.BOS.Util; 
using System.Data;

using IxbeNo.DE.Contracts;
using IxbeNo.DE.Contracts.CRM;
using IxbeNo.DE.ExchangeData;
using Newtonsoft.Json.Linq;
using Kingdee.BOS.App.Core;
using System.Collections.Concurrent;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.LanviTro;
using IxbeNo.DE.ServiceHelper.CRM;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// CRM中优惠券服务实现，创建取消优惠券
    /// </summary>
    public partial class CRMCoupouService : ICoupouService
    {
        /// <summary>
        /// Returns Result true with a DataTable holding the pack row, or Result false when no row
        /// matched, in which case ReturnValue is the empty table rather than a message.
        /// </summary>
        private ResponseInfo getGroupCreateRule(Context ctx, long fid, int guestId = 0)
        {
            // 返回参数
            ResponseInfo response = new ResponseInfo()
            {
                Result = false,
                ReturnValue = string.Empty
            };
            // id为小于等于0时返回
            if (fid <= 0) return response;

            // Only packs with document status 'C' and forbid status 'A' are selected. CouponNum
            // counts the detail rows that join to an existing batch rule. CouponInfo starts as an
            // empty placeholder that is filled in below. FBatchRuleId repeats FID so that later
            // steps can key on it.
            string sql = $@"/*dialect*/select 
						TGCC.FID --券包id
						,TGCC.FNumber --券包编码
                        ,TGCC_L.FNAME FGroupCouponName --券包名称
						,TGCC.FCouponMedium  --优惠券介质
						,TGCC.FCouponKind  --优惠券种类
						,TGCC.FApplyEndDate  --最迟领取日期
						,TGCC.FCouponCreateWay  --券发放方式
						--,TGCC.FPublicId  --发放公众号
                        ,TCPP.FPublicAppId as FPublicId --发放公众号APPID 
						,TGCC.FPrice --券售价
                        ,TGCC.FDocumentStatus --数据状态
                        ,TGCC.FForbidStatus --禁用状态
                        ,'' as CouponInfo --券详情
						,(select count(1) from T_CRM_BatchRuleDeatil TNRD
						inner join T_CRM_CouponBatchCreate TCBC on TNRD.FCOUPONID=TCBC.FID
						where TNRD.FID=TGCC.FID) as CouponNum --券包包含数量
                        ,TGCC.FID FBatchRuleId
                         from 
                         T_CRM_GroupCreateCoupon TGCC  
                        left join T_CRM_GroupCreateCoupon_L TGCC_L on  TGCC_L.FID=TGCC.FID and TGCC_L.FLOCALEID=2052 --券包多语言
                        left join T_CRM_PublicApp TCPP on TCPP.FID=TGCC.FPUBLICID
						where TGCC.FDOCUMENTSTATUS='C' and TGCC.FFORBIDSTATUS='A'
						and TGCC.FID={fid}
                        ";
            // Starts empty so that if no table comes back, the row-count checks below see zero
            // rows.
            DataTable dt = new DataTable();


            DataSet DS = DBUtils.ExecuteDataSet(ctx, sql);

            if (DS != null || DS.Tables.Count > 0)
            {
                dt = DS.Tables[0];
            }

            if (dt.Rows.Count > 0) // 券包存在
            {
                // Passes the FBatchRuleId of every returned row as one integer-table parameter
                // instead of formatting the ids into the SQL text.
                List<SqlParam> paramArray = new List<SqlParam>{
                   new SqlParam("@FID",KDDbType.udt_inttable,dt.AsEnumerable().Select(r =>Convert.ToInt32(r["FBatchRuleId"])).ToArray())
                };
                // fn_StrSplit expands @FID so that the query yields one row per coupon rule linked
                // to those packs, carrying the rule's name.
                string ruleNameSql = @"select TNRD.FID,TCBC.FNAME from T_CRM_BatchRuleDeatil TNRD
				inner join T_CRM_CouponBatchCreate TCBC on TNRD.FCOUPONID=TCBC.FID
                where EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=TNRD.FID)";
                DynamicObjectCollection ruleNames = DBUtils.ExecuteDynamicObject(ctx, ruleNameSql, null, null, CommandType.Text, paramArray.ToArray());
                // Groups rule names by pack id and joins them with commas. For example, pack 5
                // linked to rules "A" and "B" gives CouponInfo "A,B". The query is deferred, so it
                // is evaluated again by Count and by FirstOrDefault for each row.
                var rlt = ruleNames.GroupBy(p => new
                {
                    fid = Convert.ToInt32(p["fid"]),
                }).Select(g => new
                {
                    g.Key.fid,
                    CouponInfo = string.Join(",", g.Select(k => k["FNAME"].ToString()))
                });
                foreach (DataRow dr in dt.Rows)
                {
                    if (rlt != null || rlt.Count() > 0)
                    {
                        // A pack with no linked rules matches nothing here and gets an empty
                        // CouponInfo.
                        var val = rlt.FirstOrDefault(t => t.fid.Equals(Convert.ToInt32(dr["FBatchRuleId"])));
                        if (val != null)
                        {
                            dr["CouponInfo"] = val.CouponInfo;
                        }
                        else
                        {
                            dr["CouponInfo"] = "";
                        }
                    }
                }
            }

            if (dt.Rows.Count <= 0)
            {
                response.Result = false;
                response.ReturnValue = dt;
            }
            else
            {
                var dr = dt.Rows[0];

                var reason = string.Empty;
                // This repeats the filter already applied in the SQL, so for a returned row the
                // reason stays empty and the table is returned.
                if (dr["FDocumentStatus"].ToString() != "C" || dr["FForbidStatus"].ToString() != "A")
                {
                    reason = "当前规则已被禁用或不是审核状态。";
                }

                response.Result = string.IsNullOrEmpty(reason);
                // The cast to object gives both branches a common type: the table on success, the
                // reason text otherwise.
                response.ReturnValue = string.IsNullOrEmpty(reason) ? (object)dt : reason;
            }
            return response;
        }
        #region 自定义方法
        /// <summary>
        /// 标记优惠券规则被引用，备注：优惠券规则和优惠券的动态表单批量生成功能中规则引用关系发生冲突。
        /// dataJson:{"FRefType":0,"FCouponIds":[{"Id":88},{"Id":47}],"FActivityId":"","FActivityName":""}
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        private ResponseInfo MarkRuleReferenced(Context ctx,ContactInfo contact)
        {
            ResponseInfo resp = new ResponseInfo { Result = false, ReturnValue = string.Empty };

            int refType = -1;
            HashSet<int> ids = new HashSet<int>();
            string activityId = string.Empty; string activityName = string.Empty;
            // Reads FRefType, the FCouponIds array of {Id} objects and the activity fields. The
            // HashSet drops repeated ids, so [{"Id":88},{"Id":88},{"Id":47}] becomes "88,47".
            ContactExtension.HandleToken(contact.PostData, (filter) =>
            {
                refType = filter.GetValue<int>("FRefType");

                filter["FCouponIds"].HandleToken(c =>
                {
                    ids.Add(Convert.ToInt32(c.GetValue<int>("Id")));
                });

                activityId = filter.GetValue<string>("FActivityId");
                activityName = filter.GetValue<string>("FActivityName");
            });
            // A negative reference type or an empty id list stops the request with an
            // invalid-parameters error before any update runs.
            if (refType < 0 || ids.Count <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, "");
            }
            string CouponIds = String.Join(",", ids.ToArray());
            // Enum.ToObject accepts any integer, including one without a named member. That value
            // is then written as its number.
            COUPONRULEREFTYPE en = (COUPONRULEREFTYPE)Enum.ToObject(typeof(COUPONRULEREFTYPE), refType);
            // False here means the UPDATE matched no rows, for example when none of the ids exist.
            if (MarkRuleReferenced(ctx, en, CouponIds, activityId, activityName))
            {
                resp.Result = true;
                resp.ReturnValue = "标记成功。";
            }
            else
            {
                resp.Result = false;
                resp.ReturnValue = "标记失败，SQL执行无影响行。";
            }
            return resp;
        }
        /// <summary>
        /// 标记优惠券规则被引用，备注：优惠券规则和优惠券的动态表单批量生成功能中规则引用关系发生冲突。
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="refType">引用类型</param>
        /// <param name="ids">优惠券规则主键id，以“,”相连的字符串</param>
        /// <param name="activityId">活动id</param>
        /// <param name="activityName">活动名称</param>
        /// <returns></returns>
        public bool MarkRuleReferenced(Context ctx, COUPONRULEREFTYPE refType, string ids, string activityId, string activityName)
        {
            // Null or empty input returns false without touching the database.
            if (string.IsNullOrEmpty(ids)) return false;
            // Keeps only trimmed entries that parse as long. For example, " 88, x,47" becomes
            // "88,47". If nothing is left, the next line returns false.
            string safeIds = string.Join(",", ids.Split(',').Select(s => s.Trim()).Where(s => { long v; return long.TryParse(s, out v); }).ToArray());
            if (string.IsNullOrEmpty(safeIds)) return false;
            // The activity values go in as bound parameters, and a null value becomes an empty
            // string.
            List<SqlParam> paramList = new List<SqlParam>
            {
                new SqlParam("@FACTIVITYID", KDDbType.String, activityId ?? string.Empty),
                new SqlParam("@FACTIVITYNAME", KDDbType.String, activityName ?? string.Empty)
            };
            // Writes the reference type as its integer text into FREFERENCETYPE and restricts the
            // update to the filtered ids.
            string sql = string.Format(@"/*dialect*/ update T_CRM_COUPONBATCHCREATE set FREFERENCETYPE='{0}',FACTIVITYID=@FACTIVITYID,FACTIVITYNAME=@FACTIVITYNAME where FID in ({1})", (int)refType, safeIds);
            // True when at least one rule row changed. Ids with no matching row are passed over
            // without notice.
            return DBUtils.Execute(ctx, sql, paramList) > 0;
        }


        /// <summary>
        ///     增加批次已经发放的数量字段
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="qty"></param>
        /// <param name="ruleId"></param>
        /// <returns></returns>
        public bool MarkDistributedQty(Context ctx, int qty, int ruleId)
        {
            // A non-positive rule id returns false without running any SQL. qty is added exactly
            // as given, so a negative value lowers the count.
            if (ruleId <= 0) return false;
            string sql =
                $@"/*dialect*/ update T_CRM_CouponBatchCreate set FDISTRIBUTEDQTY = FDISTRIBUTEDQTY + {qty} where FID = {ruleId};";
            // False when no batch rule has this id.
            return DBUtils.Execute(ctx, sql) > 0;
        }


        /// <summary>
        /// 根据规则id，查询已经发放的优惠券明细
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contactInfo"></param>
        /// <returns></returns>
        public ResponseInfo GetDistributeCoupons(Context ctx, ContactInfo contactInfo)
        {
            ResponseInfo response = new ResponseInfo()
            {
                Result = false,
                ReturnValue = string.Empty
            };

            // The request must carry a positive rule id, a positive guest id, or both. FType picks
            // between a row list and a count.
            int batchRuleId = 0, guestId = 0, type = 0;
            ContactExtension.HandleToken(contactInfo.PostData, filter =>
            {
                batchRuleId = filter.GetValue<int>("FBatchRuleId");
                guestId = filter.GetValue<int>("FGuestId");
                type = filter.GetValue<int>("FType");
            });
            // 无规则域发放规则ID参数时抛出异常
            if (batchRuleId <= 0 && guestId <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, AppExceptionCode.PassingParamsError_Msg);
            }

            // The filters are ANDed together. For example, batchRuleId 12 with guestId 0 adds only
            // " and c.FBATCHRULEID =12".
            string where = string.Empty;
            if (batchRuleId > 0)
            {
                where += string.Format(" and c.FBATCHRULEID ={0}", batchRuleId);
            }

            if (guestId > 0)
            {
                where += string.Format(" and g.FID={0}", guestId);
            }

            string select = string.Empty;
            // With a positive type, the query returns one FCount row. Because that row exists even
            // when the count is zero, Result is then true.
            if (type > 0)
            {
                select = $" count(0) FCount ";
            }
            else
            {
                select = $@"c.FBatchRuleId,c.FNUMBER FCouponNo,b.FNAME FCouponName,c.FGuestId,g.FNUMBER FGuestNo ,gl.FNAME FGuestName,
								c.FDistributetime,c.FUseStatus ";
            }

            // The inner joins leave out coupons whose batch rule, guest or localized guest-name
            // row is missing. Only coupons with document status 'C' are listed.
            string sql = $@"/*dialect*/ select
								{select} 
								from T_CRM_COUPON c
								inner join T_CRM_CouponBatchCreate b on b.FID = c.FBATCHRULEID
								inner join T_CRM_GUEST g on g.FID =c.FGUESTID
								inner join T_CRM_GUEST_L gl on g.FID = gl.FID and gl.FLOCALEID=2052
								where   c.FDocumentStatus='C' ";

            var coupons = DBUtils.ExecuteDynamicObject(ctx, sql + where);
            // Result only reports whether any rows came back. An empty collection is still
            // returned as ReturnValue.
            response.Result = coupons.Count > 0;
            response.ReturnValue = coupons;
            return response;
        }

        /// <summary>
        /// 获取已使用的优惠券
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        private ResponseInfo GetCouponUseCoupons(Context ctx, ContactInfo contact)
        {
            ResponseInfo response = new ResponseInfo()
            {
                Result = false,
                ReturnValue = string.Empty
            };

            // The rule id is required. The organization is an optional narrowing filter.
            int batchRuleId = 0; int orgId = 0;
            ContactExtension.HandleToken(contact.PostData, (filter) =>
            {
                batchRuleId = filter.GetValue<int>("FBatchRuleId");
                orgId = filter.GetValue<int>("FOrgId");
            });
            if (batchRuleId <= 0)
            {
                throw new CustomerException(MessageHelper.ERROR_INVALIDPARAMS, AppExceptionCode.PassingParamsError_Msg);
            }

            // Selects coupons with use status 'B' for the rule. The left joins keep coupons
            // without a guest or organization name, and ISNULL turns a missing guest number or
            // name into an empty string. Style 120 formats FUseTime as yyyy-mm-dd hh:mi:ss.
            string sql = $@"/*dialect*/
						select c.FPOSUseBillId, c.FPOSUseBillNo, c.FPOSUseBillAmt, c.FUseOrgId, orgl.FNAME FOrgName, c.FBatchRuleId
						,Convert(varchar(36), c.FUseTime,120) FUseTime, c.FGuestId
						, ISNULL(g.FNUMBER,'') FGuestNo, ISNULL(g.FNAME,'') FGuestName
						from T_CRM_COUPON c
						left join (select g.FID, g.FNUMBER, gl.FNAME from T_CRM_GUEST g 
											inner join T_CRM_GUEST_L gl on gl.FID = g.FID and gl.FLOCALEID=2052
									) g on g.FID = c.FGuestID
						left join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID= c.FUSEORGID and orgl.FLOCALEID=2052
						where  c.FUSESTATUS='B'and c.FBatchRuleId={batchRuleId} ";
            // 有使用部门
            if (orgId > 0)
            {
                // Applied only for a positive orgId, and limits the rows to coupons used by that
                // organization.
                sql += $" and c.FUseOrgId={orgId}";
            }

            var usedCoupons = DBUtils.ExecuteDynamicObject(ctx, sql);
            // Result is false when no used coupon matches, and the empty collection is still
            // returned.
            response.Result = usedCoupons.Count > 0;
            response.ReturnValue = usedCoupons;
            return response;
        }
        #endregion
    }
}
