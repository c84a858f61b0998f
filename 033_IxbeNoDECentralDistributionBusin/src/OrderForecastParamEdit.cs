/*
 * Pre-fills the weight-type grid FEntity when an order forecast parameter bill is created. It
 * queries the entries of one fixed assistant data group whose document status is 'C' and forbid
 * status is 'A', then replaces the grid with one row per entry. Each row carries a sequence
 * number, the entry id, and the matching reference object loaded through CommonServiceHelper.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 订货预测编辑插件
    /// </summary>
    [Description("订货预测参数表单插件")]
    public class OrderForecastParamEdit : AbstractBillPlugIn
    {
        #region DynamicFormPlugIn
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Only new bills are filled, so opening an existing bill keeps its saved rows.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                InitWeigthType();
            }
        }
        #endregion

        #region PrivateMethod

        /// <summary>
        /// 初始化权重类型
        /// </summary>
        private void InitWeigthType()
        {
            // FENTRYID is aliased as FID, and that alias is the column the loop later reads.
            string strSql = string.Format(@"SELECT FENTRYID FID FROM T_BAS_ASSISTANTDATAENTRY WHERE FDOCUMENTSTATUS = 'C' and FFORBIDSTATUS = 'A' and fid='5ed5ac3204b598' ");
            var assistantData = DBUtils.ExecuteDynamicObject(this.Context, strSql);
            // When the query returns no rows, the method exits before the delete, so the grid
            // keeps whatever it already holds.
            if (assistantData.Count == 0)
            {
                return;
            }
            // 删除旧数据
            this.View.Model.DeleteEntryData("FEntity");

            var modelDataObject = this.Model.DataObject;
            var fEntryCollection = modelDataObject["FEntity"] as DynamicObjectCollection;
            Entity fentity = View.Model.BillBusinessInfo.GetEntity("FEntity");
            // Rows are added straight to the data collection with Seq set by hand from 1, and
            // UpdateView then shows them. FWeightType_Id receives the id, while FWeightType
            // receives the object looked up for that id.
            for (int i = 0; i < assistantData.Count(); i++)
            {
                var dataObj = new DynamicObject(fentity.DynamicObjectType);
                dataObj["Seq"] = i + 1; /*明细表序号*/
                dataObj["FWeightType_Id"] = assistantData[i]["FID"].ToString();
                dataObj["FWeightType"] = CommonServiceHelper.GetDynamicObjectValue(this.Context,
                                                "FWeightType", assistantData[i]["FID"].ToString(), this.View.BusinessInfo);

                fEntryCollection.Add(dataObj);
            }
            this.View.UpdateView("FEntity");
        }
        #endregion
    }
}
