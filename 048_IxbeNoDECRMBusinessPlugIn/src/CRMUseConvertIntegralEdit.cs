/*
 * Drives the points-use bill through its direction value, FDirectionId cast to ScoreConvertType.
 * The direction decides which entry grid is editable, which header amounts are looked up and which
 * save checks run. The pkIdStr open parameter is read in OnInitialize, and a new bill gets one
 * gift entry row for each of its ids. Field changes fetch points and cash values from
 * ConvertIntegralServiceHelper or the coupon configuration table, and F7 lookups are filtered by
 * the member's level and card type. BeforeSave validates coupon quantities and deducted points.
 * After a successful save in the coupon direction, coupons are issued to the member card and a
 * WeChat notice is queued.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.CRM.App.Core;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 积分使用表单插件
    /// </summary>
    [System.ComponentModel.Description("积分使用表单插件")]
    public class CRMUseConvertIntegralEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// 标识从抽奖活动获取红包过来的pkIds串
        /// </summary>
        private Object pkIdStr = string.Empty;

        /// <summary>
        /// 页面初始化时注册事件、获取参数
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            // The parameter is stored in the field so that AfterCreateNewData can later split it
            // into entry rows.
            base.OnInitialize(e);
            //获取参数
            pkIdStr = this.View.OpenParameter.GetCustomParameter("pkIdStr");
        }
        /// <summary>
        /// 创建新数据包时触发,用于设置新单据的一些默认值
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterBindData(e);
            // Only default creation receives the organization's currency and exchange-type
            // defaults.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                SetDefLocalCurrencyAndExchangeType();
            }

            //如果是从抽奖获取红包过来，则需要放到分录中
            if(pkIdStr != null)
            {
                // Each comma-separated id becomes one gift entry row at index i. For example,
                // "12,15" gives rows 0 and 1 with FGUESTCARDNOID 12 and 15.
                Entity entity = this.View.Model.BillBusinessInfo.GetEntryEntity("FEntity");
                string[] arryId = pkIdStr.ToString().Split(',');
                for (int i = 0; i < arryId.Count(); i++)
                {
                    this.Model.CreateNewEntryRow(entity, i);
                    this.View.Model.SetValue("FGUESTCARDNOID", arryId[i], i);
                    // Invoking the field update service runs the field's configured value-update
                    // actions as a user edit would, so the row's dependent columns are filled.
                    this.View.InvokeFieldUpdateService("FGUESTCARDNOID", i);
                }
            }
            //获取工位信息
            long stationId = Common.GetStationIdByMac(this.Context);
            // The workstation id from Common.GetStationIdByMac is written to the header on every
            // new bill, whatever the creation source.
            this.View.Model.SetValue("FWorkSpaceID", stationId);
        }

        /// <summary>
        /// 数据包填充完成,界面显示数据之前触发
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Only the entry grid that matches the current direction is editable, and a change of
            // direction in SetEntityEnable switches them.
            ScoreConvertType type = (ScoreConvertType)Convert.ToInt16(this.View.Model.GetValue("FDirectionId"));
            // Directions other than gift and coupon, such as cash or consume, leave both grids
            // disabled.
            this.View.GetControl("FEntity").Enabled = type == ScoreConvertType.ScoreToGift;
            this.View.GetControl("FConvertCouponEntity").Enabled = type == ScoreConvertType.ScoreToCoupon;
        }

        /// <summary>
        /// 界面上工具栏按钮单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
        }

        /// <summary>
        /// 界面数据模型的属性值发生变化后触发
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Keys are upper-cased, so the case labels below must be upper case.
            switch (e.Field.Key.ToUpper())
            {
                case "FCOUPONID":
                    // Recomputes this coupon row's per-coupon points and row total from the coupon
                    // configuration.
                    UpdateCouponEntityScore(e.Row);
                    break;
                case "FDIRECTIONID":
                    ScoreConvertType type = (ScoreConvertType)Convert.ToInt16(this.View.Model.GetValue("FDirectionId"));
                    // Changing direction also clears the entry data in SetEntityEnable, so rows
                    // entered under the previous direction are discarded.
                    SetEntityEnable(type);
                    break;
                case "FEXCHANGEDECIMAL":
                    ScoreConvertType scoreConvertType = (ScoreConvertType)Convert.ToInt16(this.View.Model.GetValue("FDirectionId"));
                    // The lookup happens only for the cash or consume directions, and only once
                    // both member and card are chosen. Otherwise the change to the points field
                    // sets nothing.
                    if ((scoreConvertType == ScoreConvertType.ScoreToCash || scoreConvertType == ScoreConvertType.ScoreToConsume)
                        && this.View.Model.GetValue("FGuestId") != null
                        && this.View.Model.GetValue("FGuestCardId") != null)
                    {
                        // Convert.ToInt32 rounds a decimal to the nearest whole number with halves
                        // going to even, so 10.5 becomes 10 before the lookup.
                        int exchangeScore = Convert.ToInt32(this.View.Model.GetValue("FExchangeDecimal"));
                        string guestLevelId = ((DynamicObject)this.View.Model.GetValue("FGuestId"))["LevelID_Id"].ToString();
                        string cardTypeId = ((DynamicObject)this.View.Model.GetValue("FGuestCardId"))["CardTypeID_Id"].ToString();
                        DynamicObjectCollection schemeEntry = ConvertIntegralServiceHelper.GetCashAmount(this.Context, exchangeScore, guestLevelId, cardTypeId);
                        // Only the first returned scheme row is used. Its cash amount becomes
                        // FPresentAmount and its points quantity becomes FDeductionDecimal. An
                        // empty result leaves both fields unchanged and shows a message.
                        if (schemeEntry.Count > 0)
                        {
                            this.View.Model.SetValue("FPresentAmount", schemeEntry[0]["FCASHAMOUNT"]);
                            this.View.Model.SetValue("FDeductionDecimal", schemeEntry[0]["FEXCHANGEINTEGRALQTY"]);
                        }
                        else
                        {
                            this.View.ShowMessage(ResManager.LoadKDString("没有适合该卡的积分使用规则！", "016028000000596", SubSystemType.CRM));
                        }
                    }
                    break;
                case "FORGID":
                    // A new organization re-derives the settlement currency and exchange type.
                    SetDefLocalCurrencyAndExchangeType();
                    break;
                case "FMATERIALID":
                    // Conversion points depend on the material, the member level and the card
                    // type. FConvertIntegral is set only when member, card and this row's material
                    // are all present.
                    if (this.View.Model.GetValue("FGuestId") != null && this.View.Model.GetValue("FGuestCardId") != null
                        && this.View.Model.GetValue("FMaterialID", e.Row) != null)
                    {
                        int productId = Convert.ToInt32(((DynamicObject)this.View.Model.GetValue("FMaterialID", e.Row))["Id"]);
                        string guestLevelId = ((DynamicObject)this.View.Model.GetValue("FGuestId"))["LevelID_Id"].ToString();
                        string cardTypeId = ((DynamicObject)this.View.Model.GetValue("FGuestCardId"))["CardTypeID_Id"].ToString();
                        this.View.Model.SetValue("FConvertIntegral", ConvertIntegralServiceHelper.GetConvertIntegral(this.Context, productId, guestLevelId, cardTypeId), e.Row);
                    }
                    break;
            }
        }

        /// <summary>
        /// F7下拉列表显示之前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FMATERIALID":
                case "FCOUPONID":
                    // Material and coupon lookups share the same level and card-type inputs.
                    // Without a member and card, the lookup is cancelled instead of opening
                    // unfiltered.
                    if (this.View.Model.GetValue("FGuestId") != null && this.View.Model.GetValue("FGuestCardId") != null)
                    {
                        string guestLevelId = ((DynamicObject)this.View.Model.GetValue("FGuestId"))["LevelID_Id"].ToString();
                        string cardTypeId = ((DynamicObject)this.View.Model.GetValue("FGuestCardId"))["CardTypeID_Id"].ToString();
                        e.ListFilterParameter.Filter = GetListFilterStr(e.FieldKey.ToUpper(), guestLevelId, cardTypeId);
                    }
                    else
                    {
                        e.Cancel = true;
                        this.View.ShowMessage(ResManager.LoadKDString("请先录入会员信息！", "016028000000597", SubSystemType.CRM));
                    }
                    break;
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // The coupon checks run for each row of the coupon entry. Every failing check cancels
            // the save and shows its own error, so several errors can appear in one save.
            if (Convert.ToInt16(this.View.Model.GetValue("FDirectionId")) == (int)ScoreConvertType.ScoreToCoupon)
            {
                //校验是否超过限领数、剩余券数、最大兑换数
                Entity entity = this.View.BusinessInfo.GetEntity("FConvertCouponEntity");
                DynamicObjectCollection objs = this.Model.GetEntityDataObject(entity);
                DynamicObject guest = this.Model.GetValue("FGuestCardId") as DynamicObject;
                for (int i = 0; i < objs.Count; i++)
                {
                    DynamicObject dObj = objs[i];
                    DynamicObject coupon = dObj["CouponId"] as DynamicObject;
                    if (coupon == null || guest == null)
                    {
                        e.Cancel = true;
                        // Skips the quantity checks for this row, because they read fields of both
                        // the coupon and the card.
                        this.View.ShowErrMessage($"第{i + 1}行优惠券或会员卡不能为空.");
                        continue;
                    }
                    int couponId = Convert.ToInt32(dObj["CouponId_Id"]);
                    // The number of this coupon the member already holds, subtracted from the
                    // per-member limit below.
                    int guestHasCount = CouponServiceHelper.GetGuestHasCouponCount(this.Context, couponId, Convert.ToInt32(guest["GuestID_Id"]));//已领取数
                    int qty = Convert.ToInt16(dObj["CouponQty"]);
                    if (qty <= 0)
                    {
                        e.Cancel = true;
                        this.View.ShowErrMessage($"优惠券'{coupon["FName"]}'兑换数量必须大于0.");
                    }
                    // This is the remaining per-member allowance. With FMaxForEach 5 and 2 already
                    // held, maxQty is 3, so a quantity of 4 is rejected.
                    int maxQty = Convert.ToInt32(coupon["FMaxForEach"]) - guestHasCount;
                    if (qty > maxQty)
                    {
                        e.Cancel = true;
                        this.View.ShowErrMessage($"优惠券'{coupon["FName"]}'兑换数量{qty}不能大于当前客户最多还能领取数{maxQty}.");
                    }
                    // A null distributed count is treated as 0. With FBatchQty 100 and 98
                    // distributed, only 2 remain, so a quantity of 3 fails.
                    int hasDistributedQty = coupon["FDistributedQty"] == null ? 0 : Convert.ToInt32(coupon["FDistributedQty"]);//已派发数
                    if (qty > (Convert.ToInt32(coupon["FBatchQty"]) - hasDistributedQty))
                    {
                        e.Cancel = true;
                        this.View.ShowErrMessage($"优惠券'{coupon["FName"]}'兑换数量{qty}不能大于该券剩余张数{(Convert.ToInt32(coupon["FBatchQty"]) - hasDistributedQty)}.");
                    }
                }
            }

            // Cash, gift and coupon directions need a positive deducted-points value. Every other
            // direction, including consume, skips this check.
            switch (Convert.ToInt16(this.View.Model.GetValue("FDirectionId")))
            {
                case (int)ScoreConvertType.ScoreToCash:
                case (int)ScoreConvertType.ScoreToGift:
                case (int)ScoreConvertType.ScoreToCoupon:
                    if (Convert.ToDecimal(this.View.Model.GetValue("FDeductionDecimal")) <= 0)
                    {
                        this.View.ShowMessage("实际消耗积分为空! 请尝试检查1:积分使用规则是否填写完整; 2:当前可用积分是否够抵扣!");
                        e.Cancel = true;
                    }
                    break;
            }
        }

        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            // Coupons are issued only after the save succeeded, so the bill's primary key exists
            // to pass as the scheme id.
            if (e.OperationResult.IsSuccess)
            {
                //积分兑换ID：优惠券发放到会员中
                if (Convert.ToInt16(this.View.Model.GetValue("FDirectionId")) == (int)ScoreConvertType.ScoreToCoupon)
                    DistributeCouponToGuest();
            }
        }

        /// <summary>
        /// Issues each coupon row's quantity to the member card through CouponService, and counts
        /// results in coupons rather than rows: a failed row of 3 adds 3 to failQty. A null or
        /// empty result, or an exception, marks the row failed and appends its reason. The
        /// remaining rows are still attempted.
        /// </summary>
        private void DistributeCouponToGuest()
        {
            Entity entity = this.View.BusinessInfo.GetEntity("FConvertCouponEntity");
            DynamicObjectCollection objs = this.Model.GetEntityDataObject(entity);
            StringBuilder successMsg = new StringBuilder();
            int successQty = 0, failQty = 0;
            int couponSchemeId = Convert.ToInt32(this.View.Model.GetPKValue());
            DynamicObject guest = this.Model.GetValue("FGuestCardId") as DynamicObject;
            CouponService service = new CouponService();
            for (int i = 0; i < objs.Count; i++)
            {
                DynamicObject dObj = objs[i];
                int couponId = Convert.ToInt32(dObj["CouponId_Id"]);
                int qty = Convert.ToInt16(dObj["CouponQty"]);
                string couponName = ((DynamicObject)dObj["CouponId"])["FName"].ToString();
                try
                {
                    List<DynamicObject> reslut = service.DistributeCouponToGuest(this.Context, couponId, qty, guest["Number"].ToString(), couponSchemeId, "", "");
                    if (reslut == null || reslut.Count <= 0)
                    {
                        successMsg.AppendFormat("券{0}发放失败", couponName);
                        failQty += qty;
                    }
                    else
                        successQty += qty;
                }
                catch (Exception ex)
                {
                    failQty += qty;
                    successMsg.AppendFormat("券{0}发放失败：{1}", couponName, ex.Message);
                }
            }
            // Any failure produces one error message with the success and failure counts followed
            // by the per-coupon reasons. Otherwise a plain success message shows the count.
            if (failQty > 0)
            {
                string str = $"{successQty}张券发放成功，{failQty}张券发放失败：{successMsg.ToString()}";
                this.View.ShowErrMessage(str);
            }
            else
            {
                //发放成功
                string msg = $"{successQty}张券发放成功！";
                this.View.ShowMessage(msg);
            }

            //根据绑定的微信公众号，向微信发送积分消息通知
            string incode = guest["FThirdPartyId"] != null ? guest["FThirdPartyId"].ToString() : string.Empty;
            // A WeChat template message is queued only when at least one coupon was issued and the
            // card has a third-party id. The queued action posts it later with the captured
            // context and message.
            if (successQty > 0 && !string.IsNullOrEmpty(incode))
            {
                IxbeNo.DE.Core.Wechat.WechatTemplateMessage msg = new IxbeNo.DE.Core.Wechat.WechatTemplateMessage();
                msg.ntype = 1;
                msg.incode = incode;
                msg.itype = 13;
                // The message value is the deducted points converted to an integer.
                msg.value = Convert.ToInt32(this.View.Model.GetValue("FDeductionDecimal"));
                msg.shopname = string.Format("您兑换了{0}张优惠券", successQty);
                IxbeNo.DE.Core.Wechat.WechatMessageQueue.Instance.EnqueueItem(() =>
                {
                    IxbeNo.DE.Core.Wechat.WechatManager.Instance.PostMessage(this.Context, msg);
                });
            }
        }

        /// <summary>
        /// Reads the consume score of the chosen coupon from T_CRM_SetConvertCouponEntry, with 0
        /// passed as ExecuteScalar's default. It writes that score and the row total, so 50 points
        /// times quantity 3 gives 150. It runs only when the coupon field changes.
        /// </summary>
        private void UpdateCouponEntityScore(int row)
        {
            if (this.View.Model.GetValue("FCouponId", row) == null)
                return;
            string sql = $"/*dialect*/select FCONSUMESCORE from T_CRM_SetConvertCouponEntry where FCOUPONID = {Convert.ToInt64(((DynamicObject)this.View.Model.GetValue("FCouponId", row))["Id"])}; ";
            int consumeScore = DBUtils.ExecuteScalar<int>(this.Context, sql, 0);
            this.View.Model.SetValue("FConsumeScore", consumeScore, row);
            this.View.Model.SetValue("FTotalConsumeScore", consumeScore * Convert.ToInt16(this.View.Model.GetValue("FCouponQty", row)), row);
        }

        /// <summary>
        /// 获得限额设置数据对象
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="cardTypeId"></param>
        /// <returns></returns>
        public DynamicObject GetLimitSet(int orgId ,string cardTypeId)
        {
            // Only rows for this organization and card type with document status 'C' and forbid
            // status 'A' qualify. The card type is passed as a SQL parameter.
            string sql = string.Format("SELECT FID,FCARDTYPEID,FLIMITAMOUNT,FQUALITYDATE FROM T_CRM_LIMITSET WHERE FUSEORGID={0} AND FCARDTYPEID=@FCardTypeId AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A'", orgId);
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam("@FCardTypeId", KDDbType.String, cardTypeId));

            if (res.Count > 0)
            {
                // Returns the first matching row, or null when none match.
                return res[0];
            }
            return null;
        }

        /// <summary>
        /// 设置结算币别，汇率类型为默认值
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {
            //组织本位币
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FOrgId", "FExchangeTypeId", "FSettleCurrId");
        }

        /// <summary>
        /// 设置分录编辑权限:赠礼兑换页签为可修改，抵扣兑换页签为只读
        /// </summary>
        /// <param name="type"></param>
        private void SetEntityEnable(ScoreConvertType type)
        {
            // Gift enables only the gift grid and coupon enables only the coupon grid. Any other
            // direction disables both.
            if(ScoreConvertType.ScoreToGift== type)
            {
                this.View.GetControl("FEntity").Enabled = true;
                this.View.GetControl("FConvertCouponEntity").Enabled = false;
            }
            else if (ScoreConvertType.ScoreToCoupon == type)
            {
                this.View.GetControl("FEntity").Enabled = false;
                this.View.GetControl("FConvertCouponEntity").Enabled = true;
            }
            else
            {
                this.View.GetControl("FEntity").Enabled = false;
                this.View.GetControl("FConvertCouponEntity").Enabled = false;
            }
            //清理分录数据
            "Entity,CRM_UseConvertCouponEntry".Split(',').ToList().ForEach(entryKey=> 
            {
                // Each entry collection is cleared in the data object by its key. Both grids are
                // then refreshed so the view shows the emptied collections.
                DynamicObjectCollection objs = this.Model.DataObject[entryKey] as DynamicObjectCollection;
                objs.Clear();
            });
            this.View.UpdateView("FEntity");
            this.View.UpdateView("FConvertCouponEntity");
        }

        /// <summary>
        /// 获取下拉过滤条件
        /// </summary>
        /// <returns></returns>
        private string GetListFilterStr(string key, string guestLevelId, string cardTypeId)
        {
            // Single quotes are doubled because both values are embedded inside SQL string
            // literals.
            guestLevelId = guestLevelId.Replace("'", "''");
            cardTypeId = cardTypeId.Replace("'", "''");
            // For coupons, FID is limited to coupons from today's calendar entries of a points
            // scheme with status 'C' and forbid status 'A', matching the member's level and card
            // type. Any other key gets the material filter.
            if (key == "FCOUPONID")
                return string.Format(@"FID in (select DISTINCT TSCC.FCOUPONID  from T_CRM_SCHEMECALENDARENTRY TSAE
								left join T_CRM_SetConvertIntegral TSC ON TSC.FID = TSAE.FCONVERTINTEGRALSCHEME
								left join T_CRM_SetConvertCouponEntry TSCC on TSCC.FID = TSC.FID
								where TSAE.FDATE = '{0}'
								AND TSC.FDOCUMENTSTATUS='C' AND tsc.FFORBIDSTATUS='A'
								AND TSCC.FCOUPONGUESTLEVELID in ('{1}') 
								and TSCC.FCOUPONCARDTYPEID in ('{2}') )", DateTime.Now.Date.ToString(), guestLevelId, cardTypeId);
            // For materials, the filter keeps materials in today's scheme calendar whose
            // conversion entries match the member's level and card type exactly.
            return string.Format(@"FMATERIALID IN (SELECT DISTINCT FMATERIALID  FROM T_CRM_SchemeCalendarEntry TSAE
			  LEFT JOIN T_CRM_SetConvertIntegral TSC ON TSAE.FCONVERTINTEGRALSCHEME = TSC.FID 
			  LEFT JOIN T_CRM_SetConvertIntegralEntry TSCE ON TSAE.FCONVERTINTEGRALSCHEME = TSCE.FID
		WHERE TSAE.FDATE = '{0}' AND TSC.FDOCUMENTSTATUS = 'C'  AND tsc.FFORBIDSTATUS='A' 
		AND TSCE.FGUESTLEVELID = '{1}' AND TSCE.FCARDTYPEID = '{2}')", DateTime.Now.Date.ToString(), guestLevelId, cardTypeId);

        }
    }
}
