/*
 * Resets the date of store receipts being saved to the current user date. FDATE is loaded, and
 * before the save each document's Date is replaced with today in the user's time zone, with the
 * time of day dropped.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Allotreceipt
{
    /// <summary>
    /// 门店收货单保存服务端插件
    /// </summary>
    [Description("门店收货单保存操作服务插件——Save-七欣天专用")]
    public class SaveForTELDANO : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 重写属性预加载
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.PreparePropertysEventArgs e)
        {
            // Only the date field needs loading, because it is the only field written here.
            e.FieldKeys.Add("FDATE");
        }


       /// <summary>
        /// 保存之前执行的操作,根据服务器上的时间戳修改日期
       /// </summary>
       /// <param name="e">保存之前参数</param>
        public override void BeforeDoSaveExecute(BeforeDoSaveExecuteEventArgs e)
        {
            base.BeforeDoSaveExecute(e);

            foreach (DynamicObject item in e.DataEntities)
            {
                // The time is read once per document, so a batch that spans midnight can get two
                // different dates.
                DateTime dateTime= TimeServiceHelper.GetUserDateTime(this.Context);
                // ToShortDateString followed by Parse keeps only the date part, and both use the
                // current culture. For example, an afternoon user time becomes midnight of the
                // same day.
                item["Date"] = DateTime.Parse(dateTime.ToShortDateString());
            }       
        }



    }
}
