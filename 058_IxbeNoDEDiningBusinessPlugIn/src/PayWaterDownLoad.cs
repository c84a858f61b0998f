/*
 * Lets the user download payment transaction records for every receiving account in the
 * FPaymentAccount entry, for the date in FDate, and then shows the results. The sure button checks
 * the entry, resets the counters, the result collection and the progress bar, disables the inputs
 * and hands GetData to MainWorker together with a callback that re-enables and hides the controls.
 * GetData counts finished accounts in _hasRecBillNum, and OnQueryProgressValue turns that count
 * into a percentage for the bar and label. isReconciliate and _progressValue are shared by the
 * worker delegate and the UI events, and BeforeClosed uses them to refuse closing while a run is
 * active.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 法类:下载支付流水动态表单插件
    /// </summary>
    [Description("下载支付流水动态表单插件")]
    public class PayWaterDownLoad : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Holds one OperateResult per downloaded record; the sure button recreates it for each
        /// run, and GetData fills it and shows it.
        /// </summary>
        private OperateResultCollection opResultS;
        /// <summary>
        /// 进度条
        /// </summary>
        private ProgressBar _progressBar;
        /// <summary>
        /// 进度
        /// </summary>
        private int _progressValue;
        /// <summary>
        /// 下载单据总数
        /// </summary>
        private int _needRecBillNum;
        /// <summary>
        /// 已下载数量
        /// </summary>
        private int _hasRecBillNum;
        /// <summary>
        /// 是否正在下载状态
        /// </summary>
        private bool isReconciliate = false;
        /// <summary>
        /// 插件初始化
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
        }

        /// <summary>
        /// 数据绑定完成之后事件
        /// </summary>
        /// <remarks>
        ///  注:因插件加载时间点触发动作是【在数据未绑定到界面控件之前】, 此时插件需要对界面模型（this.Model）所要进行的修改全部写在AfterBindData事件里.
        /// </remarks>
        public override void AfterBindData(EventArgs e)
        {
            //插件被UI服务调用，该事件中的代码需要按控件不存在的情况编写容错代码
            base.AfterBindData(e);
            // The progress bar and label stay hidden until a download starts.
            SetControlVisible(false);
        }

        /// <summary>
        /// 界面按钮点击事件
        /// </summary>
        /// <param name="e">参数</param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            Action act = null;
            Action<AsynResult> callBack = null;

            try
            {
                // Keys are compared in upper case, so FbtnSure and FbtnCancel match whatever
                // casing the form sends.
                switch (e.Key.ToUpperInvariant())
                {
                    case "FBTNSURE":
                        var accountObjs = View.Model.DataObject["FPaymentAccount"] as DynamicObjectCollection;
                        // With no account rows there is nothing to download, so the run is refused
                        // before any state is changed.
                        if (accountObjs.Count == 0)
                        {
                            View.ShowErrMessage("收款账户为空，请核对！", "", MessageBoxType.Advise);
                            return;
                        }
                        // Counters, the running flag and the result collection are reset before
                        // the worker starts, so the percentage and the result list cover only this
                        // run.
                        this._hasRecBillNum = 0;
                        this._needRecBillNum = accountObjs.Count();
                        this.isReconciliate = true;
                        this.opResultS = new OperateResultCollection();
                        this._progressBar = View.GetControl<ProgressBar>("FRecProgressBar");
                        // The bar is reset to zero and refreshed so a previous run's value is not
                        // shown.
                        this._progressBar.SetValue(0);
                        View.UpdateView("FRecProgressBar");
                        if (this._progressBar != null)
                        {
                            // Passing true sets disabled on the account entry, the date and both
                            // buttons, so neither a second run nor Cancel can be started during
                            // the download.
                            this.SetControlEnable(true);
                            this.SetControlVisible(true);
                            this._progressValue = 0;
                            //进度条计时开始
                            this._progressBar.Start(2);
                            // Runs on a background worker. Progress is forced to 100 and the running
                            // flag is cleared once GetData ends, which lets BeforeClosed allow closing
                            // again even when a download fails partway.
                            act = () =>
                            {

                                try
                                {
                                    GetData(accountObjs);
                                }
                                finally
                                {
                                    this._progressValue = 100;
                                    this.isReconciliate = false;
                                }
                            };
                            // Runs after the queued task ends: an exception from the task is shown
                            // as a notice, and then the inputs are enabled and the progress
                            // controls hidden again.
                            callBack = delegate (AsynResult asynResult)
                            {
                                //循环结束后才会执行
                                if (asynResult != null && asynResult.Exception != null)
                                {
                                    this.View.ShowMessage(asynResult.Exception.Message, MessageBoxType.Notice);
                                }
                                this.SetControlEnable(false);
                                this.SetControlVisible(false);
                            };
                            // Hands act and callBack to MainWorker; the rest of the run happens
                            // inside those two delegates.
                            MainWorker.QuequeTask(act, callBack);
                        }
                        break;
                    case "FBTNCANCEL":
                        // Only a form opened from a parent returns the Cancel result to it before
                        // closing.
                        if (this.View.ParentFormView != null)
                            this.View.ReturnToParentWindow("Cancel");
                        this.View.Close();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised directly in this handler, such as from the account checks or
                // control setup, are shown as an advisory error instead of being propagated;
                // errors in the queued task are handled by the callback's exception check.
                View.ShowErrMessage(ex.Message ?? "", "", MessageBoxType.Advise);
            }
        }

        /// <summary>
        /// 窗口界面关闭前事件
        /// </summary>
        /// <param name="e"></param>
        /// <remarks>
        /// 按操作方式区分
        /// <para>1.打开窗口，点击“×”关闭按钮时触发</para>
        /// <para>2.点击某个能关闭窗口的操作后，执行关闭窗口前触发</para>
        /// <para>3.通过ViewIDataService.Close()方法关闭窗口时</para>
        /// </remarks>
        public override void BeforeClosed(BeforeClosedEventArgs e)
        {
            // Closing is blocked only while a run is active and unfinished. If GetData throws
            // before it resets isReconciliate, the worker task still clears it.
            if (isReconciliate && this._progressValue != 100)
            {
                // Setting Cancel keeps the window open, and the message tells the user why.
                this.View.ShowMessage("正在下载数据，不能关闭当前页面！", MessageBoxType.Notice);
                e.Cancel = true;
                return;
            }
            base.BeforeClosed(e);
        }

        /// <summary>
        /// 进度条读取进度值
        /// </summary>
        /// <param name="e"></param>
        public override void OnQueryProgressValue(QueryProgressValueEventArgs e)
        {
            //进度计算规则根据实际功能而定
            if (_needRecBillNum == 0)
            {
                _progressValue = 0;
            }
            else
            {
                // Integer percentage of finished accounts: with 3 accounts and 1 done, 1*100/3
                // gives 33. The value reaches 100 only when every account is counted, and the zero
                // guard avoids dividing by zero before any run.
                _progressValue = (_hasRecBillNum * 100) / _needRecBillNum;
            }
            // The label and the bar caption both show the same percentage.
            View.GetControl<Control>("FLabelProgress").Text = string.Format("当前进度：{0}%", _progressValue);
            e.Caption = string.Format("{0}%", _progressValue);
            e.Value = _progressValue; //需小于最大数
        }

        /// <summary>
        /// 控制控件显示
        /// </summary>
        /// <param name="visible"></param>
        private void SetControlVisible(bool visible)
        {
            // Shows or hides the progress bar and its label together through the client-side
            // visible property.
            View.GetControl("FRecProgressBar").SetCustomPropertyValue("visible", visible);
            View.GetControl("FLabelProgress").SetCustomPropertyValue("visible", visible);
        }


        /// <summary>
        /// Passing true disables the account entry, the date field and both buttons, and false
        /// enables them again; true is passed when a run starts and false in the worker callback.
        /// </summary>
        private void SetControlEnable(bool enable)
        {
            View.GetControl("FPaymentAccount").SetCustomPropertyValue("disabled", enable);
            View.GetControl("FDate").SetCustomPropertyValue("disabled", enable);
            View.GetControl("FbtnSure").SetCustomPropertyValue("disabled", enable);
            View.GetControl("FbtnCancel").SetCustomPropertyValue("disabled", enable);
        }
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="accountObjs"></param>
        private void GetData(DynamicObjectCollection accountObjs)
        {
            // Holds one list per account, each containing the records DownloadBillData returned
            // for that account.
            var accountInfoList = new List<List<AccountTransInfo>>();
            // The date is read once and applied to every account's request.
            DateTime paydate = (DateTime)View.Model.GetValue("FDate"); ;
            foreach (var obj in accountObjs)
            {
                // Each account is sent in its own single-element list, so progress can advance
                // after every call.
                var accountList = new List<AccountTransInfo>();
                AccountTransInfo accountTransInfo = new AccountTransInfo();
                // The account ID comes from the row's base-data key, while identification, key,
                // name and settle type are read from the referenced account object and its
                // FSettleType object.
                accountTransInfo.FAccountID = int.Parse(obj["FPaymentAccount_Id"].ToString());
                accountTransInfo.FACCOUNTIDENTIFICATION = ((DynamicObject)obj["FPaymentAccount"])["AccountIdentification"].ToString();
                accountTransInfo.FACCOUNTKEY = ((DynamicObject)obj["FPaymentAccount"])["AccountKey"].ToString();
                accountTransInfo.FACCOUNTNAME = ((DynamicObject)obj["FPaymentAccount"])["Name"].ToString();
                accountTransInfo.FDate = paydate;
                accountTransInfo.FSETTLETYPEID = Convert.ToInt32(((DynamicObject)((DynamicObject)obj["FPaymentAccount"])["FSettleType"])["Id"].ToString());
                accountTransInfo.FSETTLETYPENAME = ((DynamicObject)((DynamicObject)obj["FPaymentAccount"])["FSettleType"])["Name"].ToString();
                accountList.Add(accountTransInfo);
                accountInfoList.Add(TALNOVEL.ServiceHelper.TransactionFlowDownloadServiceHelper.DownloadBillData(Context, accountList));
                // Incremented only after the download call returns, so the percentage counts
                // completed accounts, not started ones.
                _hasRecBillNum++;
            }
            if (accountInfoList.Count > 0)
            {
                OperateResult opResult;
                foreach (var infos in accountInfoList)
                {
                    foreach (var info in infos)
                    {
                        // Each returned record becomes one result line: its name joins the account
                        // name and the short date, and its message and status are copied from the
                        // record.
                        opResult = new OperateResult();
                        opResult.Message = info.FRemark;
                        opResult.Name = string.Format("收款账户:{0},日期：{1}", info.FACCOUNTNAME, info.FDate.ToShortDateString());
                        opResult.SuccessStatus = info.SuccessStatus;
                        opResult.PKValue = "Exists";
                        opResultS.Add(opResult);
                    }
                }
            }
            else
            {
                View.ShowErrMessage("下载结果为空，请确认收款账户是否设置正确！", "", MessageBoxType.Notice);
            }
            // Shows the collected results in the BOS_BatchTips form; this is reached only when
            // every account call returned, because an exception leaves GetData before this point.
            this.View.ShowOperateResult(opResultS, "BOS_BatchTips");
            // The flag is cleared here on normal completion. After an exception the worker task
            // clears it instead.
            isReconciliate = false;
        }
    }
}
