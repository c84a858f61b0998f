/*
 * Lets a list of consumer categories be published to, or taken down from, an O2O service through
 * two toolbar buttons. Each action collects the selected primary keys, reads the CRM access
 * parameters and a login token, and passes the keys, the URL and the token to
 * CustomerFoodTypeServiceHelper. A true result refreshes the list and shows success. A false
 * result shows a message saying nothing eligible was found. Any exception is shown with its
 * message.
 */
using System;
using System.Linq;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("消费者类别列表插件")]
    public class CustomerFoodTypeList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbSplitBtnSyncO2O"://发布
                    SyncToO2O();
                    break;

                case "tbBtnDown"://下架
                        DownFromO2O();
                    break;
            }
        }


        /// <summary>
        /// 发布消费者类别
        /// </summary>

        private void SyncToO2O()
        {
            // GetSelectIDs returns null when no row is selected, which gives a warning instead of
            // a call.
            int[] pkids = GetSelectIDs();
            if (pkids == null)
            {
                this.View.ShowWarnningMessage("请选择需发布的消费者类别");
                return;
            }
            try
            {
                CRMAccessParamInfo para = CommonServiceHelper.GetCRMAccessParameter(this.Context);
                string loginToken = CommonServiceHelper.GetToken(this.Context, para);
                // The failure text reads a false result as meaning that no selected row was
                // audited and had food details.
                if (CustomerFoodTypeServiceHelper.PostToO2O(this.Context, pkids, para.Url, loginToken))
                {
                    this.View.Refresh();
                    this.View.ShowMessage("发布成功！");
                }
                else
                {
                    this.View.ShowErrMessage("发布失败，可发布数据（已审核，有食品明细）为空！");
                }

            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("发布失败！" + ex.Message);
            }
        }

        /// <summary>
        /// 下架消费者类别
        /// </summary>

        private void DownFromO2O()
        {
            int[] pkids = GetSelectIDs();
            if (pkids == null)
            {
                this.View.ShowWarnningMessage("请选择需下架的消费者类别");
                return;
            }
            try
            {
                CRMAccessParamInfo para = CommonServiceHelper.GetCRMAccessParameter(this.Context);
                string loginToken = CommonServiceHelper.GetToken(this.Context, para);
                // As the failure text says, a false result here is read as meaning that no
                // selected row was audited.
                if (CustomerFoodTypeServiceHelper.PostToDown(this.Context, pkids, para.Url, loginToken))
                {
                    this.View.Refresh();
                    this.View.ShowMessage("下架成功！");
                }
                else
                {
                    this.View.ShowErrMessage("下架失败，可下架数据（已审核）为空！");
                }

            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("下架失败！" + ex.Message);
            }
        }

        private int[] GetSelectIDs()
        {
            int[] pkids = null;
            if (this.ListView.SelectedRowsInfo != null && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // Keys are parsed with int.Parse. This runs before the try blocks in the callers,
                // so a key that is not an integer throws outside their handlers.
                pkids = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                int icount = pkids.Count();
            }
            return pkids;
        }
    }
}
