/*
 * Progress form plugin that takes the collection of electronic-scale data passed in by the opener
 * and creates a bill for each row on a background worker. The platform's progress polling reads a
 * counter the worker advances, and closing is refused until the value reaches 100. When the worker
 * finishes or fails, all collected results are shown, and dismissing them closes the form.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using Kingdee.BOS.Core.CommonFilter;
using System.ComponentModel;
using Kingdee.BOS.KDThread;
using Kingdee.BOS;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    ///<summary>
    ///电子秤数据生成单据插件
    ///</summary>
    [Description("电子秤数据生成单据插件")]
    public class ElecScaleDataCreateBill : AbstractDynamicFormPlugIn
    {
        #region Private Fields

        /// <summary>
        /// Set in OnInitialize from the "ElecScaleData" custom parameter; AfterBindData reads its
        /// Count, so it must be set by then.
        /// </summary>
        DynamicObjectCollection elecScaleData;
        ProgressBar _progressBar;
        /// <summary>
        /// Collects the results of every CreateBill call plus any failure message, and is shown
        /// once at the end.
        /// </summary>
        OperateResultCollection operateResults = new OperateResultCollection();
        /// <summary>
        /// Reaching 100 is the only state in which BeforeClosed lets the form close.
        /// </summary>
        int _progressValue;
        /// <summary>
        /// Rows processed so far; the worker writes it and the progress query reads it.
        /// </summary>
        int curDataNum;
        int totalDataCount;

        #endregion

        #region Private Methods

        /// <summary>
        /// 插件初始化执行操作
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            //获取所有的电子秤数据
            elecScaleData = View.OpenParameter.GetCustomParameter("ElecScaleData") as DynamicObjectCollection;
        }
        /// <summary>
        /// 返回后台执行的进度值
        /// </summary>
        /// <param name="e"></param>
        public override void OnQueryProgressValue(QueryProgressValueEventArgs e)
        {
            // Integer percentage: 3 of 8 rows gives 300 / 8 = 37. This recomputes the value from
            // the counters each time, so it is 100 only once curDataNum equals totalDataCount.
            _progressValue = curDataNum * 100 / totalDataCount;
            Control mp = View.GetControl("FlbProcess");
            mp.Text = string.Format("正在生成单据，请稍后，当前进度：{0}%", _progressValue);
            e.Value = _progressValue;
        }

        /// <summary>
        /// 单据关闭之前检查进度条是否完成
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            // Refuses to close while bills are still being generated.
            if (_progressValue != 100)
            {
                View.ShowMessage("正在生成单据，不能关闭当前页面！");
                e.Cancel = true;
                return;
            }
            base.BeforeClosed(e);
        }

        /// <summary>
        /// 页面加载完后执行的方法
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(System.EventArgs e)
        {
            base.AfterBindData(e);
            curDataNum = 0;
            // The total is fixed before the worker starts, so progress is measured against the row
            // count at load time.
            totalDataCount = elecScaleData.Count;
            _progressBar = View.GetControl<ProgressBar>("FProgressBar");
            //启动进度条
            _progressBar.Start(1);

            // The worker creates bills one row at a time, merges each row's results into the
            // shared collection, and counts the row only after its call returns.
            MainWorker.QuequeTask(() => {
                //循环处理所有的电子秤数据生成单据
                foreach (DynamicObject item in elecScaleData)
                {
                    AddOperateResult(operateResults, ElecScaleDataServiceHelper.CreateBill(Context, item));
                    curDataNum++;
                }
                //最后设置进度为100
                _progressValue = 100;
            }, (AsynResult asynResult) =>
            {
                // On failure the scale data status is updated ("0", "2"; the source comment calls
                // this marking failure) and the exception text is added as a failed result. The
                // counter is pushed to the total so that later progress queries also compute 100.
                if (asynResult != null && asynResult.Exception != null)
                {
                    //更新电子秤数据状态为失败
                    ElecScaleDataServiceHelper.UpdateExecuteStatus(Context, "0", "2");
                    AddMessage(operateResults, "生成单据", asynResult.Exception.Message, false, "Appdenix");
                    curDataNum = totalDataCount;
                }
                _progressValue = 100;
                // Closing the result dialog closes this form, which BeforeClosed now allows
                // because progress is 100.
                View.ShowOperateResult(operateResults, delegate (FormResult result)
                {
                    View.Close();
                }, "BOS_BatchTips");
            });
        }

        /// <summary>
        /// 生成信息
        /// </summary>
        /// <param name="operateResults"></param>
        /// <param name="name"></param>
        /// <param name="message"></param>
        /// <param name="SuccessStauts"></param>
        /// <param name="pkValue"></param>
        private void AddMessage(OperateResultCollection operateResults, string name, string message, bool SuccessStauts, string pkValue = "Appdenix")
        {
            // Builds one result entry with the given name, message, success flag and key, and adds
            // it to the collection.
            OperateResult operateResult = new OperateResult();
            operateResult.Message = message;
            operateResult.Name = name;
            operateResult.SuccessStatus = SuccessStauts;
            operateResult.PKValue = pkValue;
            operateResults.Add(operateResult);
        }

        /// <summary>
        /// 添加操作结果集合
        /// </summary>
        /// <param name="operateResults"></param>
        /// <param name="opResults"></param>
        private void AddOperateResult(OperateResultCollection operateResults, OperateResultCollection opResults)
        {
            // Copies every entry of one call's results into the shared collection.
            foreach (var item in opResults)
            {
                operateResults.Add(item);
            }
        }

        #endregion

    }
}
