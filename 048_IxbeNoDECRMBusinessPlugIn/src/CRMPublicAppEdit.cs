/*
 * Stops a second official-account record from being saved with the booking flag, and passes each
 * successfully saved record on to CardCommon.SetPublicInfo. BeforeSave queries other stored
 * records before the save goes ahead. AfterSave reads the form's id, account id, name and booking
 * flag only when the save result reports success.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.App.Core.CRM;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("公众号表单插件")]
    public class CRMPublicAppEdit : AbstractBillPlugIn
    {
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            bool isBookingApp = (bool)this.View.Model.GetValue("FIsBookingApp");

            if (isBookingApp)
            {
                int fid = Convert.ToInt32(this.View.Model.DataObject["Id"]);
                // Leaving out the current FID means an already-flagged record can be saved again
                // without matching itself.
                string sql = string.Format(@"/*dialect*/ select FID from T_CRM_PublicApp where FIsBookingApp='1' and FID <> {0}", fid);

                // Any other flagged record returns its FID, which cancels the save and shows the
                // error. When no row is found, the fallback 0 lets the save go on.
                if (DBUtils.ExecuteScalar<int>(this.Context, sql, 0) > 0)
                {
                    e.Cancel = true;
                    this.View.ShowErrMessage("已存在订货公众号！");
                }
            }
        }

        public override void AfterSave(AfterSaveEventArgs e)
        {
            // SetPublicInfo receives data only after the save has succeeded.
            if (e.OperationResult.IsSuccess)
            {
                PublicInfo publicInfo = new PublicInfo();
                publicInfo.FID = Convert.ToInt32(this.View.Model.DataObject["Id"]);
                // ToString is called directly, so both the account id field and the name field
                // must hold a value at this point.
                publicInfo.PublicId = this.View.Model.GetValue("FPublicAppId").ToString();
                publicInfo.PublicName = this.View.Model.GetValue("FPubicAppName").ToString();
                publicInfo.IsBookingApp = Convert.ToBoolean(this.View.Model.GetValue("FIsBookingApp"));

                CardCommon.SetPublicInfo(this.Context, publicInfo);
            }
        }
    }
}
