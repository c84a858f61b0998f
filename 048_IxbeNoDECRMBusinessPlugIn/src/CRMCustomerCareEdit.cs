/*
 * Handles the customer care sending form, where each entry row holds a customer, a memorial date
 * and a message text. AfterDoOperation chooses the work by operation name. GetMemorialGuest fills
 * the FEntity rows from the memorial ID of the selected care message, and SmsMsgPrase then fills
 * the placeholders in each row's text with that row's customer field values. SendSms sends each
 * row's stored text to that row's mobile number, so placeholders must already be filled in, or
 * they go out as typed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity;
using IxbeNo.DE.CRM.ServiceHelper;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 【用户自定义】客户关怀发送表单插件
    /// </summary>
    [Description("客户关怀发送表单插件")]
    public class CRMCustomerCareEdit : CRMMessageSetEditBase
    {
        /// <summary>
        /// 单据操作后事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            //下面增加监控按钮操作的控制代码
            switch (e.Operation.Operation.ToString())
            {
                // Filling the rows and then parsing them means the template text just loaded is
                // resolved for every new row in the same operation.
                case "GetMemorialGuest":
                    GetMemorialGuest();
                    SmsMsgPrase();
                    break;
                case "SendSms":
                    // One list is reused and cleared for each row, so every SMS call carries a
                    // single number and that row's own text.
                    List<string> mobiles = new List<string>();
                    DynamicObjectCollection employees = this.View.Model.DataObject["FEntity"] as DynamicObjectCollection;
                    foreach (DynamicObject employee in employees)
                    {
                        // Rows with no mobile are skipped and get no SMS.
                        if (employee["Mobile"] != null)
                        {
                            mobiles.Clear();
                            mobiles.Add(employee["Mobile"].ToString());
                            SMSServiceHelper.SendSMS(this.View.Context, mobiles, employee["MsgText"].ToString());
                        }
                    }
                    break;
                case "SmsMsgPrase":
                    SmsMsgPrase();
                    break;
            }
            // The base handler runs after the plugin's own work for every operation, matched or
            // not.
            base.AfterDoOperation(e);
        }

        /// <summary>
        /// 数据改变
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
        }

        /// <summary>
        /// 系统F7界面展示之前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
        }

        /// <summary>
        /// 获取纪念日到期客户
        /// </summary>
        private void GetMemorialGuest()
        {
            // With no care message chosen, the user is told to enter one and the entries are left
            // as they are.
            if (this.View.Model.GetValue("FCustomerCareMsg") != null)
            {
                DataTable dtGuest = new DataTable();
                string memorialID = "0";
                DynamicObject obj = (DynamicObject)this.View.Model.GetValue("FCustomerCareMsg");
                if (obj != null)
                {
                    memorialID = obj["ID"].ToString();
                }
                // The returned table must have the columns FID, FMEMORIALID, FMEMORIALDATE and
                // FCONTENT, which are read below.
                dtGuest = CustomerCareServiceHelper.GetMemorialGuest(this.View.Model.Context, memorialID);
                // Existing entries are deleted only when at least one customer is found, so an
                // empty result keeps the current grid.
                if (dtGuest.Rows.Count > 0)
                {
                    //清空原有分录记录
                    this.View.Model.DeleteEntryData("FEntity");
                    //插入新的分录记录
                    for (int i = 0; i < dtGuest.Rows.Count; i++)
                    {
                        // The entry was cleared just before, so the row appended here has index i,
                        // which the SetValue calls below depend on.
                        this.View.Model.CreateNewEntryRow("FEntity");
                        // FCustomer is set from the customer ID as a string, which loads the
                        // customer object that SmsMsgPrase later reads.
                        this.View.Model.SetValue("FCustomer", dtGuest.Rows[i]["FID"].ToString(), i);
                        this.View.Model.SetValue("FMemorial", dtGuest.Rows[i]["FMEMORIALID"].ToString(), i);
                        this.View.Model.SetValue("FMemorialDate", dtGuest.Rows[i]["FMEMORIALDATE"].ToString(), i);
                        this.View.Model.SetValue("FMsgText", dtGuest.Rows[i]["FCONTENT"].ToString(), i);
                        this.View.UpdateView("FCustomer");
                    }
                    this.View.UpdateView("FEntity");
                }
            }
            else
            {
                this.View.ShowNotificationMessage(ResManager.LoadKDString("请先录入关怀消息！", "016108000001075", SubSystemType.CRM));
            }
        }

        /// <summary>
        /// 消息内容处理
        /// </summary>
        /// <param name="rowIndex"></param>
        private void SmsMsgPrase(int rowIndex = 0)
        {
            // The CRM_Guest form metadata supplies the field keys that the placeholders in the
            // message may name.
            FormMetadata MetadataMain = FormMetaDataCache.GetCachedFormMetaData(base.Context, "CRM_Guest");
            DynamicObjectCollection employees = this.View.Model.DataObject["FEntity"] as DynamicObjectCollection;
            //循环处理每一行
            for (int i = rowIndex; i < employees.Count; i++)
            {
                // Starts at rowIndex, which is 0 for the calls in this class, so every row is
                // processed.
                string msgText = this.View.Model.GetValue("FMsgText", i).ToString();
                DynamicObject guest = this.View.Model.GetValue("FCustomer", i) as DynamicObject;
                // Matches tokens such as "{FBillHead.FName}", where a word, one more character and
                // another word sit in braces.
                MatchCollection matchs = Regex.Matches(msgText, "{\\w+.(?<val>\\w+)}");
                foreach (Match m in matchs)
                {
                    // Strips "{FBillHead." and "}" to get the key, for example "FName", and looks
                    // it up among the fields of the first entity.
                    Field fild = MetadataMain.BusinessInfo.Entrys[0].Fields.Find(obj => obj.Key == m.Value.Replace("{FBillHead.", "").Replace("}", ""));
                    // Tokens whose key is not a known field stay in the text as written.
                    if (fild == null)
                    {
                        continue;
                    }
                    // Replaces every copy of the token with the customer's value under the field's
                    // property name. For example, "Dear {FBillHead.FName}" with a value of "ABC"
                    // becomes "Dear ABC".
                    msgText = msgText.Replace(m.Value, guest[fild.PropertyName].ToString());
                }
                this.View.Model.SetValue("FMsgText", msgText, i);
            }
        }
    }
}
