/*
 * Keeps a stored product serial number and key, and shows license usage per license group on this
 * form. Binding the form and the refresh button both call QueryLicenseInformation. That method
 * clears the entry grid and loads the stored serial number and key. If both are present, it
 * fetches the order, syncs users and fills one row per group. The save button asks for
 * confirmation, then replaces the single stored serial number and key row with the field values.
 * GetUsePoint supplies the locally counted users for each row.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;


namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 移动订货许可引入插件
    /// </summary>
    [Description("移动订货许可引入插件")]
    public class YddhLincenseImport : AbstractDynamicFormPlugIn
    {

        /// <summary>
        /// 加载数据后触发的事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // The base binding runs first, so the fields exist before QueryLicenseInformation
            // overwrites them on every bind.
            base.AfterBindData(e);
            //查询许可信息
            QueryLicenseInformation();
        }

        /// <summary>
        /// 重写按钮点击事件
        /// </summary>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            try
            {
                // The key is upper-cased so button keys match regardless of case; any other key is
                // ignored.
                switch (e.Key.ToUpperInvariant())
                {
                    case "FBTNSAVE":
                        IntroductionSnAndCdkey();
                        break;
                    case "FBTNLICENSEFLASH":
                        QueryLicenseInformation();
                        break;
                }

            }
            catch (Exception ex)
            {
                // Errors raised by the two handlers are shown in a notice instead of leaving the
                // click event.
                View.ShowErrMessage(ex.Message, "", MessageBoxType.Notice);
            }

        }
        /// <summary>
        /// 保存产品序列号及CD_KEY
        /// </summary>
        private void IntroductionSnAndCdkey()
        {
            // A null field value becomes an empty string and any other value is trimmed, so the
            // SQL parameters are never null.
            string sn = View.Model.GetValue("F_JALMEREN_SN") == null ? "" : View.Model.GetValue("F_JALMEREN_SN").ToString().Trim();
            if (string.IsNullOrEmpty(sn))
            {
                sn = "";
            }
            string cdkey = View.Model.GetValue("F_JALMEREN_CDKEY") == null ? "" : View.Model.GetValue("F_JALMEREN_CDKEY").ToString().Trim();
            if (string.IsNullOrEmpty(cdkey))
            {
                cdkey = "";
            }
           
            // Nothing is written until the user answers Yes; the trimmed values read above are the
            // ones saved.
            View.ShowMessage("是否保存产品序列号及CD_KEY？", MessageBoxOptions.YesNo, result =>
            {
                if (result == MessageBoxResult.Yes)
                {
                    StringBuilder str = new StringBuilder();
                    // The delete and the insert run as one batch, so the table keeps a single row
                    // and each save replaces the previous one. An empty value saved here makes the
                    // next query report the license as not imported.
                    str.Append("delete  from T_SCM_YddhSnCdkey;");
                    str.Append("INSERT  INTO T_SCM_YddhSnCdkey (Fid,SN,cdkey,FMODIFYDATE) VALUES(NEWID(),@SNCS,@CDK,GETDATE());");
                    SqlParam[] param = new[] {
                    new SqlParam("@SNCS", KDDbType.String, sn),
                    new SqlParam("@CDK", KDDbType.String, cdkey),
                    };
                    DBUtils.Execute(this.Context, str.ToString(), param);
                    View.ShowMessage("产品序列号及CD_KEY保存成功！", MessageBoxType.Notice);
                }


            }, "", MessageBoxType.Notice);



        }
        /// <summary>
        /// 获取当前已启用的许可用户数量  vo.FAPPLICATIONTYPE许可组：CY_DHJC：标准版；CY_DHJC_Plus企业版
        /// </summary>
        /// <param name="vo"></param>
        /// <returns></returns>
        private int GetUsePoint(OrderInfoDetail vo)
        {
            // The count is 0 for any module id other than the two listed, so those groups show no
            // locally used points.
            int count = 0;
            switch (vo.MODULEID)
            {
                case "CY_DHJC":
                case "CY_DHJC_Plus":
                    string sql = "SELECT * FROM T_SCM_YddhLincenseUser WHERE FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FLICENSEGROUP = @LicenseGroup ORDER BY FID DESC";
                    SqlParam[] param = new[] {
                    new SqlParam("@LicenseGroup", KDDbType.String, vo.FAPPLICATIONTYPE ?? ""),
                    };
                    // Every matching row is loaded only to take its count; a null application type
                    // is passed as an empty string.
                    DynamicObjectCollection objectCollection = DBUtils.ExecuteDynamicObject(base.Context, sql, null, null, CommandType.Text, param);
                    count = objectCollection.Count;
                    break;
            }
            return count;
        }

        /// <summary>
        /// 查询许可信息
        /// </summary>
        private void QueryLicenseInformation()
        {
            try
            {
                //清除单据体
                View.Model.DeleteEntryData("FLincenseEntity");
                // The grid and tip are cleared first, so rows from an earlier query never remain
                // when this query stops early or fails.
                View.UpdateView("FLincenseEntity");
                View.Model.SetValue("F_sqxks_tip", "");
                //获取订单数
                GetYddhOrderInformation dingdan = new GetYddhOrderInformation();
                //获取序列号和cdkey
                YddhSnCdkey sncdkey = dingdan.GetSnCdkey(this.Context);
                // The fields are set even when the stored values are empty, so they always mirror
                // the table.
                View.Model.SetValue("F_JALMEREN_SN", sncdkey.sn);
                View.UpdateView("F_JALMEREN_SN");
                View.Model.SetValue("F_JALMEREN_CDKEY", sncdkey.cdkey);
                View.UpdateView("F_JALMEREN_CDKEY");
                // Without both values the order is never fetched; the method returns straight
                // after setting the label.
                if (string.IsNullOrEmpty(sncdkey.sn) || string.IsNullOrEmpty(sncdkey.cdkey))
                {
                    View.GetControl("F_JALMEREN_Label").Text = "未导入许可";
                    return;
                }
                //获取订单数
                OrderInfo orderinfo = dingdan.GetYddhOrderInfo(this.Context);
                // Only VersionIdentification 1 fills the grid; any other value shows the order's
                // description in the label.
                if (orderinfo.VersionIdentification == 1)
                {
                    //先更新T_SCM_YddhLincenseUser和云端的至少一个的用户个数
                    UpdateYddhOrderInformation dingdantongbu = new UpdateYddhOrderInformation();
                    // The sync receives the same order object whose details fill the rows below.
                    dingdantongbu.YddhLincenseUserTongBu(this.Context, orderinfo);
                    //逐个许可分组填充单据体
                    int count = 0;
                    foreach (var item in orderinfo.OrderInfoDetailList)
                    {
                        // Groups with GROUPNUM 0 get no row, and count is the grid row index. For
                        // details with GROUPNUM 5, 0 and 3, rows 0 and 1 are created with Fseq 1
                        // and 2.
                        if (item.GROUPNUM != 0)
                        {
                            View.Model.CreateNewEntryRow("FLincenseEntity");
                            View.Model.SetValue("Fseq", count + 1, count);
                            View.Model.SetValue("FModelCombo", item.MODULEID, count);
                            View.Model.SetValue("FEndTime", orderinfo.end_time, count);
                            View.Model.SetValue("FTotlePoint", item.GROUPNUM, count);
                            View.Model.SetValue("FUsedPoint", item.O2OGROUPNUM, count);
                            // This runs one database query per displayed group.
                            View.Model.SetValue("FPresentUsedPoint", GetUsePoint(item), count);

                            count++;
                        }
                    }
                    View.GetControl("F_JALMEREN_Label").Text = "";
                }
                else
                {
                    //其他情况在该界面显示问题描述
                    View.GetControl("F_JALMEREN_Label").Text = orderinfo.description;
                }

            }
            catch (Exception ex)
            {
                View.ShowMessage(("查询许可信息出错，详细信息：" + ex.Message), MessageBoxType.Notice);
            }
            // The grid and label are refreshed after a normal run or a caught error, but not after
            // the early return above.
            View.UpdateView("FLincenseEntity");
            View.UpdateView("F_JALMEREN_Label");
        }
    }
}
