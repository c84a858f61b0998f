/*
 * Keeps one delivery-method row per organization, recording whether that organization allows
 * delivery, self-pickup or both. The grid is rebuilt from DeliveryMethodServiceHelper each time
 * data is bound, the organization picker hides organizations already in the grid, and clicking the
 * save bar item runs Validate and cancels the click with the first error found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using Kingdee.BOS;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 配送方式设置
    /// 按组织配置方式是否可配送或自提，根据组织适用范围配置
    /// </summary>
    [Description("配送方式设置插件")]
    public class DeliveryMethodEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 分录标识
        /// </summary>
        private string ENT_NAME = "FEntity";

        /// <summary>
        /// 界面初始化数据加载
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            BindData();
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FORG":
                    // 选出非体系内的适用范围
                    if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                    {
                        e.ListFilterParameter.Filter += " AND ";
                    }
                    e.ListFilterParameter.Filter += GetOrgFilter();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 取非体系内的适用范围
        /// </summary>
        /// <returns></returns>
        private string GetOrgFilter()
        {
            List<long> empOrgIDs = new List<long>();
            Entity entryEntity = this.View.Model.BillBusinessInfo.GetEntity(ENT_NAME);
            DynamicObjectCollection rows = this.View.Model.GetEntityDataObject(entryEntity);
            foreach (DynamicObject row in rows)
            {
                // Each row's FORG_ID is cast to long; example: rows with organizations 3 and 7
                // give " FORGID NOT IN (3,7)".
                empOrgIDs.Add((long)row["FORG_ID"]);
            }
            return string.Format(" FORGID NOT IN ({0})", string.Join(",", empOrgIDs));
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        private void BindData()
        {
            // 绑定已配数据
            // 已配的数据清掉，然后再把有配置的数据加进来
            DynamicObjectCollection objdeliveryMethodList = DeliveryMethodServiceHelper.GetEntryData(this.Context);
            // Existing rows are deleted first so that binding again does not duplicate rows;
            // BeginIniti and EndIniti bracket the whole rebuild.
            this.View.Model.BeginIniti();
            this.View.Model.DeleteEntryData(ENT_NAME);
            for (int i = 0; i < objdeliveryMethodList.Count; i++)
            {
                // Rows are appended after the clear, so new row i lines up with source record i,
                // which is why i serves as the row index for SetValue.
                this.View.Model.CreateNewEntryRow(ENT_NAME);
                this.View.Model.SetValue("FID", objdeliveryMethodList[i]["FID"], i);
                this.View.Model.SetValue("FORG", objdeliveryMethodList[i]["FORGID"], i);
                this.View.Model.SetValue("FISDELIVERY", objdeliveryMethodList[i]["FISDELIVERY"], i);
                this.View.Model.SetValue("FISGIVE", objdeliveryMethodList[i]["FISGIVE"], i);
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(ENT_NAME);
        }

        /// <summary>
        /// 保存前校验
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                // Matched case-sensitively, unlike the upper-cased field keys in BeforeF7Select.
                case "btnSave":
                    BeforeSave(e);
                    break;
                default:
                    break;
            }
        }

        private void BeforeSave(BarItemClickEventArgs e)
        {
            Entity entryEntity = this.View.Model.BillBusinessInfo.GetEntity(ENT_NAME);
            DynamicObjectCollection cols = this.View.Model.GetEntityDataObject(entryEntity);
            string strMessage = string.Empty;
            // A true result means every row passed; otherwise the bar click is cancelled and the
            // single message is shown.
            if (Validate(cols, ref strMessage))
            {
                return;
            }
            e.Cancel = true;
            this.View.ShowErrMessage(strMessage);
        }
        /// <summary>
        /// 校验数据合法性
        /// </summary>
        /// <param name="dyObjects"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        private bool Validate(DynamicObjectCollection dyObjects, ref string strMessage)
        {
            int i = 0;
            ArrayList arrOrgIDs = new ArrayList();
            // Returns at the first problem, so only one message is given and later rows are not
            // examined.
            foreach (DynamicObject dyObject in dyObjects)
            {
                // 提示相应的行信息(fnumber，fname)
                DynamicObject dyOrg = dyObject["FORG"] as DynamicObject;
                // The organization is checked first because its Number and Name are read for the
                // messages below.
                if (dyOrg == null)
                {
                    strMessage = string.Format("序号{0} 的组织编码未填写，组织编码为必录项，请重新填写。", i + 1);
                    return false;
                }
                string fnumer = dyOrg["Number"].ToString();
                string fname = dyOrg["Name"].ToString();
                int nOrgID = Convert.ToInt32(dyObject["FORG_ID"]);
                bool bIsDelivery = Convert.ToBoolean(dyObject["FISDELIVERY"]);
                bool bIsGive = Convert.ToBoolean(dyObject["FISGIVE"]);
                // 检查是否有勾选配送方式
                if (!bIsDelivery && !bIsGive)
                {
                    strMessage = string.Format("序号{0} 的组织 [{1} - {2}] 未勾选配送方式，请重新选择。", i + 1, fnumer, fname);
                    return false;
                }
                // 检查是否有重复项
                if (!arrOrgIDs.Contains(nOrgID))
                {
                    arrOrgIDs.Add(nOrgID);
                }
                else
                {
                    // Every earlier row was added to arrOrgIDs, so its index plus one equals its
                    // row number; example: organizations 4, 9, 4 report rows 1 and 3.
                    strMessage = string.Format("组织不允许重复，序号{0} 和序号{1} 的组织 [{2} - {3}] 重复，请重新输入。"
                        , arrOrgIDs.IndexOf(nOrgID) + 1, i + 1, fnumer, fname);
                    return false;
                }
                i++;
            }
            return true;
        }
    }
}
