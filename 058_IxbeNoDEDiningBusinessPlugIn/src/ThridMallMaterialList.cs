/*
 * Adds three toolbar actions to a list of third-party mall materials: downloading SH mall
 * materials, downloading Zhwd mall materials and uploading Zhwd mall materials.
 * ThridMallMaterialServiceHelper carries out each one with the current context. Each action shows
 * its returned operate results in the BOS_BatchTips form and then refreshes the list so that new
 * or changed rows appear.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 第三方商城物料列表插件
    /// 点击下载全部商城物料
    /// </summary>
    [Description("第三方商城物料列表插件")]
    public class ThridMallMaterialList : AbstractListPlugIn
    {
        #region method
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Upper-casing the key makes the toolbar match case-insensitive.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBDOWNSHMATERIAL"://下载SH商城物料
                    OperateResultCollection shDownloadResults = ThridMallMaterialServiceHelper.DownLoadShMaterial(this.Context);
                    // A null or empty result ends the handler with no message and no refresh; the
                    // upload case reaches the same outcome through its if block.
                    if (shDownloadResults == null || shDownloadResults.Count() <= 0)
                        return;
                    this.View.ShowOperateResult(shDownloadResults, "BOS_BatchTips");
                    this.View.Refresh();
                    break;
                case "TBDOWNZHWDMATERIAL"://下载智慧我店商城物料
                    OperateResultCollection zhwdDownloadResults = ThridMallMaterialServiceHelper.DownLoadZhwdMaterial(this.Context);
                    if (zhwdDownloadResults == null || zhwdDownloadResults.Count() <= 0)
                        return;
                    this.View.ShowOperateResult(zhwdDownloadResults, "BOS_BatchTips");
                    this.View.Refresh();
                    break;
                case "TBUPLOADZHWDMATERIAL"://上传智慧我店商城物料
                    OperateResultCollection zhwdUploadResults = ThridMallMaterialServiceHelper.UploadZhwdMaterial(this.Context);
                    if (zhwdUploadResults != null && zhwdUploadResults.Count() > 0)
                    {
                        this.View.ShowOperateResult(zhwdUploadResults, "BOS_BatchTips");
                        this.View.Refresh();
                    }
                    break;
            }
        }
        #endregion
    }
}
