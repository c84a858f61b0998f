/*
 * Links an e-commerce member to a newly created system user in one fixed sequence of steps. It
 * first rejects members who already have a mapping. It then resolves the member's delivery address
 * to a province, city and county, and matches them against distribution scopes to pick an
 * organization. Next it saves a member user in that organization with the RoleId role, reads back
 * the new user id by name, and inserts the mapping row. Each step either continues or returns
 * early with a filled result. Any early return stops the later steps, but a user that was already
 * saved stays saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CRM.Contracts;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.Common.BusinessEntity.CRM;

namespace IxbeNo.DE.CRM.App.Core
{
    /// <summary>
    /// Each outcome sets Code: 0 means success, 1 means the mapping already exists, and -1 means
    /// any other failure. Every result also carries the user name and the default password.
    /// </summary>
    public class MemberAndUserService : IMemberAndUserService
    {
        /// <summary>
        /// 默认密码
        /// </summary>
        private const string Password = "888888";

        /// <summary>
        /// 会员角色内码
        /// </summary>
        private const int RoleId = 60007;

        /// <summary>
        /// 会员与用户对象映射
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="memberInfo"></param>
        /// <returns></returns>
        public MemberAndUserInfo MappingMemberAndUser(Context ctx, MemberAndUserInfo memberInfo)
        {
            // The result is filled on every path, including the catch, so callers always get an
            // object and never a thrown exception.
            MemberAndUserInfo result = new MemberAndUserInfo();

            try
            {
                #region 验证是否存在会员与用户映射关系
                // This check must come first. Without it, a repeated call would create a second
                // user and a second mapping row for the same member.
                if (ExistsMemberAndUser(ctx, memberInfo.FID))
                {
                    FillMemberAndUserInfo(result, memberInfo.UserName, 1, false, "会员的会员与用户的映射关系已经存在！");
                    return result;
                }
                #endregion

                #region 会员收货地址省市区是否存在
                // Only the first returned row is used for matching. An unknown address id gives an
                // empty collection and ends the sequence here.
                DynamicObjectCollection dyAreaCol = GetAreaInfo(ctx, memberInfo.AddressId);
                if (dyAreaCol == null || dyAreaCol.Count == 0)
                {
                    FillMemberAndUserInfo(result, memberInfo.UserName, -1, false, "会员的地址不存在省市区信息！");
                    return result;
                }
                #endregion

                #region 获取配送范围对应的组织
                // A return value of 0 means no scope matched. A scope row whose FOrgID is itself 0
                // is treated the same way.
                int orgId = GetOrgID(ctx, dyAreaCol[0]);
                if (orgId == 0)
                {
                    FillMemberAndUserInfo(result, memberInfo.UserName, -1, false, "会员的地址对应的配送范围不存在！");
                    return result;
                }
                #endregion

                #region 创建用户
                string errMsg = string.Empty;
                // errMsg holds the save's validation messages. It may be empty even when the save
                // fails.
                if (!CreateUser(ctx, orgId, memberInfo, out errMsg))
                {
                    FillMemberAndUserInfo(result, memberInfo.UserName, -1, false, errMsg);
                    return result;
                }
                #endregion

                #region 获取用户内码
                // The user id is looked up by the name just saved, because CreateUser returns only
                // success and no id.
                int userId = GetUserID(ctx, memberInfo.UserName);
                if (userId == 0)
                {
                    FillMemberAndUserInfo(result, memberInfo.UserName, -1, false, "会员对应的用户不存在！");
                    return result;
                }
                #endregion

                #region 保存会员与用户映射
                // The user already exists at this point. A failure here leaves that user without a
                // mapping, and a retry then fails to create the user again only if the save
                // rejects the duplicate name.
                if (!CreateMemberAndUser(ctx, memberInfo.FID, userId))
                {
                    FillMemberAndUserInfo(result, memberInfo.UserName, -1, false, "保存会员与用户的映射关系失败！");
                    return result;
                }
                #endregion

                // The optional parameters default to code 0, success true and an empty message.
                FillMemberAndUserInfo(result, memberInfo.UserName);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The caller gets a generic failure text
                // with code -1.
                Logger.Error("会员与用户映射异常", ex.Message, null);
                FillMemberAndUserInfo(result, memberInfo.UserName, -1, false, "会员与用户映射异常！");
            }

            return result;
        }

        /// <summary>
        /// 获取省市区信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="addressId"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetAreaInfo(Context ctx, int addressId)
        {
            // addressId is an int, so the formatted text can only be a number.
            string strSql = string.Format(@"select FREGIONID,FCITYID,FCOUNTYID from T_ECC_CARRYADDRESS where FID = {0} ", addressId);
            return DBUtils.ExecuteDynamicObject(ctx, strSql);
        }

        /// <summary>
        /// 获取配送范围对应的组织
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="areaObj"></param>
        /// <returns></returns>
        private int GetOrgID(Context ctx, DynamicObject areaObj)
        {
            // Starts at 0, which is also the value returned when nothing matches.
            int orgId = 0;
            string strSql = " select FOrgID,FProvinceID,FCityID,FAreaID from T_TALNOVEL_DistributionScope ";
            // Loads every scope row once, then matches in memory with three progressively looser
            // rules.
            DynamicObjectCollection dyScopeCol = DBUtils.ExecuteDynamicObject(ctx, strSql);
            if (dyScopeCol == null || dyScopeCol.Count == 0)
            {
                return orgId;
            }

            // The first rule is an exact match on province, city and county. For example, for an
            // address of province 5, city 50 and county 501, a row (5, 50, 501) wins here.
            // Otherwise the next rule accepts a row (5, 50, 0), and the last rule accepts a row
            // (5, 0, 0). FirstOrDefault yields 0 when no row matches.
            orgId = dyScopeCol.Where(p => Convert.ToInt32(p["FProvinceID"]) == Convert.ToInt32(areaObj["FREGIONID"])
                                  && Convert.ToInt32(p["FCITYID"]) == Convert.ToInt32(areaObj["FCITYID"])
                                  && Convert.ToInt32(p["FAreaID"]) == Convert.ToInt32(areaObj["FCOUNTYID"])).Select(p => Convert.ToInt32(p["FOrgID"])).FirstOrDefault();
            if (orgId == 0)
            {
                // The second rule is a city-wide scope, stored with county 0.
                orgId = dyScopeCol.Where(p => Convert.ToInt32(p["FProvinceID"]) == Convert.ToInt32(areaObj["FREGIONID"])
                                  && Convert.ToInt32(p["FCITYID"]) == Convert.ToInt32(areaObj["FCITYID"])
                                  && Convert.ToInt32(p["FAreaID"]) == 0).Select(p => Convert.ToInt32(p["FOrgID"])).FirstOrDefault();
                if (orgId == 0)
                {
                    // The third rule is a province-wide scope, stored with both city and county 0.
                    orgId = dyScopeCol.Where(p => Convert.ToInt32(p["FProvinceID"]) == Convert.ToInt32(areaObj["FREGIONID"])
                                      && Convert.ToInt32(p["FCITYID"]) == 0
                                      && Convert.ToInt32(p["FAreaID"]) == 0).Select(p => Convert.ToInt32(p["FOrgID"])).FirstOrDefault();
                }
            }

            return orgId;
        }

        /// <summary>
        /// 创建用户
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <param name="memberInfo"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        private bool CreateUser(Context ctx, int orgId, MemberAndUserInfo memberInfo, out string errMsg)
        {
            bool result = false;
            IMetaDataService _metaService = Kingdee.BOS.App.ServiceHelper.GetService<IMetaDataService>();
            // Loads the user form's metadata. Its BusinessInfo gives the object type, the child
            // entities and the save target.
            FormMetadata userMetadata = (FormMetadata)_metaService.Load(ctx, "SEC_User", true);
            // 构建一个动态对象，并对这个对象赋值
            DynamicObject formObj = (DynamicObject)userMetadata.BusinessInfo.GetDynamicObjectType().CreateInstance();
            formObj["Name"] = memberInfo.UserName;
            formObj["Phone"] = memberInfo.Phone;
            formObj["FMemberUser"] = true;
            // The existing comment reads "user type: system user". The value is 1.
            formObj["FUSERTYPE"] = 1; // 用户类型 系统用户
            // The existing comment reads "forbid status". The value is "A".
            formObj["FFORBIDSTATUS"] = "A"; // 禁用状态
            // The existing comment reads "owning organization". The top-level org is fixed at 1.
            // The resolved scope org is added only as the single organization entry below.
            formObj["FOrgId_Id"] = 1;     // 所属组织

            DynamicObjectCollection userorgCol = formObj["Userorg"] as DynamicObjectCollection;
            var entProp = userMetadata.BusinessInfo.GetEntity("FOrgInfo");
            DynamicObjectType dot_userorg = entProp.DynamicObjectType;
            DynamicObject userorgData = new DynamicObject(dot_userorg);
            userorgData["FOrgId_Id"] = orgId;
            // Each organization entry row holds its own role collection. The role row must be
            // added to this entry, not to the user.
            DynamicObjectCollection roleCol = userorgData["EntityRole"] as DynamicObjectCollection;
            var entRoleInfo = userMetadata.BusinessInfo.GetEntity("FRoleInfo");
            DynamicObjectType dot_role = entRoleInfo.DynamicObjectType;
            DynamicObject roleInfo = new DynamicObject(dot_role);
            roleInfo["FRoleId_Id"] = RoleId;
            roleCol.Add(roleInfo);

            userorgCol.Add(userorgData);

            DynamicObject[] formObjs = new DynamicObject[] { formObj };
            OperateOption operateOption = OperateOption.Create();
            
            // 使用这个对象和字段信息创建一个SaveService对象，调用其Save方法进行保存
            IOperationResult saveRes = new SaveService().Save(ctx, userMetadata.BusinessInfo, formObjs, operateOption, "Save");
            result = saveRes.IsSuccess;
            StringBuilder sb = new StringBuilder();
            // Messages are joined with no separator. When the save fails without validation
            // errors, the text is empty.
            foreach (ValidationErrorInfo validationError in saveRes.ValidationErrors)
            {
                sb.Append(validationError.Message);
            }
            errMsg = sb.ToString();
            return result;
        }

        /// <summary>
        /// 获取用户内码
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        private int GetUserID(Context ctx, string userName)
        {
            string strSql = "select FUSERID from T_SEC_USER where FNAME = @FNAME ";
            // Returns 0 when no row exists. If several users share the name, the scalar comes from
            // the first row returned.
            return DBUtils.ExecuteScalar<int>(ctx, strSql, 0, new SqlParam("@FNAME", KDDbType.String, userName));
        }

        /// <summary>
        /// 保存会员与用户映射
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="memberId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        private bool CreateMemberAndUser(Context ctx, int memberId, int userId)
        {
            IDBService dbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
            // Reserves one id from the table's sequence for the new mapping row.
            List<long> seqids = dbService.GetSequenceInt64(ctx, "T_CRM_MemberAndUser", 1).ToList<long>();
            if (seqids == null || seqids.Count == 0)
                return false;
            // FDATE is set by the database clock through GETDATE(), not by the application server
            // clock.
            string strSql = string.Format("insert into T_CRM_MemberAndUser(FID,FMEMBERID,FUSERID,FDATE) values({0},{1},{2},GETDATE())", seqids[0], memberId, userId);
            DBUtils.Execute(ctx, strSql);
            // A failed insert throws instead of returning false. MappingMemberAndUser's catch
            // handles it.
            return true;
        }

        /// <summary>
        /// 填充用户信息
        /// </summary>
        /// <param name="muInfo"></param>
        /// <param name="userName"></param>
        /// <param name="code"></param>
        /// <param name="success"></param>
        private void FillMemberAndUserInfo(MemberAndUserInfo muInfo, string userName, int code = 0, bool success = true, string message = "")
        {
            // Overwrites all five fields, so a result is never left half filled from an earlier
            // call.
            muInfo.Code = code;
            muInfo.Success = success;
            muInfo.UserName = userName;
            muInfo.Password = Password;
            muInfo.Message = message;
        }

        /// <summary>
        /// 会员映射关系是否存在
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="memberId"></param>
        /// <returns></returns>
        private bool ExistsMemberAndUser(Context ctx, int memberId)
        {
            string strSql = string.Format("select count(*) from T_CRM_MemberAndUser where FMEMBERID = {0} ", memberId);
            // Any existing row for the member counts, however many there are.
            return DBUtils.ExecuteScalar<int>(ctx, strSql, 0) > 0;
        }
    }
}
