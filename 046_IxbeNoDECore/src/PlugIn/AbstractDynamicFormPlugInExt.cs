/*
 * Extension helpers for dynamic form plug-ins covering field and enum lookups, record loading
 * through BusinessDataServiceHelper, list selection and isolation-organization access, form titles
 * and password checks. Several helpers build on one another: GetSingleSelItem uses GetSelectedIds,
 * and GetDealWithObjs uses GetIsolationOrgList. CheckPassword and CheckPasswordCard read the
 * stored value with private queries run through the model's IDBModelService, then compare it with
 * a hash of the input. Failed checks show a message through View.ShowErrMessage and report the
 * result as a boolean.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Web;
using Kingdee.BOS.Web.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Core.PlugIn
{
    public static class AbstractDynamicFormPlugInExt
    {
        /// <summary>
        /// gourpbyAll为空（ObjectUtils.IsNullOrEmpty）,检查指定的fieldKeys<para/>
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="objs"></param>
        /// <param name="fieldKeys"></param>
        /// <returns>返回false，检查通过，返回ture,检查未通过</returns>
        public static bool IsNullMutex(this AbstractDynamicFormPlugIn plugIn, IGrouping<object, DynamicObject> objs, List<string> fieldKeys, string message)
        {
            // Within one group, a field fails when some rows have a value and others have null; a
            // group that is all null or all filled passes. For example, values X, null, Y fail.
            // The method then shows the message naming the field in the user's locale and returns
            // true at the first failing key.
            foreach (var fieldKey in fieldKeys)
            {
                var field = plugIn.View.BusinessInfo.GetField(fieldKey);
                if (objs.Any(obj => obj[field.PropertyName] != null)
                    && objs.Any(obj => obj[field.PropertyName] == null))
                {
                    plugIn.View.ShowErrMessage(string.Format("请对【{0}】选择{1}，其所有分录下不选择{1}代表全部有效", message, field.Name[plugIn.Context.UserLocale.LCID]));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 取插件
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static object GetPropertyValue(this AbstractDynamicFormPlugIn plugIn, object obj, string propertyName = "Name")
        {
            // Null becomes an empty string, and a DynamicObject yields its named property (Name by
            // default). Any other object is returned as is.
            if (obj == null)
            {
                return "";
            }
            if (obj is DynamicObject)
            {
                return (obj as DynamicObject)[propertyName];
            }
            return obj;
        }

        /// <summary>
        /// 获取【打开当前表单】的表单
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="ctx"></param>
        /// <param name="parentPageId"></param>
        /// <returns></returns>
        public static IDynamicFormView GetParentFormView(this AbstractDynamicFormPlugIn plugIn, Context ctx, string parentPageId)
        {
            // The view is looked up by page id in the session manager of the session found from
            // ctx's user token.
            var commonSession = CommonSession.GetCurrent(ctx.UserToken);
            SessionManager sessionManager = commonSession.SessionManager;
            var mainView = ViewManager.GetView(sessionManager, parentPageId);

            return mainView;
        }

        public static void SetFormTitle(this AbstractDynamicFormPlugIn plugIn, string caption)
        {
            DynamicFormOpenParameter parm = plugIn.View.OpenParameter;
            if (parm.SubSystemId != "4a323a2291194326b8434f2a5f7036e4") //系统设置子系统ID
                return;

            // Statuses other than ADDNEW, EDIT and VIEW leave the text empty, giving a title such
            // as "Caption - ". For example, EDIT with caption "Foo" gives "Foo - 修改", stored under
            // locale 2052.
            string statusUiText = string.Empty;
            switch (parm.Status)
            {
                case OperationStatus.ADDNEW:
                    statusUiText = "新增";
                    break;
                case OperationStatus.EDIT:
                    statusUiText = "修改";
                    break;
                case OperationStatus.VIEW:
                    statusUiText = "查看";
                    break;
            }

            plugIn.View.SetFormTitle(new LocaleValue(string.Format("{0} - {1}", caption, statusUiText), 2052));
        }

        /// <summary>
        /// 获取枚举字段的字典（枚举文本，枚举值）
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="comboField"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetEnumItemDict(this AbstractDynamicFormPlugIn plugIn, string comboField)
        {
            // The field is taken from BillBusinessInfo and cast with as, so comboField must name a
            // combo field.
            var cmbField = plugIn.View.BillBusinessInfo.GetField(comboField) as ComboField;
            var enmObj = (EnumObject)cmbField.EnumObject;

            // Keys are the captions in the user's locale, so two items with the same caption make
            // ToDictionary throw.
            return enmObj.Items.ToDictionary(enmItem => enmItem.Caption[plugIn.Context.UserLocale.LCID], enmItem => enmItem.Value);
        }

        public static DynamicObjectViewCollection<EnumItem> GetEnumItemObjs(this AbstractDynamicFormPlugIn plugIn, string comboField)
        {
            // Returns the same Items collection that GetEnumItemDict builds its dictionary from.
            var cmbField = plugIn.View.BillBusinessInfo.GetField(comboField) as ComboField;
            var enmObj = (EnumObject)cmbField.EnumObject;

            return enmObj.Items;
        }

        /// <summary>
        /// 取字段Key的枚举值对应的文本
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        public static string GetEnmString(this AbstractDynamicFormPlugIn plugIn, string fieldKey,string val)
        {
            // Null or empty values, and fields that are neither combo kind, return val unchanged.
            // MulComboField is tested first and is resolved through GetMulEnumItemName.
            if (!string.IsNullOrEmpty(val))
            {
                var field = plugIn.View.BusinessInfo.GetField(fieldKey);
                if (field is MulComboField)
                {
                    return (field as MulComboField).GetMulEnumItemName(val);
                }
                else if (field is ComboField)
                {
                    return (field as ComboField).GetEnumItemName(val);
                }
            }
            return val;
        }

        /// <summary>
        /// 取基础资料列表字段
        /// </summary>
        /// <param name="baseDataField"></param>
        /// <returns></returns>
        public static DynamicObject[] GetBaseDataItems(this AbstractDynamicFormPlugIn plugIn, string baseDataField, string filter = "")
        {
            // Loads records of the form this base-data field refers to, using its lookup table and
            // form id. The filter is passed through as the key-based filter clause.
            var field = plugIn.View.BusinessInfo.GetField(baseDataField) as BaseDataField;
            return BusinessDataServiceHelper.Load(plugIn.Context, field.RefFormDynamicObjectType, new QueryBuilderParemeter()
            {
                TableName = field.LookUpObject.TableName,
                FormId = field.LookUpObject.FormId,
                FilterClauseWihtKey = filter
            });
        }

        /// <summary>
        /// 获取隔离组织ID
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="mainView"></param>
        /// <returns></returns>
        public static Int64 GetIsolationOrgId(this AbstractDynamicFormPlugIn plugIn, IListView mainView)
        {
            // Both isolation helpers cast the list model to ListModel, so mainView must use that
            // model.
            return (mainView.Model as ListModel).IsolationOrgId;
        }

        /// <summary>
        /// 获取隔离组织列表
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="mainView"></param>
        /// <returns></returns>
        public static List<Int64> GetIsolationOrgList(this AbstractDynamicFormPlugIn plugIn, IListView mainView)
        {
            return (mainView.Model as ListModel).IsolationOrgList;
        }

        /// <summary>
        /// 获取单据体实体对象
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="filterString"></param>
        /// <returns></returns>
        public static DynamicObject[] GetHeadEntitys(this AbstractDynamicFormPlugIn plugIn, string filterString = "")
        {
            // Loads the current form's objects from its root table, applying the given filter
            // clause.
            var bizInfo = plugIn.View.BusinessInfo;

            return BusinessDataServiceHelper.Load(plugIn.Context, bizInfo.GetDynamicObjectType(),
                new QueryBuilderParemeter()
                {
                    TableName = bizInfo.RootTable.Entity.TableName,
                    FormId = bizInfo.GetForm().Id,
                    FilterClauseWihtKey = filterString
                });
        }

        /// <summary>
        /// 取选中行
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="mainView"></param>
        /// <returns></returns>
        public static DynamicObject GetSingleSelItem(this AbstractDynamicFormPlugIn plugIn, IListView mainView)
        {
            // Returns null when nothing is selected. Otherwise only the first selected key is
            // loaded, and its object is returned.
            var selIds = plugIn.GetSelectedIds(mainView);
            if (selIds == null)
            {
                return null;
            }
            var mergeObjs = BusinessDataServiceHelper.Load(mainView.Context, new object[] { selIds[0] }, mainView.BillBusinessInfo.GetDynamicObjectType());
            return mergeObjs[0];
        }

        /// <summary>
        /// 合并订单数据
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="mainView"></param>
        /// <param name="exPkArray"></param>
        /// <returns></returns>
        public static DynamicObject[] GetDealWithObjs(this AbstractDynamicFormPlugIn plugIn, IListView mainView, string exPkArray = null)
        {
            // Queries the list's bill form within its isolation organizations for document status
            // A or D. exPkArray is inserted verbatim as a comma list, e.g. "1,2" gives
            // "FDOCUMENTSTATUS in ('A','D') and FID not in (1,2)".
            var qb = new QueryBuilderParemeter();
            qb.FormId = mainView.BillBusinessInfo.GetForm().Id;
            qb.IsolationOrgList.AddRange(plugIn.GetIsolationOrgList(mainView));
            qb.FilterClauseWihtKey = "FDOCUMENTSTATUS in ('A','D')";
            if (exPkArray != null)
            {
                qb.FilterClauseWihtKey = string.Format("{0} and FID not in ({1})", qb.FilterClauseWihtKey, exPkArray);
            }
            return BusinessDataServiceHelper.Load(mainView.Context, mainView.BillBusinessInfo.GetDynamicObjectType(), qb);
        }

        /// <summary>
        /// 取所有选中行的主键，若未选择任何行，则返回null
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static object[] GetSelectedIds(this AbstractDynamicFormPlugIn plugIn, IListView view)
        {
            object[] selectedIds = null;
            // Reads CanDealWithRows, and returns null rather than an empty array when there are no
            // rows.
            ListSelectedRowCollection selectedRows = view.CanDealWithRows;
            if (selectedRows != null && selectedRows.Count > 0)
            {
                selectedIds = selectedRows.GetPrimaryKeyValues();
            }
            return selectedIds;
        }

        /// <summary>
        /// 检查密码是否正确
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="userId"></param>
        /// <param name="passWord"></param>
        /// <param name="mess"></param>
        /// <returns></returns>
        public static bool CheckPassword(this AbstractDynamicFormPlugIn plugIn, Int64 userId, string passWord, string mess = "密码输入错误，请重新输入！")
        {
            var salt = string.Empty;//密码安全码，这里为了兼容历史数据，没有进行空判断
            var oldPassWord = GetOldPassword(plugIn, userId, ref salt);
            //对新输入密码
            var inputPassword = ConfidentialDataSecurityUtil.HashString(passWord);
            // With a non-blank stored salt, the input is hashed by GenSecurityPW using that salt;
            // otherwise the HashString result is kept. The result must then match the stored value
            // exactly.
            if (!ObjectUtils.IsNullOrEmptyOrWhiteSpace(salt))
            {
                inputPassword = ConfidentialDataSecurityUtil.GenSecurityPW(passWord, salt);
            }

            if (!inputPassword.Equals(oldPassWord))
            {
                plugIn.View.ShowErrMessage(mess);
                return false;
            }

            return true;
        }

        private static string GetOldPassword(this AbstractDynamicFormPlugIn plugIn, Int64 userId,ref string salt)
        {
            // The service is initialized with the model before the query runs. Column 0 is the
            // stored password, and column 1 is written to salt. With no row, an empty string is
            // returned and salt is left as passed in.
            var dbService = plugIn.Model.GetService<IDBModelService>();
            dbService.Initialize(plugIn.Model);
            var sql = string.Format("select fpassword, fMemo from t_sec_user where fuserid = {0}", userId);
            using (DataTable dts = dbService.ExecuteDataSet(sql).Tables[0])
            {
                if (dts == null || dts.Rows.Count == 0)
                {
                    return "";
                }

                salt = dts.Rows[0][1].ToString();
                return dts.Rows[0][0].ToString();
            }
        }

        /// <summary>
        /// 检查密码是否正确
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="userId"></param>
        /// <param name="passWord"></param>
        /// <param name="mess"></param>
        /// <returns></returns>
        public static bool CheckPasswordCard(this AbstractDynamicFormPlugIn plugIn, Int64 userId, string passWord, string mess = "旧密码输入错误，请重新输入！")
        {
            // The stored card password is compared with the lowercase MD5 hex of the input
            // produced by CRMEncrypt.
            var oldPassWord = GetOldPasswordCard(plugIn, userId);
            //对新输入密码
            var inputPassword = CRMEncrypt(plugIn, passWord);

            if (!inputPassword.Equals(oldPassWord))
            {
                plugIn.View.ShowErrMessage(mess);
                return false;
            }

            return true;
        }

        private static string GetOldPasswordCard(this AbstractDynamicFormPlugIn plugIn, Int64 userId)
        {
            var dbService = plugIn.Model.GetService<IDBModelService>();
            dbService.Initialize(plugIn.Model);
            // Reads the stored value from the guest card row whose FID equals userId; no row gives
            // an empty string.
            var sql = string.Format("select fpassword from t_crm_guestcard where FID = {0}", userId);
            using (DataTable dts = dbService.ExecuteDataSet(sql).Tables[0])
            {
                if (dts == null || dts.Rows.Count == 0)
                {
                    return "";
                }
                return dts.Rows[0][0].ToString();
            }
        }

        /// <summary>
        /// 商城密码加密
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="inStr"></param>
        /// <returns></returns>
        public static string CRMEncrypt(this AbstractDynamicFormPlugIn plugIn, string inStr)
        {
            // HashPasswordForStoringInConfigFile returns uppercase hex, so ToLower yields a
            // 32-character lowercase MD5 digest.
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(inStr, "MD5").ToLower();
        }
    }
}
