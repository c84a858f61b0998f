/*
 * Renames the fields of a transfer bill form before it opens, and narrows its list by bill type.
 * PreOpenForm reads the CASEKey custom open parameter. For "BMLTLDLB" it relabels header and entry
 * fields with pick wording (领料, 领出, 领入). Any other value, including none, gets transfer wording
 * (调拨, 调出, 调入). PrepareFilterParameter reads the same parameter for list type 1, then sets both
 * list titles and a filter that keeps or excludes one fixed bill type ID. OnInitialize and
 * AfterBindData only call the base.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.ComponentModel;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    ///
    /// 部门间调拨列表插件
    ///
    [Description("部门间调拨列表插件")]
    public class DeptPickMtrlList : DEAbstractListPlugIn
    {
        /// 
        /// 打开表单，用于修改元数据
        /// 
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            //基类方法
            base.PreOpenForm(e);

            // The metadata is fetched from the form metadata cache by the opened form's ID. Its
            // BusinessInfo is the object whose element names are replaced below.
            FormMetadata meta1 = (FormMetadata)Kingdee.BOS.ServiceHelper.FormMetaDataCache.GetCachedFormMetaData(e.Context, e.OpenParameter.FormId);
            BusinessInfo info1 = meta1.BusinessInfo;
            // ele is reused for every lookup. Each pair of lines fetches one element by key and
            // replaces its Name with a localized label looked up by resource ID.
            Element ele = null;
            // A missing CASEKey becomes an empty string. That falls into the else branch, so a
            // form opened without the parameter shows the transfer labels.
            string strKey = e.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : ((Object)e.OpenParameter.GetCustomParameter("CASEKey")).ToString();//得到Open参数值
            // Only the exact, case-sensitive key "BMLTLDLB" selects the pick labels. For example,
            // "bmltldlb" or "ZJDBDLB" both take the else branch.
            if (strKey == "BMLTLDLB")//部门领退料单列表
            {
                // The three head fields (stock organization, owner type, owner) get plain labels
                // here; the else branch gives them a transfer prefix instead.
                ele = info1.GetElement("FStockOrgId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("库存组织", "016061000000959", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerTypeIdHead");
                ele.Name = new LocaleValue(ResManager.LoadKDString("货主类型", "016061000000960", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerIdHead");
                ele.Name = new LocaleValue(ResManager.LoadKDString("货主", "016061000000961", SubSystemType.BOS));

                //添加领料方向
                ele = info1.GetElement("FTransferDirect");
                // The same FTransferDirect element is labelled as pick direction here and as
                // transfer direction in the else branch.
                ele.Name = new LocaleValue(ResManager.LoadKDString("领料方向", "016061000001011", SubSystemType.BOS));

                ele = info1.GetElement("FQty");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领料数量", "016061000000962", SubSystemType.BOS));

                // Source-side keys (FSrc…, and keys ending in Out) get the 领出 prefix.
                // Destination-side keys (FDest…, FOwnerId, FKeeperId and their type fields) get
                // the 领入 prefix.
                ele = info1.GetElement("FSrcStockId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领出仓库", "016061000000963", SubSystemType.BOS));

                ele = info1.GetElement("FSrcStockLocId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领出仓位", "016061000000964", SubSystemType.BOS));

                ele = info1.GetElement("FDestStockId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领入仓库", "016061000000965", SubSystemType.BOS));

                ele = info1.GetElement("FDestStockLocId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领入仓位", "016061000000966", SubSystemType.BOS));

                ele = info1.GetElement("FSrcStockStatusId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领出仓库状态", "016061000000967", SubSystemType.BOS));

                ele = info1.GetElement("FDestStockStatusId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领入仓库状态", "016061000000968", SubSystemType.BOS));

                // FSecQty and FBaseQty reuse the quantity label, with the secondary or the base
                // unit noted in full-width parentheses.
                ele = info1.GetElement("FSecQty");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领料数量（辅助单位）", "016061000000969", SubSystemType.BOS));

                ele = info1.GetElement("FBaseQty");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领料数量（基本单位）", "016061000000970", SubSystemType.BOS));

                // Owner and keeper keys without an Out suffix are labelled as the receiving side.
                // Keys with the Out suffix are labelled as the issuing side.
                ele = info1.GetElement("FOwnerTypeId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领入货主类型", "016061000000971", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领入货主", "016061000000972", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerTypeOutId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领出货主类型", "016061000000973", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerOutId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领出货主", "016061000000974", SubSystemType.BOS));

                ele = info1.GetElement("FKeeperTypeId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领入保管者类型", "016061000000975", SubSystemType.BOS));

                ele = info1.GetElement("FKeeperId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领入保管者", "016061000000976", SubSystemType.BOS));

                ele = info1.GetElement("FKeeperTypeOutId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领出保管者类型", "016061000000977", SubSystemType.BOS));

                ele = info1.GetElement("FKeeperOutId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领出保管者", "016061000000978", SubSystemType.BOS));

                // The two stock update flags follow the same out/in split as the warehouse fields
                // above.
                ele = info1.GetElement("FStockOutFlag");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领出库存更新标志", "016061000000979", SubSystemType.BOS));

                ele = info1.GetElement("FStockInFlag");
                ele.Name = new LocaleValue(ResManager.LoadKDString("领入库存更新标志", "016061000000980", SubSystemType.BOS));
            }
            else
            {
                // This branch renames the same 23 keys, in the same order, as the branch above,
                // each with its own resource ID. Adding or removing a field in one branch needs
                // the matching change in the other, or that field keeps whichever label it had.
                ele = info1.GetElement("FStockOrgId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调拨库存组织", "016061000000984", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerTypeIdHead");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调拨货主类型", "016061000000985", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerIdHead");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调拨货主", "016061000000986", SubSystemType.BOS));

                //添加调拨方向
                ele = info1.GetElement("FTransferDirect");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调拨方向", "016061000001012", SubSystemType.BOS));

                ele = info1.GetElement("FQty");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调拨数量", "016061000000987", SubSystemType.BOS));

                ele = info1.GetElement("FSrcStockId");
                // Source warehouse, location and status fields take the 调出 prefix; their
                // destination counterparts take 调入.
                ele.Name = new LocaleValue(ResManager.LoadKDString("调出仓库", "016061000000988", SubSystemType.BOS));

                ele = info1.GetElement("FSrcStockLocId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调出仓位", "016061000000989", SubSystemType.BOS));

                ele = info1.GetElement("FDestStockId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调入仓库", "016061000000990", SubSystemType.BOS));

                ele = info1.GetElement("FDestStockLocId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调入仓位", "016061000000991", SubSystemType.BOS));

                ele = info1.GetElement("FSrcStockStatusId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调出仓库状态", "016061000000992", SubSystemType.BOS));

                ele = info1.GetElement("FDestStockStatusId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调入仓库状态", "016061000000993", SubSystemType.BOS));

                ele = info1.GetElement("FSecQty");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调拨数量（辅助单位）", "016061000000994", SubSystemType.BOS));

                ele = info1.GetElement("FBaseQty");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调拨数量（基本单位）", "016061000000995", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerTypeId");
                // Owner and keeper keys without the Out suffix are labelled as the transfer-in
                // side; keys with the suffix are labelled as the transfer-out side.
                ele.Name = new LocaleValue(ResManager.LoadKDString("调入货主类型", "016061000000996", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调入货主", "016061000000997", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerTypeOutId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调出货主类型", "016061000000998", SubSystemType.BOS));

                ele = info1.GetElement("FOwnerOutId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调出货主", "016061000000999", SubSystemType.BOS));

                ele = info1.GetElement("FKeeperTypeId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调入保管者类型", "016061000001000", SubSystemType.BOS));

                ele = info1.GetElement("FKeeperId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调入保管者", "016061000001001", SubSystemType.BOS));

                ele = info1.GetElement("FKeeperTypeOutId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调出保管者类型", "016061000001002", SubSystemType.BOS));

                ele = info1.GetElement("FKeeperOutId");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调出保管者", "016061000001003", SubSystemType.BOS));

                ele = info1.GetElement("FStockOutFlag");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调出库存更新标志", "016061000001004", SubSystemType.BOS));

                ele = info1.GetElement("FStockInFlag");
                ele.Name = new LocaleValue(ResManager.LoadKDString("调入库存更新标志", "016061000001005", SubSystemType.BOS));
            }
        }

        ///
        /// 准备过滤参数，按打开参数设置列表标题和单据类型过滤
        ///
        public override void PrepareFilterParameter(FilterArgs e)
        {
            // Only list type 1 gets CASEKey titles and bill-type filters. Every other list type
            // goes straight to the base and leaves.
            if (this.ListView.OpenParameter.ListType != 1)
            {
                base.PrepareFilterParameter(e);
                return;//非账户列表运行，仅处理账户列表数据
            }
            // Convert.ToString returns an empty string for a null parameter, so the check below
            // catches both a missing and an empty key.
            string strKey= Convert.ToString(this.View.OpenParameter.GetCustomParameter("CASEKey"));
            if (string.IsNullOrEmpty(strKey))
            {
                // With no key, the method leaves before setting any title or filter.
                return;
            }
            // "BMLTLDLB" keeps rows whose FBILLTYPEID equals the fixed ID, and "ZJDBDLB" keeps
            // every other bill type. Both use the same ID, so the two lists split the rows with no
            // overlap.
            if (strKey == "BMLTLDLB")//部门领退料单
            {
                // The inner title and the form title are set to the same label.
                this.ListView.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("部门间调拨单列表", "016061000001013", SubSystemType.BOS)));
                this.ListView.SetFormTitle(new LocaleValue(ResManager.LoadKDString("部门间调拨单列表", "016061000001013", SubSystemType.BOS)));
                e.AppendQueryFilter(string.Format(" FBILLTYPEID = '{0}' ", "5b8dbb3814f345e88089e7b7414b429e"));
            }
            else if (strKey == "ZJDBDLB")
            {
                this.ListView.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("直接调拨单列表", "016061000001014", SubSystemType.BOS)));
                this.ListView.SetFormTitle(new LocaleValue(ResManager.LoadKDString("直接调拨单列表", "016061000001014", SubSystemType.BOS)));
                // Any other non-empty key sets no title and no filter, and only reaches the base
                // call.
                e.AppendQueryFilter(string.Format(" FBILLTYPEID <> '{0}' ", "5b8dbb3814f345e88089e7b7414b429e"));
            }
            base.PrepareFilterParameter(e);
        }
        /// <summary>
        /// Adds nothing beyond the base initialization.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);

        }
        /// <summary>
        /// Adds nothing beyond the base behaviour after data binding.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }
    }
}
