/*
 * Converts restaurant customers into trading customers. BeforeExecuteOperationTransaction cancels
 * the whole operation when any selected row's Id differs from its msterID, and names those
 * customers. EndOperationTransaction builds one customer object per entity from the type behind
 * the FCloudGuest field and saves them all in one call. For each result it marks the source guest
 * as converted, stores the new customer id on it and adds a T_BD_CUSTOMEREXT row with a fresh
 * sequence id. OnPreparePropertys loads the source fields that the copying reads.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.GuestPlugIns
{
    /// <summary>
    /// 转交易客户
    /// </summary>
    [Description("转交易客户")]
    public class GuestTransfer : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
        {
            // An empty selection skips the check and goes straight to the base call.
            if (e.SelectedRows.Count() > 0)
            {
                List<string> names = new List<string>();
                foreach (var item in e.SelectedRows.ToList())
                {
                    // object.Equals compares the boxed values, so equal ids of the same type count
                    // as a match even though they are separate objects.
                    if (!object.Equals(item["Id"], item["msterID"]))
                    {
                        names.Add(item["Name"].ToString());
                    }
                }
                if (names.Count > 0)
                {
                    // One mismatch cancels all selected rows, not just the offending ones.
                    e.Cancel = true;
                    string strName = string.Empty;
                    foreach (var name in names)
                    {
                        // Each name gets a trailing comma, so A and B give "A,B," ahead of the
                        // message.
                        strName += string.Format("{0},", name);
                    }
                    e.CancelMessage = string.Format("{0}创建组织不等于使用组织的客户不允许进行转交易！", strName);
                }
            }
            // The base call runs whether or not the operation was cancelled.
            base.BeforeExecuteOperationTransaction(e);
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // The new customers take their object type from the base data field FCloudGuest, so
            // they are saved as that field's referenced form.
            var cloundGuestReferenceFormObjectType = (this.BusinessInfo.GetField("FCloudGuest") as BaseDataField).RefFormDynamicObjectType;//客户
            var dataEntities = e.DataEntitys;
            int count = e.DataEntitys.Count();
            var savedyEntities = new DynamicObject[count]; //新的客户集合
            for (int index = 0; index < count; index++)  //保存云端客户
            {
                var source = dataEntities[index];
                // Source fields map onto the customer as they are, except forbid status, trading
                // currency and priority, which are fixed values.
                savedyEntities[index] = new DynamicObject(cloundGuestReferenceFormObjectType); //客户
                savedyEntities[index]["CreateOrgId_ID"] = source["CreateOrgId_ID"];
                savedyEntities[index]["UseOrgId_ID"] = source["UseOrgId_ID"];
                savedyEntities[index]["Name"] = source["Name"];
                savedyEntities[index]["Number"] = source["GuestNo"];
                savedyEntities[index]["ShortName"] = source["GuestShortName"];
                savedyEntities[index]["CreatorID_Id"] = source["CreatorID_Id"];
                savedyEntities[index]["CreateDate"] = source["CreateDate"];
                savedyEntities[index]["ModifierID_Id"] = source["ModifierID_Id"];
                savedyEntities[index]["FModifyDate"] = source["FModifyDate"];
                savedyEntities[index]["ApproverID_Id"] = source["FApproverID_Id"];
                savedyEntities[index]["ApproveDate"] = source["FApproveDate"];
                savedyEntities[index]["DocumentStatus"] = source["DocumentStatus"];
                savedyEntities[index]["ForbidStatus"] = "A";
                savedyEntities[index]["TRADINGCURRID_Id"] = 1;
                savedyEntities[index]["PRIORITY"] = 1;
            }
            // All customers are saved in one call before any guest is updated.
            var returnResult = ServiceFactory.GetService<ISaveService>(this.Context).Save(this.Context, savedyEntities); //保存客户
            for (int i = 0; i < count; i++)
            {
                // The update and the insert run as one command per guest, linking the guest to its
                // customer and adding the ext row with the same call.
                var strSql = @"UPDATE T_CRM_GUEST SET FISCONVERT=1,FBDCUSTOMERID=@FBDCUSTOMERID WHERE FID=@FID;
                                INSERT INTO T_BD_CUSTOMEREXT (FENTRYID,FCUSTID) VALUES (@FENTRYID,@FCUSTID);";
                // The i-th saved result is paired with the i-th source guest by position.
                var customerId = Convert.ToInt64(returnResult[i]["Id"]);
                // One id is drawn from the t_bd_customerext sequence per guest for the new
                // FENTRYID.
                var gusterId = new SequenceReader(this.Context).GetSequence<long>("t_bd_customerext", 1).ToArray()[0];
                SqlParam[] parameter = new SqlParam[]{
                    new SqlParam("@FBDCUSTOMERID", KDDbType.Int64, customerId),
                    new SqlParam("@FID", KDDbType.Int64, dataEntities[i]["Id"]),
                    new SqlParam("@FENTRYID", KDDbType.Int64, gusterId),
                    new SqlParam("@FCUSTID", KDDbType.Int64, customerId)
                };
                DBUtils.Execute(this.Context, strSql, parameter);//更新客户是否转换为交易客户
            }
        }

        private long IncreateCustomerextEntryId()
        {
            string sql = "select MAX(FENTRYID) FENTRYID from t_bd_customerext";
            var maxId = DBUtils.ExecuteScalar<long>(this.Context, sql, 100000);
            return maxId + 1;
        }

        /// <summary>
        /// 设置加载字段
        /// </summary>
        /// <param name="e">PreparePropertysEventArgs</param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            //创建组织
            e.FieldKeys.Add("FCreateOrgId");
            //使用组织
            e.FieldKeys.Add("FUseOrgId");
            //名称
            e.FieldKeys.Add("FName");
            //编码
            e.FieldKeys.Add("FNumber");
            //助记码
            e.FieldKeys.Add("FGuestShortName");
            //创建人
            e.FieldKeys.Add("FCreatorID");
            //创建日期
            e.FieldKeys.Add("FCreateDate");
            //修改人
            e.FieldKeys.Add("FModifierID");
            //修改日期
            e.FieldKeys.Add("FModifyDate");
            //审核人
            e.FieldKeys.Add("FApproverID");
            //审核日期
            e.FieldKeys.Add("FApproveDate");
            //数据状态
            e.FieldKeys.Add("FDocumentStatus");
            //交易币别
            e.FieldKeys.Add("FTRADINGCURRID");
            // 优先级
            e.FieldKeys.Add("FPRIORITY");
        }
    }
}
