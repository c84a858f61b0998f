/*
 * Adds two toolbar actions to the user list. tbPosNew opens a new SEC_User bill modally with
 * AddPosUser set to 1, which DE_SEC_UserEdit reads to skip its base setup. tbSendCustomerPlatform
 * runs SyncToPosOnline, which checks the selection, org binding and phone numbers and fetches a
 * token. It then posts users, user-role links and portal users in that order, stopping at the
 * first failure. Only when all three posts succeed are the users flagged through
 * UpdateSyncPlatformStatus.
 */
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.Core.CRM;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 用户列表
    /// </summary>
    public class DE_SEC_UserList : AbstractListPlugIn
    {
        /// <summary>
        /// 工具条点击事件
        /// </summary>
        /// <param name="e">事件消息</param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbPosNew":
                    var showParam = new BillShowParameter();
                    showParam.FormId = "SEC_User";
                    showParam.ParentPageId = this.View.PageId;
                    showParam.Status = Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW;
                    showParam.OpenStyle.ShowType = Kingdee.BOS.Core.DynamicForm.ShowType.Modal;
                    // This parameter is the only signal DE_SEC_UserEdit uses to bypass base
                    // initialization and data binding.
                    showParam.CustomParams.Add("AddPosUser", "1");
                    View.ShowForm(showParam);
                    break;
                case "tbSendCustomerPlatform":
                    this.SyncToPosOnline();
                    break;
            }
        }
        /// <summary>
        /// 人员发布到客户平台
        /// </summary>
        private void SyncToPosOnline()
        {
            int[] pks = null;
            int total = 0;
            string strV = string.Empty;

            #region 验证选中用户
            // Primary keys are parsed as int, so a non-numeric key throws here; with no rows,
            // total stays 0 and the warning below ends the action.
            if (ListView.SelectedRowsInfo != null && ListView.SelectedRowsInfo.Count() > 0)
            {
                pks = ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                total = pks.Count();
            }
            if (total == 0)
            {
                strV = "请选择需发布到商户平台的用户！";
                View.ShowWarnningMessage(strV, string.Empty);
                return;
            }

            //判断权限组中除门店外的用户必须有组织
            DynamicObjectCollection userList = this.NoOrgValid(pks.ToList());
            if (userList.Count > 0)
            {
                List<string> listUser = userList.Select(p => p["FNAME"].ToString()).ToList();
                this.View.ShowErrMessage(string.Format("用户{0}未在组织角色中设置组织，不可同步商户平台！", string.Join(",", listUser)));
                return;
            }
            #endregion

            HashSet<string> invalidPhones = new HashSet<string>();
            // The phone is read from the grid row, not from the database, so the FPHONE column
            // must be shown; the first row without it ends the action.
            foreach (var selectRow in ListView.SelectedRowsInfo)
            {
                if (!selectRow.DataRow.ColumnContains("FPHONE"))
                {
                    this.View.ShowWarnningMessage("发布商户平台前请显示列【移动号码】", string.Empty);
                    return;
                }

                // A null phone counts as empty. Blank or badly formatted numbers add the user name
                // to the set once, so two rows of the same user with blank phones give one name in
                // the warning.
                string Mobile = selectRow.DataRow["FPHONE"] == null ? "" : selectRow.DataRow["FPHONE"].ToString();
                if (string.IsNullOrEmpty(Mobile.Trim()) || !CRMCommonHelper.IsValidPhoneFormat(Mobile.Trim()))
                {
                    string errMsg = selectRow.DataRow["FNAME"].ToString();
                    if (!invalidPhones.Contains(errMsg))
                    {
                        invalidPhones.Add(errMsg);
                    }
                }
            }
            StringBuilder strBuilder = new StringBuilder();
            if (invalidPhones.Count > 0)
            {
                strBuilder.Append("发布的用户必须存在格式正确的手机号码！");
                strBuilder.AppendLine();
                strBuilder.AppendFormat("用户名：{0}", string.Join("，", invalidPhones.ToArray()));
                strV = strBuilder.ToString();
                this.View.ShowWarnningMessage(strV, string.Empty);
                return;
            }

            // The builder is cleared and reused to collect the per-step results shown at the end.
            strBuilder.Clear();
            try
            {
                var commonParameter = CommonServiceHelper.GetPlatformAccessParameter(this.Context);

                #region 获取发布token
                string messaage = string.Empty;

                //POS token
                string strToken = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, commonParameter, ref messaage);
                if (string.IsNullOrWhiteSpace(strToken))
                {
                    this.View.ShowErrMessage(messaage);
                    return;
                }
                #endregion

                #region 发布Pos信息
                //用户
                strBuilder.Append("用户发布：");
                // Nothing here undoes earlier posts when a later step fails; the sequence just
                // stops before UpdateSyncPlatformStatus, so users can be posted without being
                // flagged.
                if (!YunDianTongPosOnlineServiceHelper.PostUserToPosOnLine(this.Context, pks, strToken, commonParameter, ref messaage))
                {
                    strBuilder.AppendLine($"发布失败！{messaage}");
                    this.View.ShowErrMessage(strBuilder.ToString());
                    return;
                }
                strBuilder.AppendLine($"已发布成功!{messaage}");
                //用户角色关系发布
                strBuilder.Append("用户角色关系发布：");
                if (!YunDianTongPosOnlineServiceHelper.PostUserRoleMapToPosOnLine(this.Context, pks, strToken, commonParameter, ref messaage))
                {
                    strBuilder.AppendLine($"发布失败！{messaage}");
                    this.View.ShowErrMessage(strBuilder.ToString());
                    return;
                }
                strBuilder.AppendLine($"已发布成功{messaage}");
                #endregion

                #region 获取商户平台登陆Token并发布信息
                strBuilder.Append("用户发布商户平台：");

                string portalToken = string.Empty;
                // portalToken is fetched only for local POS; otherwise it stays empty and is
                // passed that way to PostUserToPortal.
                if (commonParameter.IsLocalPos)
                {
                    portalToken = YunDianTongPosOnlineServiceHelper.GetBasePortalToken(this.Context, commonParameter, ref messaage);
                    if (string.IsNullOrWhiteSpace(portalToken))
                    {
                        this.View.ShowErrMessage(messaage);
                        return;
                    }
                }

                if (!YunDianTongPosOnlineServiceHelper.PostUserToPortal(this.Context, pks, portalToken, commonParameter, ref messaage))
                {
                    strBuilder.AppendLine($"发布失败！{messaage}");
                    this.View.ShowErrMessage(strBuilder.ToString());
                    return;
                }
                strBuilder.AppendLine($"已发布成功{messaage}");

                //更新发布平台
                UpdateSyncPlatformStatus(pks.ToList(), 1);
                #endregion
                this.View.ShowMessage(strBuilder.ToString());
            }
            catch (Exception ex)
            {
                // Any exception from the helpers or the update ends in one error message; steps
                // finished before it stay done.
                this.View.ShowErrMessage($"发布异常！{ex.Message}");
            }
        }

        /// <summary>
        /// 更新发布平台
        /// </summary>
        /// <param name="userIdList"></param>
        /// <param name="status"></param>
        private void UpdateSyncPlatformStatus(List<int> userIdList, int status)
        {
            // The ids are joined into the IN list. For ids 5 and 7 with status 1 the statement
            // becomes UPDATE T_SEC_user SET FHasSendPlatform = 1 WHERE FUSERID IN (5,7).
            string sql = string.Format(
                @"UPDATE T_SEC_user SET FHasSendPlatform = {0} WHERE FUSERID IN ({1})",
                      status, string.Join(",", userIdList));
            Kingdee.BOS.ServiceHelper.DBServiceHelper.Execute(this.Context, sql);
        }

        /// <summary>
        /// 权限组中除门店外的用户必须有绑定组织
        /// </summary>
        /// <param name="selectIdList"></param>
        private DynamicObjectCollection NoOrgValid(List<int> selectIdList)
        {
            // Returns the names of selected users with no row in t_sec_userorg; an empty
            // collection means each selected user has at least one org.
            string sql = string.Format(@"SELECT FNAME
                FROM T_SEC_user TU
                WHERE NOT EXISTS (SELECT 1 FROM t_sec_userorg WHERE FUSERID = TU.FUSERID) and FUSERID IN ({0})", string.Join(",", selectIdList));
            DynamicObjectCollection userList = DBServiceHelper.ExecuteDynamicObject(this.Context, sql);
            return userList;
        }
    }
}
