/*
 * Drives a manual coupon-issuing form. The user picks members and coupon batches in two
 * multi-select fields, and each pick rebuilds a matching entry grid: members are capped at 10, and
 * coupon rows are filled with batch data read by SQL. Pressing OK validates both grids, creates
 * coupons one at a time through CouponServiceHelper, stamps the creating organization on the new
 * coupon rows and can post WeChat notices. It then sends SMS to the members who received
 * something. Two instance lists link these steps: AddIssue reads listIds, and SendMsg reads
 * gustList, which AddIssue fills, so SendMsg must run after AddIssue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.BusinessEntity.CloudPlatform;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Log;
using Kingdee.BOS.Msg;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.Core.Wechat;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("手工发券")]
    public class CRMCouponIssueEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Member ids of the rows currently in the member grid, in row order. AddGuests clears and
        /// refills it, and AddIssue issues coupons to exactly these ids.
        /// </summary>
        List<int> listIds = new List<int>();
        /// <summary>
        /// Members that received at least one coupon in the last AddIssue run, with no duplicates.
        /// SendMsg uses it as the SMS recipient list.
        /// </summary>
        List<int> gustList = new List<int>();

        /// <summary>
        /// 当字段的数据发生改变时触发事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // 需要区分字段  FMULTICOUPONNO  优惠券   FMULTIGUESTNO   会员
            switch (e.Field.Key)
            {
                // Only the two multi-select fields react. Each passes the collection carried by
                // the event to a method that rebuilds the whole matching grid, and any other field
                // falls through to the default.
                case "FMultiGuestNo":
                    var multiGuestNoValue = e.OldValue as DynamicObjectCollection;
                    AddGuests(multiGuestNoValue);
                    break;
                case "FMultiCouponNo":
                    var multiCouponNoValue = e.OldValue as DynamicObjectCollection;
                    AddCoupons(multiCouponNoValue);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 数据过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            // Narrows the F7 lookups through the query filter: the coupon picker lists only
            // batches with FCOUPONKIND = 2 and FCouponMedium = 2, and the member picker lists only
            // documents with status 'C'. The key is upper-cased, so the match ignores case.
            if (e.FieldKey.ToUpper() == "FMULTICOUPONNO")
            {
                e.ListFilterParameter.Filter = " FCOUPONKIND = 2 and FCouponMedium=2 ";
            }
            if (e.FieldKey.ToUpper() == "FMULTIGUESTNO")
            {
                e.ListFilterParameter.Filter = " FDOCUMENTSTATUS='C' ";
            }
            base.BeforeF7Select(e);
        }

        /// <summary>
        /// 按钮事件
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);

            switch (e.Key)
            {
                // OK runs CheckError first, and coupons are issued only when it reports no error.
                // Messages are sent after issuing because SendMsg reads the member list that
                // AddIssue fills. This key is matched case-sensitively, while Cancel below ignores
                // case.
                case "F_JALMEREN_BTNOK":
                    if (!CheckError())
                    {
                        AddIssue();
                        SendMsg();
                    }
                    break;
                default:
                    break;
            }

            if (e.Key.EqualsIgnoreCase("F_JALMEREN_btnCancel"))
            {
                View.Close();
            }
        }

        /// <summary>
        /// 添加会员
        /// </summary>
        /// <param name="list"></param>
        private void AddGuests(DynamicObjectCollection list)
        {
            // A null collection leaves the grid and listIds unchanged.
            if (list == null)
            {
                return;
            }

            int count = list.Count;
            // At most 10 members are taken, in selection order. For example, picking 12 gives rows
            // for the first 10 and shows a notice in FGuestCount, while picking 10 or fewer clears
            // that notice.
            if (list.Count > 10)
            {
                count = 10;
                View.GetControl("FGuestCount").Text = "手工发券会员每次最多可选10人，超出10人系统自动取前10条记录";
            }
            else
                View.GetControl("FGuestCount").Text = "";


            // The grid and listIds are rebuilt from scratch so they stay aligned row for row, and
            // row i gets serial number i + 1.
            View.Model.DeleteEntryData("F_JALMEREN_Entity_Guest");
            listIds.Clear();
            for (int i = 0; i < count; i++)
            {
                // Each selected item holds the member object under FMultiGuestNo. Its Id becomes
                // FGuestId and must parse as an int to go into listIds.
                DynamicObject guestItem = (DynamicObject)list[i]["FMultiGuestNo"];

                string guestId = guestItem["GuestNo"].ToString();
                string guestName = guestItem["Name"].ToString();
                string id = guestItem["Id"].ToString();

                View.Model.CreateNewEntryRow("F_JALMEREN_Entity_Guest");
                View.Model.SetValue("FGuestSN", i + 1, i);
                View.Model.SetValue("FGuestNo", guestId, i);
                View.Model.SetValue("FGuestName", guestName, i);
                View.Model.SetValue("FGuestId", id, i);
                listIds.Add(Convert.ToInt32(id));



            }
            View.UpdateView("F_JALMEREN_Entity_Guest");

        }

        /// <summary>
        /// 添加优惠券
        /// </summary>
        /// <param name="list"></param>
        private void AddCoupons(DynamicObjectCollection list)
        {
            if (list == null)
            {
                return;
            }

            // All batch rows are loaded in one query and looked up by id below. Every selected id
            // must come back from GetCoupons, because the dictionary indexer throws
            // KeyNotFoundException for a missing key.
            List<string> couponIds = list.Select(item => item["FMultiCouponNo_Id"].ToString()).ToList();
            Dictionary<string, DynamicObject> coupons = this.GetCoupons(couponIds);
            View.Model.DeleteEntryData("F_JALMEREN_Entity_Coupon");
            for (int i = 0; i < list.Count; i++)
            {
                string couponId = list[i]["FMultiCouponNo_Id"].ToString();
                View.Model.CreateNewEntryRow("F_JALMEREN_Entity_Coupon");
                View.Model.SetValue("FCouponSN", i + 1, i);
                View.Model.SetValue("FCouponName", coupons[couponId]["FNAME"].ToString(), i);
                View.Model.SetValue("FCouponRemainQty", coupons[couponId]["FREMAINQTY"].ToString(), i);
                // Each coupon row defaults to issuing 1 per member. FCouponRemainQty is the batch
                // remainder computed in GetCoupons.
                View.Model.SetValue("FCouponIssuePer", 1, i);
                View.Model.SetValue("FMaxForEach", coupons[couponId]["FMAXFOREACH"].ToString(), i);
                View.Model.SetValue("FID", couponId, i);
                View.Model.SetValue("FPublicId", coupons[couponId]["FPUBLICID"].ToString(), i);
            }
            View.UpdateView("F_JALMEREN_Entity_Coupon");
        }

        /// <summary>
        /// Refreshes only the remaining-quantity column of the existing coupon rows after issuing.
        /// It re-reads the batches named by the multi-select field and matches each grid row by its
        /// FID, without rebuilding the rows.
        /// </summary>
        private void AddCoupons1(DynamicObjectCollection list)
        {
            if (list == null)
            {
                return;
            }

            List<string> couponIds = list.Select(item => item["FMultiCouponNo_Id"].ToString()).ToList();
            Dictionary<string, DynamicObject> coupons = this.GetCoupons(couponIds);

            //获得数据实体
            var entity = this.Model.BusinessInfo.GetEntity("F_JALMEREN_Entity_Coupon");

            //获得数据
            DynamicObjectCollection dyDatas = this.Model.GetEntityDataObject(entity);
            for (int i = 0; i < dyDatas.Count; i++)
            {
                string couponId = dyDatas[i]["FID"].ToString();
                var remainValue = coupons[couponId]["FREMAINQTY"];
                View.Model.SetValue("FCouponRemainQty", remainValue, i);
            }
        }

        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <param name="guestIds"></param>
        /// <returns></returns>
        private Dictionary<string, DynamicObject> GetGuests(List<int> guestIds)
        {
            // Returns the id, mobile and localized name only for members with a non-empty mobile,
            // keyed by the id as a string. An empty id list returns null without running a query.
            if (guestIds.Count > 0)
            {
                string sql = $@"/*dialect*/ 
					select TG.FID,TG.FMOBILE,TGL.FNAME AS FNAME
                     FROM dbo.T_CRM_GUEST AS TG
                     LEFT JOIN dbo.T_CRM_GUEST_L AS TGL
                     ON TG.FID = TGL.FID AND TGL.FLOCALEID = 2052 where " +
                     $" FMOBILE<>'' and TG.FID in ({string.Join(",", guestIds)})";

                return DBUtils.ExecuteDynamicObject(this.Context, sql).ToDictionary(item => item["FID"].ToString());
            }

            return null;
        }

        /// <summary>
        /// 获取优惠券信息
        /// </summary>
        /// <param name="couponIds"></param>
        /// <returns></returns>
        private Dictionary<string, DynamicObject> GetCoupons(List<string> couponIds)
        {
            // FREMAINQTY is FBATCHQTY minus the distributed quantity, with a null distributed
            // quantity counted as 0; for example, a batch of 100 with 30 distributed gives 70.
            // Each id is quoted with embedded single quotes doubled, and the result is keyed by
            // FID as a string.
            string sql = $@"/*dialect*/ 
					select FID,FName,FBATCHQTY, IsNULL(FDISTRIBUTEDQTY,0) AS FDISTRIBUTEDQTY,FBATCHQTY-IsNULL(FDISTRIBUTEDQTY,0) AS FREMAINQTY,FMAXFOREACH,FPUBLICAPPID as FPUBLICID
                    from T_CRM_CouponBatchCreate where FID in ('{string.Join("','", couponIds.Select(id => id.Replace("'", "''")))}')";

            return DBUtils.ExecuteDynamicObject(this.Context, sql).ToDictionary(item => item["FID"].ToString());
        }

        /// <summary>
        /// 检查是否有错误
        /// </summary>
        private bool CheckError()
        {
            // Returns true when an error has been shown and issuing must stop. An empty member
            // grid or an empty coupon grid fails first.
            var guestData = View.Model.GetEntityDataObject(View.BusinessInfo.GetEntryEntity("F_JALMEREN_Entity_Guest"));
            if (guestData.Count < 1)
            {
                View.ShowErrMessage("请选择会员数据！");
                return true;
            }
            var couponData = View.Model.GetEntityDataObject(View.BusinessInfo.GetEntryEntity("F_JALMEREN_Entity_Coupon"));
            if (couponData.Count < 1)
            {
                View.ShowErrMessage("请选择优惠券数据！");
                return true;
            }

            // For each coupon row, the per-member quantity must be an integer of at least 1, and
            // the remainder must cover that quantity for every member. For example, a remainder of
            // 5 with 2 per member and 3 members needs 6, so the row fails. The first failing row
            // ends the check.
            foreach (var item in couponData)
            {
                object name = item["FCouponName"];
                int remainQty = int.Parse(item["FCouponRemainQty"].ToString());
                string issQty = item["FCouponIssuePer"].ToString();
                int maxForEach = int.Parse(item["FMaxForEach"].ToString());
                if (int.TryParse(issQty, out int outQty))
                {
                    if (outQty < 1)
                    {
                        View.ShowErrMessage($"{name} 券数量不能为0");
                        return true;
                    }
                }
                else
                {
                    View.ShowErrMessage("请输入整数类型");
                    return true;
                }
                if (remainQty < outQty * guestData.Count)
                {
                    View.ShowErrMessage($"{name} 剩余数量不足");
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// 添加优惠券发送记录
        /// </summary>
        private void AddIssue()
        {
            //当前操作的组织id
            var createorginfo = View.Model.GetValue("FCreateOrgId");
            // The creating organization id is used as both the fetch and the distribute
            // organization of every coupon created below.
            string createOrgId = ((DynamicObject)createorginfo)["id"].ToString();

            List<int> couponIds = (View.Model.GetValue("FMultiCouponNo") as DynamicObjectCollection).Select(item => int.Parse(item["FMultiCouponNo_Id"].ToString())).ToList(); //优惠券id
            var couponData = View.Model.GetEntityDataObject(View.BusinessInfo.GetEntryEntity("F_JALMEREN_Entity_Coupon"));
            string msgString = "";
            if (View.Model.GetValue("F_JALMEREN_Remarks") != null)
            {
                msgString = View.Model.GetValue("F_JALMEREN_Remarks").ToString();
            }
            bool weChat = (bool)View.Model.GetValue("F_JALMEREN_CheckBox_WeChat");
            StringBuilder sb = new StringBuilder();
            List<string> fids = new List<string>();
            gustList.Clear();
            // Every member in listIds gets, for every coupon row, FCouponIssuePer coupons, each
            // from a separate CreateCoupon call. For example, 3 members and 2 rows issuing 2 each
            // make 12 calls.
            foreach (int guestId in listIds)
            {


                foreach (var item in couponData)
                {
                    int couponId = int.Parse(item["FID"].ToString());
                    int couponCount = int.Parse(item["FCouponIssuePer"].ToString());
                    var publicId = item["FPublicId"];
                    string appId = publicId == null ? string.Empty : publicId.ToString();
                    for (int i = 0; i < couponCount; i++)
                    {
                        try
                        {
                            var fdyresp = CouponServiceHelper.CreateCoupon(this.Context, couponId,
                              guestId, 3);

                            // A null result counts as not issued, so the member is not added to
                            // gustList and no WeChat notice is sent.
                            if (fdyresp != null)
                            {
                                if (!gustList.Contains(guestId))
                                {
                                    gustList.Add(guestId);
                                }
                                if (!fids.Contains(fdyresp["FID"].ToString()))
                                {
                                    fids.Add(fdyresp["FID"].ToString());
                                }
                                // With the WeChat box checked, one notice is posted per created
                                // coupon, and only for batches that carry a public app id.
                                if (weChat && !string.IsNullOrEmpty(appId))
                                {
                                    SendWeChat1(guestId, appId, msgString);
                                }
                            }

                        }
                        catch (Exception e)
                        {

                            // An exception records its message and stops issuing that coupon row
                            // to this member only. The loops continue with the next row and the
                            // next member, so one run can partly succeed.
                            sb.Append(e.Message);
                            sb.Append("\r\n");
                            break;
                        }
                    }
                }
            }
            // All newly created coupon rows get their organizations in a single update, which is
            // skipped when nothing was created.
            if (fids.Count > 0)
            {
                UpdateCouponInfo(fids, createOrgId, createOrgId);
            }

            // With no recorded errors a success message is shown; otherwise the collected messages
            // are shown, one per line.
            if (sb.Length == 0)
            {
                View.ShowMessage("发放成功!");

            }
            else
            {
                View.ShowMessage(sb.ToString());
            }
            // Remaining quantities in the coupon grid are re-read, so a second OK is checked
            // against the updated batch stock.
            AddCoupons1(View.Model.GetValue("FMultiCouponNo") as DynamicObjectCollection);
        }

        /// <summary>
        /// 更新优惠券处理机构和发放机构
        /// </summary>
        /// <param name="fids"></param>
        /// <param name="fetchOrgId"></param>
        /// <param name="distributeOrgID"></param>
        private void UpdateCouponInfo(List<string> fids, string fetchOrgId, string distributeOrgID)
        {
            // Sets both organization columns and FOpSourceType '3' on each created coupon. The
            // organization ids are passed as parameters, while the FID list is joined directly
            // into the IN clause.
            string sql = $@"/*dialect*/	 
                        update T_CRM_Coupon set FFETCHORGID=@FetchOrgId, FDISTRIBUTEORGID=@DistributeOrgId,FOpSourceType='3' where FID in ({String.Join(",", fids)})";
            List<SqlParam> sqlParams = new List<SqlParam>
            {
                new SqlParam("@FetchOrgId", KDDbType.String, fetchOrgId ?? string.Empty),
                new SqlParam("@DistributeOrgId", KDDbType.String, distributeOrgID ?? string.Empty)
            };
            DBUtils.Execute(this.Context, sql, sqlParams);
        }

        /// <summary>
        /// 发送短信和微信通知
        /// </summary>
        private void SendMsg()
        {
            // Recipients are only the members that actually received a coupon in AddIssue.
            List<int> guestIds = gustList;
            string msgString = "";
            if (View.Model.GetValue("F_JALMEREN_Remarks") != null)
            {
                msgString = View.Model.GetValue("F_JALMEREN_Remarks").ToString();
            }

            bool sms = (bool)View.Model.GetValue("F_JALMEREN_CheckBox_SMS");


            // SMS is sent only when its box is checked, with the remark text as the message body.
            // Members without a mobile are absent from the GetGuests result and are skipped, and
            // each stored mobile is passed through CRMPhoneEncrypt.Decrypt before sending.
            if (sms)
            {
                Dictionary<string, DynamicObject> gusts = this.GetGuests(guestIds);
                List<PhoneInfo> phoneInfos = new List<PhoneInfo>();
                foreach (int guestId in guestIds)
                {
                    string guid = guestId.ToString();
                    if (gusts.ContainsKey(guid))
                    {
                        PhoneInfo phoneInfo = new PhoneInfo()
                        {
                            Phone = CRMPhoneEncrypt.Decrypt(gusts[guid]["FMOBILE"].ToString()),
                            ReceiverName = gusts[guid]["FNAME"].ToString(),
                            ReceiverUser = guestId
                        };
                        phoneInfos.Add(phoneInfo);
                    }
                }
                SendSms(msgString, phoneInfos);
            }

            // This success message is shown whether or not SMS was sent.
            View.ShowMessage(ResManager.LoadKDString("发券成功!", "016108000000552", SubSystemType.BOS));
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        /// <param name="content"></param>
        /// <param name="phoneInfos"></param>
        private void SendSms(string content, List<PhoneInfo> phoneInfos)
        {
            // Send failures and exceptions are only logged under CRMCouponIssueSms, so SMS
            // problems do not interrupt the rest of the OK handling.
            try
            {
                string msgContent = content;
                CloudSMSInfo cloudSMSInfo = new CloudSMSInfo()
                {
                    SMSMessage = msgContent,
                    PhoneInfos = phoneInfos
                };
                ResultInfo<CloudApiInfo> result = SMSServiceHelper.SendMessage(Context, cloudSMSInfo);
                if (!result.Successful)
                {
                    Logger.Info("CRMCouponIssueSms", result.Message);
                }
            }
            catch (Exception exe)
            {
                Logger.Info("CRMCouponIssueSms", "error：" + exe.Message);
            }
        }

        /// <summary>
        /// 发送微信通知
        /// </summary>
        private void SendWeChat(List<int> guestIds)
        {
            // Reads each member's third-party id from the member card with FTHIRDPARTYTYPE '1' and
            // posts a coupon template message addressed to it. A failure is logged and the loop
            // moves on to the next member.
            foreach (int guestId in guestIds)
            {
                try
                {
                    string sql = $"/*dialect*/ select FTHIRDPARTYID from T_CRM_GUESTCARD where FGUESTID = {guestId} and FTHIRDPARTYTYPE='1' ;";
                    var templateInfo = new WechatTemplateMessage();
                    templateInfo.ntype = 1;//优惠券
                    templateInfo.incode = DBUtils.ExecuteScalar<string>(this.Context, sql, "");
                    templateInfo.itype = 21;//有优惠券过期
                    templateInfo.shopname = "";
                    WechatManager.Instance.PostMessage(this.Context, templateInfo);
                    Logger.Info("CRMCouponIssueEdit", "推送完成");
                }
                catch (Exception exe)
                {
                    var msg = exe.Message;
                    Logger.Info("CRMCouponIssueEdit", "error：" + exe.Message);
                    continue;
                }
            }
        }
        /// <summary>
        /// 发送微信通知 去除挑选的会员有不是关注公众号
        /// </summary>
        private void SendWeChat1(int guestId, string appId, string msgString)
        {
            // Posts one coupon template message addressed by member id and public app id, carrying
            // the remark text in shopname. Exceptions are logged and swallowed so the issuing loop
            // keeps going.
            try
            {
                var templateInfo = new WechatTemplateMessage();
                templateInfo.ntype = 1;//优惠券
                templateInfo.incode = guestId.ToString();
                templateInfo.publicid = appId;
                templateInfo.itype = 21;
                templateInfo.shopname = msgString;
                WechatManager.Instance.PostMessage(this.Context, templateInfo);
                Logger.Info("CRMCouponIssueEdit", "推送完成");
            }
            catch (Exception exe)
            {
                var msg = exe.Message;
                Logger.Info("CRMCouponIssueEdit", "error：" + exe.Message);
            }
        }

        /// <summary>
        /// 在表体工具栏点击新增行、插入行，会触发此事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            //删除当前行 删除能同时选择多行 选中的行号集合eventArgs.GetSelectedRows()

            switch (e.BarItemKey)
            {
                // After member rows are deleted, the remaining rows are renumbered 1 to n. Their
                // distinct FGuestId values are then written back to the multi-select field so the
                // selection matches the grid.
                case "tbDel":
                    //删除当前行
                    var objs1 = View.Model.GetEntityDataObject(View.BusinessInfo.GetEntryEntity("F_JALMEREN_Entity_Guest"));
                    for (int i = 0; i < objs1.Count; i++)
                    {
                        View.Model.SetValue("FGuestSN", i + 1, i);
                    }

                    View.UpdateView("F_JALMEREN_Entity_Guest");

                    var strCoupons = objs1.Select(r => r["FGuestId"].ToString()).Distinct().ToArray();

                    View.Model.SetItemValueByID("FMultiGuestNo", strCoupons, 0);
                    break;
                // Same steps for coupon rows: renumber them, then write the remaining distinct FID
                // values back to the coupon multi-select field.
                case "tbDEL2":
                    //删除当前行
                    var objs2 = View.Model.GetEntityDataObject(View.BusinessInfo.GetEntryEntity("F_JALMEREN_Entity_Coupon"));
                    for (int i = 0; i < objs2.Count; i++)
                    {
                        View.Model.SetValue("FCouponSN", i + 1, i);
                    }

                    View.UpdateView("F_JALMEREN_Entity_Coupon");
                    var strGuests = objs2.Select(r => r["FID"].ToString()).Distinct().ToArray();

                    View.Model.SetItemValueByID("FMultiCouponNo", strGuests, 0);
                    break;
                default:
                    break;

            }
        }

    }
}
