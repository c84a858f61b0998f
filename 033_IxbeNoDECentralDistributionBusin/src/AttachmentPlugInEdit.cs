/*
 * After the save button is clicked on a bill of type DE_SCMS_DRB, copies its attachment names into
 * the bill's FENCLOSURE columns. Attachment rows for the bill number are read from
 * T_BAS_ATTACHMENT in FID order. For the first nine, a file path is built from a fixed folder
 * prefix, the bill number, a two-digit position and the stored extension. These pieces are joined
 * into one SET clause and run as a single update on T_SCMS_DRB, matched by FID and FBILLNO.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.BusinessEntity.BusinessFlow;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Log;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Orm;
using Kingdee.BOS.JSON;
using System.Linq;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("保存修改附件插件")]
    public class AttachmentPlugInEdit : AbstractDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            switch (e.BarItemKey.ToUpperInvariant())
            {
                // Bar item keys are compared after ToUpperInvariant, so the case label is upper
                // case.
                case "TBBTNSAVE":
                    var FBillNo = (Model.GetValue("FBillNo")).ToString();
                    var FBillType = (Model.GetValue("FBillType")).ToString();
                    var FINTERID = (Model.GetValue("FINTERID")).ToString();
                    // Bills of any other type leave the handler without touching the database.
                    if (FBillType != "DE_SCMS_DRB")
                    {
                        return;
                    }

                    string sqlSub = @"select * from T_BAS_ATTACHMENT where FBillNo = @FBillNo order by FID";
                    DynamicObjectCollection denclosurelegth = Kingdee.BOS.ServiceHelper.DBServiceHelper.ExecuteDynamicObject(this.Context, sqlSub, null, null, CommandType.Text, new SqlParam("@FBillNo", KDDbType.String, FBillNo));
                    var n = 1;
                    var aa = string.Empty;
                    // The bill number and extensions are inlined into the SQL text below, so
                    // single quotes are doubled to keep them inside the string literals.
                    var safeBillNo = FBillNo.Replace("'", "''");
                    long interId;
                    // If FINTERID is not a number, interId stays 0.
                    long.TryParse(FINTERID, out interId);
                    // With no attachment rows, no update is issued.
                    if (denclosurelegth != null && denclosurelegth.Count > 0)
                    {
                        foreach (DynamicObject user in denclosurelegth)
                        {

                            // Only the first nine attachments get a column; n stops growing after
                            // 9, so later rows are skipped.
                            if (n <= 9)
                            {
                                var extName = Convert.ToString(user["FEXTNAME"]).Replace("'", "''");
                                // The first assignment has no leading comma so the joined list
                                // stays valid. For example, bill B01 with extension .jpg gives
                                // FENCLOSURE1 set to the prefix followed by B01_01.jpg, and the
                                // next row adds ,FENCLOSURE2 with B01_02.
                                if (n == 1)
                                {
                                    aa += string.Format("FENCLOSURE{0} = '{1}'", n, "附件_门店退货单\\" + safeBillNo + "_0" + n + extName);
                                    n++;
                                }
                                else {
                                    aa += string.Format(",FENCLOSURE{0} = '{1}'", n, "附件_门店退货单\\" + safeBillNo + "_0" + n + extName);
                                    n++;
                                }
                            }
                        }
                        // Both FID and FBILLNO must match for the row to be updated.
                        var bb = string.Format("update T_SCMS_DRB set {0} where FID = {1} and FBILLNO = '{2}' ", aa, interId, safeBillNo);
                        DBServiceHelper.ExecuteDataSet(this.Context, bb);
                    }


                    break;
            }
        }

    }


}
