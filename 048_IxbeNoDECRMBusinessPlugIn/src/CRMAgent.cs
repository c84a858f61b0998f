/*
 * Fills the agent bill's display fields when it is opened to add or edit. The linked member's
 * stored mobile is decrypted into FMobile. For an audited agent, FReferConsumer gets one row per
 * member whose FREFEREES is this agent's member, each with the sum of that member's non-cancelled
 * share-journal amounts as commission. DataChanged updates FMobile whenever FGuestId changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.SqlBuilder;
using IxbeNo.DE.Core.CRM;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("经纪人表单插件")]
    public class CRMAgent : AbstractBillPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW || this.View.OpenParameter.Status == OperationStatus.EDIT)
            {
                var dy = this.View.Model.GetValue("FGuestId") as DynamicObject;
                // With no member, or a member with an empty mobile, FMobile is left as it is.
                string mb = dy == null ? "" : dy["Mobile"].ToString();
                if (!string.IsNullOrEmpty(mb))
                {
                    this.View.Model.SetValue("FMobile", CRMPhoneEncrypt.Decrypt(mb));
                }

                if (this.View.Model.GetValue("FDocumentStatus").ToString() == "C")
                {
                    // The member id is converted to an integer and written into the query text.
                    int fID = Convert.ToInt32((this.View.Model.GetValue("FGuestId") as DynamicObject)["Id"]);
                    // Rows are grouped per referred member. The LEFT JOIN with ISNULL(SUM(...),0)
                    // gives 0 commission to members with no non-cancelled share entries, and names
                    // come from the FLOCALEID 2052 row.
                    string sql = string.Format(@"/*dialect*/select a.FNUMBER,b.FNAME, ISNULL(dbo.cloudde(substring(a.FMOBILE, 10, 11)),'') as Fmb,a.FCREATEDATE,ISNULL(SUM(t.FSHAREAMT),0) as Fsa from T_CRM_GUEST a 
                    left join T_CRM_GUEST_L b on a.FID=b.FID and b.FLOCALEID=2052  
                    left  join T_CRM_ShareJournal t on a.FID= t.FGUESTID and t.FISCANCEL='0'where a.FREFEREES={0}  group by  t.FGUESTID, a.FNUMBER,b.FNAME,a.FMOBILE,a.FCREATEDATE ", fID); //查询该经纪人被推荐会员总佣金
                    DynamicObjectCollection GuestDy = DBUtils.ExecuteDynamicObject(this.Context, sql);
                    if (GuestDy.Count > 0)
                    {
                        for (int i = 0; i < GuestDy.Count; i++)
                        {
                            // Values are written at row index i, so rows match the query results
                            // only when FReferConsumer had no rows beforehand.
                            this.View.Model.CreateNewEntryRow("FReferConsumer");
                            this.View.Model.SetValue("FGuestNoA", GuestDy[i]["FNUMBER"].ToString(), i);//被推荐会员编码
                            this.View.Model.SetValue("FGuestNameA", GuestDy[i]["FNAME"].ToString(), i);//被推荐会员名称
                            this.View.Model.SetValue("FMobileA", GuestDy[i]["Fmb"] == null ? "" : GuestDy[i]["Fmb"].ToString(), i);//被推荐会员手机号
                            this.View.Model.SetValue("FRegistTimeA", GuestDy[i]["FCREATEDATE"].ToString(), i);//被推荐会员登记日期
                            // Convert.ToInt32 rounds the summed amount to a whole number, so
                            // fractional commission is not kept in this field.
                            this.View.Model.SetValue("FCommisison", Convert.ToInt32(GuestDy[i]["Fsa"]), i);//被推荐会员对经纪人产生的佣金
                        }
                    }
                    this.View.UpdateView("FReferConsumer");
                }
            }
        }


        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FGUESTID":
                    var guest = this.View.Model.GetValue("FGuestId") as DynamicObject;
                    string mb = guest == null ? "" : guest["Mobile"].ToString();
                    // Clears FMobile when the member is removed or has no mobile.
                    this.View.Model.SetValue("FMobile", string.IsNullOrEmpty(mb) ? "" : CRMPhoneEncrypt.Decrypt(mb));
                    break;
            }
        }

        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
        }
    }
}
