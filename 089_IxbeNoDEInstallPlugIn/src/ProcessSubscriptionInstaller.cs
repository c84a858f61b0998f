/*
 * After the base post-install steps, checks whether the current product is registered under a
 * subscription control policy and, only then, deletes one product model row identified by a fixed
 * package id and record id. Log entries bracket the deletion.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ProductModel;
using Kingdee.BOS.VerificationHelper;
using Kingdee.BOS.Install.Core;
using System.ComponentModel;

namespace IxbeNo.DE.Install.PlugIn
{
    /// <summary>
    /// 餐饮私有云（订阅）版Lic
    /// </summary>
    [Description("处理餐饮私有云（订阅）版Lic")]
    public class ProcessSubscriptionInstaller : AbstractKDInstaller
    {
        /// <summary>
        /// Both constants are matched together in the delete filter, so only the row carrying this
        /// id within this package is removed.
        /// </summary>
        private const string CYDemoId = "1D69BBE3-DAE4-40F7-BCBE-D0943D9364AE";
        private const string CYPackageId = "K3Cloud_ERP_CY";

        public override void OnPostInstall(object s, AbstractKDInstaller e)
        {
            // The base post-install logic runs before the subscription check and deletion.
            base.OnPostInstall(s, e);
            if (IsSubscriptionVersion())
            {
                Kingdee.BOS.Log.Logger.Info("Instanll PlugIn", "Start Process CY Subscription Lic");
                string delSql = string.Format(" DELETE FROM T_BD_PRODUCTMODEL WHERE FPACKAGEID='{0}' AND FID='{1}' ", CYPackageId, CYDemoId);
                Kingdee.BOS.App.Data.DBUtils.Execute(this.Context, delSql);
                Kingdee.BOS.Log.Logger.Info("Instanll PlugIn", "End Process CY Subscription Lic");
            }
        }

        private bool IsSubscriptionVersion()
        {
            //是否订阅版
            KDProduct product = ProductModelContainerFactory.TryGetCurrent(this.Context).KDProduct;
            // When this is false, the installer does nothing beyond the base post-install work.
            return product.IsSubscriptionRegControlPolicy;
        }
    }
}
