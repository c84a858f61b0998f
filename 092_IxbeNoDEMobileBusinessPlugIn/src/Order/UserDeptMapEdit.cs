/*
 * Handles the user-to-department mapping bill. It limits the organization F7 on each row to the
 * organizations of that row's user, and fills the organization automatically when the user has
 * exactly one. It cancels the New operation when a mapping bill already exists, which keeps a
 * single mapping bill when bills are created through this form.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Mobile.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    [Description("用户与部门映射表插件")]
    public class UserDeptMapEdit : AbstractBillPlugIn
    {
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FORGID":
                    {
                        // The user is read from the row the F7 was opened on. If that row has no
                        // user, the filter is left unchanged.
                        DynamicObject userId = (DynamicObject)this.View.Model.GetValue("FUserId", e.Row);
                        if (userId != null)
                        {
                            DynamicObjectCollection userOrgs = UserDeptMapServiceHelper.GetUserOrgs(this.Context, Convert.ToInt64(userId["Id"]));
                            List<long> userOrgList = userOrgs.Select(item => { return Convert.ToInt64(item["FOrgId"]); }).ToList();

                            // An empty organization list matches no organization. The text is
                            // joined to any existing filter with AND.
                            string orgFilter = string.Format("FOrgId in ({0})", userOrgList.Count > 0 ? String.Join<long>(",", userOrgList) : "0");
                            e.ListFilterParameter.Filter = string.IsNullOrWhiteSpace(e.ListFilterParameter.Filter) ? orgFilter : e.ListFilterParameter.Filter + " AND " + orgFilter;
                        }
                        break;
                    }
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FUSERID":
                    {
                        // The new value is taken as the user id. SetOrgId then fills or clears the
                        // organization on the same row.
                        long userId = Convert.ToInt64(e.NewValue);
                        SetOrgId(userId, e.Row);
                        break;
                    }
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            if (e.Operation.FormOperation.OperationId == FormOperation.Operation_New)
            {
                // If any mapping bill already exists, New is cancelled, so a second one cannot be
                // started from this form.
                DynamicObjectCollection datas = UserDeptMapServiceHelper.GetUserDeptMap(this.Context);
                if (datas.Count > 0)
                {
                    e.Cancel = true;
                    this.View.ShowErrMessage("只能创建一张用户与部门映射表！");
                }
            }
        }

        private void SetOrgId(long userId, int row)
        {
            // Exactly one organization is filled in. With none or several, for example
            // organizations 100 and 200, FOrgId is cleared to 0 and the choice is left to the
            // filtered F7.
            DynamicObjectCollection userOrgs = UserDeptMapServiceHelper.GetUserOrgs(this.Context, userId);
            if (userOrgs.Count == 1)
            {
                this.View.Model.SetValue("FOrgId", userOrgs[0]["FOrgId"], row);
            }
            else
            {
                this.View.Model.SetValue("FOrgId", 0, row);
            }
        }
    }
}
