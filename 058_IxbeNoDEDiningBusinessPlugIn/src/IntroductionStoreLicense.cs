/*
 * Stores a store's serial number and CD key and shows license usage per module. On load and on the
 * refresh button, QueryLicenseInformation clears the license grid and reads the stored serial and
 * key back into the form. When both exist, it fetches order information, counts devices in use per
 * module, and adds one grid row per module with a nonzero total. The save button asks for
 * confirmation, then replaces the single stored serial row and key row. Errors from either button
 * are shown to the user, and errors during the license query are also logged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("门店许可引入插件")]
    public class IntroductionStoreLicense : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.QueryLicenseInformation(false);
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // Exceptions thrown while handling either button are caught here and shown as an error
            // message instead of propagating.
            try
            {
                switch (e.Key.ToUpperInvariant())
                {
                    case "FBTNSAVE":
                        IntroductionSnAndCdkey(this.Context);
                        break;
                    case "FBTNLICENSEFLASH":
                        QueryLicenseInformation(true);
                        break;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message);
            }
        }
        /// <summary>
        /// 导入序列号及cd_key    
        /// </summary>
        /// <param name="ctx"></param>
        private void IntroductionSnAndCdkey(Context ctx)
        {
            // A missing value becomes an empty string, and present values are trimmed before
            // saving.
            string sn = this.View.Model.GetValue("F_JALMEREN_SN") == null ? "" : this.View.Model.GetValue("F_JALMEREN_SN").ToString().Trim();
            if (string.IsNullOrEmpty(sn))
            {
                sn = "";
            }
            string cdkey = this.View.Model.GetValue("F_JALMEREN_CDKEY") == null ? "" : this.View.Model.GetValue("F_JALMEREN_CDKEY").ToString().Trim();
            if (string.IsNullOrEmpty(cdkey))
            {
                cdkey = "";
            }
            // Nothing is written until the user answers Yes in this confirmation box.
            this.View.ShowMessage(ResManager.LoadKDString("是否导入或修改导入产品序列号及CD_KEY？", "002011000006296", SubSystemType.SCM), Kingdee.BOS.Core.DynamicForm.MessageBoxOptions.YesNo, msResult =>
            {
                if (msResult == Kingdee.BOS.Core.DynamicForm.MessageBoxResult.Yes)
                {
                    StringBuilder comand = new StringBuilder();
                    // Each table is emptied before its insert, so afterwards each holds exactly
                    // one row with a new GUID and the database server's current time. The values
                    // are passed as parameters.
                    comand.Append("delete  t_talnovel_Storesn;");
                    comand.Append("INSERT  INTO t_talnovel_Storesn (Fid,SN,FMODIFYDATE) VALUES(NEWID(),@SNCS,GETDATE());");

                    comand.Append("delete  t_talnovel_cdkey;");
                    comand.Append("INSERT  INTO t_talnovel_cdkey (Fid,CDKEY,FMODIFYDATE) VALUES(NEWID(),@CDK,GETDATE());");

                    SqlParam[] pars = new[] { new SqlParam("@SNCS", KDDbType.String, sn),
                        new SqlParam("@CDK", KDDbType.String, cdkey) };
                    // All four statements go to the database in a single Execute call.
                    DBUtils.Execute(ctx, comand.ToString(), pars);
                    this.View.ShowMessage("产品序列号及CD_KEY保存成功！");
                }
            }, "");
        }


        /// <summary>
        /// 根据单据查询是否使用
        /// </summary>
        /// <param name="vo"></param>
        /// <returns></returns>
        private int GetUsePoint(OrderInfoDetail vo)
        {
            // Module IDs other than the four listed cases keep this count of 0.
            int totalSurplus = 0;
            string sql;

            switch (vo.MODULEID)
            {
                case "POS":
                case "DZC":
                case "GWP":
                case "YDT":
                        // FAPPLICATIONTYPE is placed as-is inside IN (...), so it must already be
                        // a list of literals for that column. The result is the number of matching
                        // station rows with the given document and forbid statuses.
                        sql = string.Format(@"SELECT * FROM POS_StationMacIP WHERE FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND
                            FAPPLICATIONTYPE in ({0}) ORDER BY FID DESC", vo.FAPPLICATIONTYPE);
                        DynamicObjectCollection copys1 = DBUtils.ExecuteDynamicObject(this.Context, sql);
                        totalSurplus = copys1.Count;
                        break;
            }


            return totalSurplus;
        }


        private void QueryLicenseInformation(bool bl)
        {
            try
            {
                // The grid and tip are cleared first, so a refresh never mixes old and new rows.
                this.View.Model.DeleteEntryData("FLincenseEntity");
                this.View.UpdateView("FLincenseEntity");
                this.View.Model.SetValue("F_sqxks_tip", "");
               // 先查询sn及cdkey是否为空
                string sn = GetSnInformation(this.Context);
                // Both reads also write the stored values back into the form's SN and CD key
                // fields.
                string cdkey = GetCdkeyInformation(this.Context);
                // Without both a serial and a key, the label shows the demo-version text and no
                // order information is requested.
                if (string.IsNullOrEmpty(cdkey) || string.IsNullOrEmpty(sn))
                {
                    this.View.GetControl("F_JALMEREN_Label").Text = "演示版";
                    return;
                }


                GetOrderInformation getOrder = new GetOrderInformation();
                OrderInfo orderInfo = getOrder.getOrderInformation(this.Context);
                // Only an order whose VersionIdentification is 1 fills the grid. Any other value
                // shows the order's description in the label instead.
                if (orderInfo.VersionIdentification == 1)
                {
                    UpdateOrderInformation updageOrderInfo = new UpdateOrderInformation();
                    ShopMachineInfo shopMacList = updageOrderInfo.WorkStationTongBu(this.Context, orderInfo);
                    foreach (OrderInfoDetail vo in orderInfo.OrderInfoDetailList)
                    {
                        // Rebuilt as the count of synced devices with status "0" whose machine
                        // type appears in FAPPLICATIONTYPESTR. For example, three devices of a
                        // listed type with statuses "0", "0" and "1" give 2. Contains is a
                        // substring test, so a type also matches inside a longer string.
                        vo.O2OGROUPNUM = 0;
                        foreach (DeviceDataInfo item in shopMacList.shopMachineList)
                        {
                            if (item.status == "0" && vo.FAPPLICATIONTYPESTR.Contains(item.machineType))
                            {
                                vo.O2OGROUPNUM += 1;
                            }
                        }
                    }
                    // entryIndex counts only the rows actually created, so details with GROUPNUM 0
                    // leave no gap; Fseq shows it 1-based.
                    int entryIndex = 0;
                    foreach (OrderInfoDetail vo in orderInfo.OrderInfoDetailList)
                    {
                        if (vo.GROUPNUM != 0)
                        {
                            this.View.Model.CreateNewEntryRow("FLincenseEntity");
                            this.View.Model.SetValue("Fseq", entryIndex + 1, entryIndex);
                            this.View.Model.SetValue("FModelCombo", vo.MODULEID, entryIndex);
                            this.View.Model.SetValue("FEndTime", orderInfo.end_time, entryIndex);
                            // Each row shows the order's total, the used count from the device
                            // sync, and the count from the local station table via GetUsePoint.
                            this.View.Model.SetValue("FTotlePoint", vo.GROUPNUM, entryIndex);
                            this.View.Model.SetValue("FUsedPoint", vo.O2OGROUPNUM, entryIndex);
                            this.View.Model.SetValue("FPresentUsedPoint", GetUsePoint(vo), entryIndex);
                            entryIndex++;
                        }
                    }
                    this.View.GetControl("F_JALMEREN_Label").Text = "";

                }
                else
                {
                    this.View.GetControl("F_JALMEREN_Label").Text = orderInfo.description;
                }
                this.View.UpdateView("FLincenseEntity");
            }
            catch (Exception error)
            {
                // Errors are logged and shown, and the grid is refreshed so any rows added before
                // the failure are displayed.
                Logger.Error("查询许可信息出错，详细信息", error.Message, error);
                this.View.ShowMessage("查询许可信息出错，详细信息：" + error.Message);
                this.View.UpdateView("FLincenseEntity");
            }
        }
        /// <summary>
        /// 产品序列号查询
        /// </summary>
        /// <param name="ctx"></param>
        private string GetSnInformation(Context ctx)
        {

            StringBuilder comand = new StringBuilder();
            comand.Append("select * from  t_talnovel_Storesn where fid IS NOT null;");
            var listObj = DBUtils.ExecuteDynamicObject(ctx, comand.ToString());
            if (listObj.Count() > 0)
            {
                // Only the first row is read, matching the single row the save leaves behind. The
                // trimmed value is also copied into the form field.
                string snCS = Convert.ToString(listObj[0]["SN"]).Trim();
                this.View.Model.SetValue("F_JALMEREN_SN", snCS);
                return snCS;
            }
            else
            {
                this.View.Model.SetValue("F_JALMEREN_SN", "");
                return "";
            }


        }
        /// <summary>
        /// cd_key信息查询
        /// </summary>
        /// <param name="ctx"></param>
        private string GetCdkeyInformation(Context ctx)
        {

            StringBuilder comand = new StringBuilder();
            comand.Append("select * from  t_talnovel_cdkey where fid IS NOT null;");
            var listObj = DBUtils.ExecuteDynamicObject(ctx, comand.ToString());
            if (listObj.Count() > 0)
            {
                string cdkey = Convert.ToString(listObj[0]["CDKEY"]).Trim();
                this.View.Model.SetValue("F_JALMEREN_CDKEY", cdkey);
                return cdkey;
            }
            else
            {
                // An empty table clears the form field and returns an empty string, which sends
                // QueryLicenseInformation to the demo-version branch.
                this.View.Model.SetValue("F_JALMEREN_CDKEY", "");
                return "";
            }


        }
    }
}
