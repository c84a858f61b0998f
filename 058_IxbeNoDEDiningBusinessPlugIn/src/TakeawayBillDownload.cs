/*
 * Downloads takeaway bills or orders for every shop linked to a chosen takeaway account on a
 * chosen date, then saves them. OnInitialize picks the bill type from the parent form. ButtonClick
 * validates the input, fetches the shop list and queues a background task that runs at most one of
 * four download routines. Those routines raise curShopNum, which OnQueryProgressValue turns into a
 * percentage, and append to opResults, which the completion callback displays. The input controls
 * are locked and the progress controls shown while the task runs, and both are reverted in the
 * callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using Newtonsoft.Json;
using Kingdee.BOS.Core.Metadata;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 下载外卖账单
    /// </summary>
    [Description("下载外卖账单动态表单插件")]
    public class TakeawayBillDownload : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Holds one result per skipped or failed shop plus one summary per save. It is replaced on
        /// each OK click and again inside the order routines, and the completion callback reads it
        /// after the task ends.
        /// </summary>
        private OperateResultCollection opResults;

        /// <summary>
        /// 外卖账单类型
        /// </summary>
        private BillType TakeAwayBillType = BillType.MTBill;

        /// <summary>
        /// 进度条
        /// </summary>
        private ProgressBar _progressBar;

        /// <summary>
        /// 进度条取值
        /// </summary>
        private int _progressValue;

        /// <summary>
        /// Counts shops whose download succeeded in the current run; shops skipped as already
        /// present, or that failed, do not raise it. Dividing it by totalShopCount gives the
        /// progress percentage.
        /// </summary>
        private int curShopNum;
        private int totalShopCount;

        #region 表单事件
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);

            // Must run before AfterBindData and DataChanged, which both branch on the type; it
            // reads the parent form view.
            TakeAwayBillType = GetBillType();
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // FDate1 is always computed in DataChanged, so the user can never edit it.
            View.GetControl("FDate1").SetCustomPropertyValue("disabled", true);
            //只有饿了么账单有清算日期
            if (TakeAwayBillType != BillType.ELMBill)
                View.GetControl("FDate1").SetCustomPropertyValue("visible", false);

            // The progress bar and its label stay hidden until a download starts.
            SetControlVisible(false);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            // Without an account there is no interval to apply, so nothing is computed.
            DynamicObject obj = this.View.Model.DataObject["FTakeAwayAccount"] as DynamicObject;
            if (obj == null)
                return;

            switch (((AbstractElement)e.Field).Key)
            {
                case "FTakeAwayAccount":
                case "FDate":  //饿了么账单用到清算日期字段
                    {
                        // FDate1 is FDate plus the account's interval days. For example, an
                        // interval of 3 puts the clearing date three days after FDate, and 0 makes
                        // the two equal. It is recomputed whenever the account or FDate changes,
                        // for every bill type.
                        int FAccIntervalDays = Convert.ToInt32(obj["FAccIntervalDays"]);
                        DateTime date = Convert.ToDateTime(this.View.Model.GetValue("FDate")).AddDays(FAccIntervalDays);
                        this.View.Model.SetValue("FDate1", date);
                        break;
                    }
            }
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            try
            {
                // Keys are compared upper-cased, so the form's mixed-case FBtnOK and FBtnCancel
                // keys match.
                switch (e.Key.ToUpperInvariant())
                {
                    //下载外卖账单
                    case "FBTNOK":
                        {
                            string msg = string.Empty;
                            // Validation runs first so that GetAccountInfo below can assume an
                            // account is selected.
                            if (!CheckData(ref msg))
                            {
                                this.View.ShowMessage(msg);
                                return;
                            }

                            TakeAwayAccountInfo accinfo = GetAccountInfo();

                            //获取【经营组织】与【门店标识】对应的数据
                            List<ShopIdRelationEntity> shopInfoList = null;
                            ResponseInfo resInfo = null;
                            // Maps the account to its shops as organization and shop-identifier
                            // pairs. A failed lookup carries its error text in ReturnValue and
                            // stops the run before anything is locked.
                            resInfo = TakeAwayDownloadServiceHelper.GetShopInfo(this.Context, accinfo.FAccountId, TakeAwayBillType);
                            if (!resInfo.Result)
                            {
                                this.View.ShowMessage(resInfo.ReturnValue as string);
                                return;
                            }

                            shopInfoList = resInfo.ReturnValue as List<ShopIdRelationEntity>;

                            // Reset per run so the percentage restarts from zero; with zero shops,
                            // OnQueryProgressValue reports 100 at once.
                            curShopNum = 0;
                            totalShopCount = shopInfoList.Count;
                            opResults = new OperateResultCollection();

                            // Both dates are read and formatted as yyyy-MM-dd here, before the
                            // task is queued, and the closure captures them. FDate1 is only used
                            // by the ELM bill path.
                            string date = Convert.ToDateTime(this.View.Model.GetValue("FDate")).ToString("yyyy-MM-dd");
                            string date1 = Convert.ToDateTime(this.View.Model.GetValue("FDate1")).ToString("yyyy-MM-dd");

                            this._progressBar = this.View.GetControl<ProgressBar>("FDownloadProgressBar");
                            // If the form has no progress bar control, break leaves the case
                            // without downloading anything or showing a message.
                            if (this._progressBar == null)
                                break;

                            // Passing true locks the account, the date and both buttons, so a
                            // second run cannot start while this one is in progress.
                            this.SetControlEnable(true);
                            this.SetControlVisible(true);
                            this._progressValue = 0;
                            this._progressBar.Start(2);
                            // Runs on a worker through MainWorker. The download routines report
                            // only through opResults and curShopNum, and the final assignment
                            // marks completion for the progress poll.
                            Action action = () =>
                            {
                                switch (TakeAwayBillType)
                                {
                                    //美团外卖账单
                                    case BillType.MTBill:
                                        DownloadMTBillData(TakeAwayBillType, date, shopInfoList, accinfo);
                                        break;
                                    //饿了么外卖账单
                                    case BillType.ELMBill:
                                        DownloadELMBillData(TakeAwayBillType, date, date1, shopInfoList, accinfo);
                                        break;
                                    //美团外卖订单，饿了么外卖订单
                                    case BillType.MTOrder:
                                    case BillType.ELMOrder:
                                        {
                                            // An empty or "1" third-platform value uses the CXJ
                                            // routine, and "2" uses the ZL routine. Any other
                                            // value downloads nothing, yet the run still ends at
                                            // 100%.
                                            if (string.IsNullOrWhiteSpace(accinfo.FThirdPlat) || accinfo.FThirdPlat == "1")
                                            {
                                                DownloadOrderDataForCXJ(TakeAwayBillType, date, shopInfoList, accinfo);
                                            }
                                            else if (accinfo.FThirdPlat == "2")
                                            {
                                                DownloadOrderDataForZL(TakeAwayBillType, date, shopInfoList, accinfo);
                                            }
                                        }
                                        break;
                                }

                                //下载进度设置为100%
                                this._progressValue = 100;
                            };
                            // Runs after the action finishes or throws. An exception from the
                            // worker is shown as a message. In both cases the controls are then
                            // unlocked and hidden, and the collected results are shown as a batch
                            // tips list.
                            Action<AsynResult> cb = (AsynResult asynResult) =>
                            {
                                if (asynResult != null && asynResult.Exception != null)
                                {
                                    this._progressValue = 100;
                                    base.View.ShowMessage(asynResult.Exception.Message, 0);
                                }
                                this._progressValue = 100;
                                this.SetControlEnable(false);
                                this.SetControlVisible(false);
                                View.ShowOperateResult(opResults,"BOS_BatchTips");
                            };
                            // Queues the work and returns at once, so the catch below only sees
                            // errors raised before this point.
                            MainWorker.QuequeTask(action, cb);
                        }
                        break;

                    //取消
                    case "FBTNCANCEL":
                        // Tells the parent form, if there is one, that the dialog was cancelled,
                        // then closes the dialog.
                        if (this.View.ParentFormView != null)
                        {
                            View.ReturnToParentWindow("Cancel");
                        }
                        View.Close();
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors raised synchronously, such as a failed conversion while reading the form,
                // are shown to the user instead of propagating.
                this.View.ShowErrMessage(ex.Message ?? "");
            }
        }

        /// <summary>
        /// 检查必填数据
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CheckData(ref string msg)
        {
            // The checks run in order and stop at the first failure, so msg holds the text for
            // that failure only.
            DynamicObject obj = this.View.Model.DataObject["FTakeAwayAccount"] as DynamicObject;
            if (obj == null)
            {
                msg = "请选择外卖账户！";
                return false;
            }

            if (this.View.Model.GetValue("FDate") == null)
            {
                msg = "请选择日期！";
                return false;
            }

            // The account's settle type must be one of two specific ids. Any other settle type is
            // rejected with the same message as a missing account.
            DynamicObject settleType = obj["FSettleType"] as DynamicObject;
            if (Convert.ToInt32(settleType["Id"].ToString()) != 80005 && Convert.ToInt32(settleType["Id"].ToString()) != 80006)
            {
                msg = "请选择外卖账户！";
                return false;
            }

            return true;
        }

        private void SetControlVisible(bool visible)
        {
            // Shows or hides the progress bar and its text label together.
            View.GetControl("FDownloadProgressBar").SetCustomPropertyValue("visible", visible);
            View.GetControl("FLabel").SetCustomPropertyValue("visible", visible);
        }

        private void SetControlEnable(bool enable)
        {
            // The parameter is written to the disabled property, so true locks these four controls
            // and false releases them.
            this.View.GetControl("FTakeAwayAccount").SetCustomPropertyValue("disabled", enable);
            this.View.GetControl("FDate").SetCustomPropertyValue("disabled", enable);
            this.View.GetControl("FBtnOK").SetCustomPropertyValue("disabled", enable);
            this.View.GetControl("FBtnCancel").SetCustomPropertyValue("disabled", enable);
        }

        public override void OnQueryProgressValue(QueryProgressValueEventArgs e)
        {
            // Once the task or the callback sets 100, that value is kept. Before then the value
            // follows successful shops: for example, 2 of 3 shops gives 2*100/3 = 66 by integer
            // division, and 0 shops gives 100.
            if (_progressValue < 100)
                _progressValue = totalShopCount > 0 ? curShopNum * 100 / totalShopCount : 100;

            // The label repeats the same percentage that the progress bar receives through
            // e.Value.
            View.GetControl<Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel.Control>("FLabel")
                .Text = "正在下载，请稍后，当前进度：" + _progressValue + "%";

            e.Value = _progressValue;
        }
        #endregion

        #region 外卖账单下载

        /// <summary>
        /// 下载美团外卖账单
        /// </summary>
        /// <param name="date"></param>
        private void DownloadMTBillData(BillType billType, string date, List<ShopIdRelationEntity> shopInfoList, TakeAwayAccountInfo accInfo)
        {
            ResponseInfo resInfo = null;
            List<MTBill> mtList = new List<MTBill>();
            // Each shop is first checked against stored data for the date, so rerunning a date
            // only downloads shops still missing. Skips and failures are recorded per shop, and
            // the loop moves on.
            foreach (var item in shopInfoList)
            {
                //账单已经下载，则不需要下载
                resInfo = TakeAwayDownloadServiceHelper.IsExistTakeAwayData(base.Context, billType, item, date);
                if (resInfo.Result)
                {
                    BuildMessage(opResults, resInfo.ReturnValue as string, item.FOrgName);
                    continue;
                }

                //下载美团外卖账单
                resInfo = TakeAwayDownloadServiceHelper.DownloadMTTakeAwayBill(this.Context, accInfo, item, date);
                if (!resInfo.Result)
                {
                    BuildMessage(opResults, resInfo.ReturnValue as string, item.FOrgName);
                    continue;
                }

                // Creates one header per shop, holding the shop's organization, the bill date and
                // the downloaded entry rows.
                MTBill mTBill = new MTBill();
                mTBill.FOrgID = item.FOrgId;
                mTBill.FDate = Convert.ToDateTime(date);
                mTBill.FEntityList = resInfo.ReturnValue as List<MTBillEntity>;
                mtList.Add(mTBill);

                curShopNum++;
            }

            // When no shop yields a bill, nothing is saved and no summary is added; only the
            // per-shop messages remain.
            if (mtList.Count <= 0)
                return;

            //保存外卖账单
            resInfo = TakeAwayBillServiceHelper.AddMTTakeAwayBill(this.Context, mtList);
            if (resInfo.Result)
            {
                string msg = "美团外卖账单下载完成！";
                BuildMessage(opResults, msg, "美团外卖账单下载", true);
            }
            else
            {
                string msg = string.Format("美团外卖账单插入失败！失败原因：{0}", resInfo.ReturnValue);
                BuildMessage(opResults, msg, "美团外卖账单下载");
            }
        }

        /// <summary>
        /// 下载饿了么账单
        /// </summary>
        /// <param name="date"></param>
        private void DownloadELMBillData(BillType billType, string date, string checkoutDate, List<ShopIdRelationEntity> shopInfoList, TakeAwayAccountInfo accInfo)
        {
            ResponseInfo resInfo = null;
            List<ELMBill> elmList = new List<ELMBill>();
            foreach (var item in shopInfoList)
            {
                // The existence check and the download both use the clearing date from FDate1,
                // while the saved header below keeps FDate as its date.
                resInfo = TakeAwayDownloadServiceHelper.IsExistTakeAwayData(base.Context, billType, item, checkoutDate);
                if (resInfo.Result)
                {
                    BuildMessage(opResults, resInfo.ReturnValue as string, item.FOrgName);
                    continue;
                }

                //下载饿了么外卖账单
                resInfo = TakeAwayDownloadServiceHelper.DownloadELMTakeAwayBill(this.Context, accInfo, item, checkoutDate);
                if (!resInfo.Result)
                {
                    BuildMessage(opResults, resInfo.ReturnValue as string, item.FOrgName);
                    continue;
                }

                ELMBill elmBill = new ELMBill();
                elmBill.FOrgID = item.FOrgId;
                elmBill.FDate = Convert.ToDateTime(date);
                elmBill.FEntityList = resInfo.ReturnValue as List<ELMBillEntity>;
                elmList.Add(elmBill);

                curShopNum++;
            }

            if (elmList.Count <= 0)
                return;

            //保存外卖账单
            resInfo = TakeAwayBillServiceHelper.AddELMTakeAwayBill(this.Context, elmList);
            if (resInfo.Result)
            {
                string msg = "饿了么外卖账单下载完成！";
                BuildMessage(opResults, msg, "饿了么外卖账单下载", true);
            }
            else
            {
                string msg = string.Format("饿了么外卖账单插入失败！失败原因：{0}", resInfo.ReturnValue);
                BuildMessage(opResults, msg, "饿了么外卖账单下载");
            }
        }

        #endregion

        #region 获取账户信息

        private TakeAwayAccountInfo GetAccountInfo()
        {
            TakeAwayAccountInfo accInfo = null;

            // Copies the selected account's connection fields into the object the download helpers
            // receive. It is called only after CheckData has confirmed that an account exists.
            DynamicObject dyAccount = this.View.Model.DataObject["FTakeAwayAccount"] as DynamicObject;
            accInfo = new TakeAwayAccountInfo
            {
                FAccountId = Convert.ToInt64(dyAccount["Id"]),
                FAppID = dyAccount["AccountIdentification"].ToString(),
                FMD5Key = dyAccount["AccountKey"].ToString(),
                FServerUrl = dyAccount["FServerUrl"].ToString(),
                FMCode = dyAccount["FMCode"].ToString(),
                FTakeawayUrl = dyAccount["FTakeawayUrl"].ToString(),
                FThirdPlat = dyAccount["FThirdPlat"].ToString()
            };

            return accInfo;
        }

        #endregion

        #region 增量加密新版

        /// <summary>
        /// 下载外卖订单
        /// </summary>
        private void DownloadOrderDataForCXJ(BillType billType, string date, List<ShopIdRelationEntity> shopInfoList, TakeAwayAccountInfo accInfo)
        {
            // Starts a new collection, so the completion callback shows only the messages written
            // by this routine.
            opResults = new OperateResultCollection();

            ResponseInfo resInfo = null;
            List<TakeAwayOrder> taoList = new List<TakeAwayOrder>();
            foreach (var item in shopInfoList)
            {
                // Uses the field TakeAwayBillType rather than the billType parameter; the call
                // from ButtonClick passes that same value.
                resInfo = TakeAwayDownloadServiceHelper.IsExistTakeAwayData(base.Context, TakeAwayBillType, item, date);
                if (resInfo.Result)
                {
                    BuildMessage(opResults, resInfo.ReturnValue as string, item.FOrgName);
                    continue;
                }

                //下载外卖订单
                resInfo = TakeAwayDownloadServiceHelper.DownloadTakeAwayOrder(this.Context, TakeAwayBillType, accInfo, item, date);
                if (!resInfo.Result)
                {
                    BuildMessage(opResults, resInfo.ReturnValue as string, item.FOrgName);
                    continue;
                }

                // Orders from all shops are merged into one flat list, unlike the bill paths,
                // which keep one header per shop.
                taoList.AddRange(resInfo.ReturnValue as List<TakeAwayOrder>);

                curShopNum++;
            }

            if (taoList.Count <= 0)
                return;

            //保存外卖账单
            if (TakeAwayBillType == BillType.MTOrder)
                resInfo = TakeAwayBillServiceHelper.AddMTTakeAwayOrderForCXJ(this.Context, taoList);
            else if (TakeAwayBillType == BillType.ELMOrder)
                resInfo = TakeAwayBillServiceHelper.AddELMTakeAwayOrderForCXJ(this.Context, taoList);

            if (resInfo.Result)
            {
                string msg = string.Format("日期【{0}】订单下载完成！", date);
                BuildMessage(opResults, msg, "外卖订单下载", true);
            }
            else
            {
                string msg = string.Format("日期【{0}】外卖订单插入失败！失败原因：{1}", date, resInfo.ReturnValue);
                BuildMessage(opResults, msg, "外卖订单下载");
            }
        }

        #endregion

        #region 增量加密版

        /// <summary>
        /// 下载外卖订单
        /// </summary>
        private void DownloadOrderDataForZL(BillType billType, string date, List<ShopIdRelationEntity> shopInfoList, TakeAwayAccountInfo accInfo)
        {
            // Follows the same flow as DownloadOrderDataForCXJ, but uses the TakeoutOrder entity
            // and the ZL download and save helpers, and starts a fresh result collection.
            opResults = new OperateResultCollection();

            ResponseInfo resInfo = null;
            List<TakeoutOrder> taoList = new List<TakeoutOrder>();
            foreach (var item in shopInfoList)
            {
                resInfo = TakeAwayDownloadServiceHelper.IsExistTakeAwayData(base.Context, TakeAwayBillType, item, date);
                if (resInfo.Result)
                {
                    BuildMessage(opResults, resInfo.ReturnValue as string, item.FOrgName);
                    continue;
                }

                //下载外卖订单
                resInfo = TakeAwayDownloadServiceHelper.DownloadTakeoutOrder(this.Context, TakeAwayBillType, accInfo, item, date);
                if (!resInfo.Result)
                {
                    BuildMessage(opResults, resInfo.ReturnValue as string, item.FOrgName);
                    continue;
                }

                // Orders from every shop are gathered into one list and saved in a single call
                // after the loop.
                taoList.AddRange(resInfo.ReturnValue as List<TakeoutOrder>);

                curShopNum++;
            }

            if (taoList.Count <= 0)
                return;

            //保存外卖账单
            if (TakeAwayBillType == BillType.MTOrder)
                resInfo = TakeAwayBillServiceHelper.AddMTTakeAwayOrderForZL(this.Context, taoList);
            else if (TakeAwayBillType == BillType.ELMOrder)
                resInfo = TakeAwayBillServiceHelper.AddELMTakeAwayOrderForZL(this.Context, taoList);

            if (resInfo.Result)
            {
                string msg = string.Format("日期【{0}】订单下载完成！", date);
                BuildMessage(opResults, msg, "外卖订单下载", true);
            }
            else
            {
                string msg = string.Format("日期【{0}】外卖订单插入失败！失败原因：{1}", date, resInfo.ReturnValue);
                BuildMessage(opResults, msg, "外卖订单下载");
            }
        }

        #endregion

        /// <summary>
        /// 创建消息
        /// </summary>
        /// <param name="opResults"></param>
        /// <param name="message"></param>
        /// <param name="name"></param>
        private void BuildMessage(OperateResultCollection opResults, string message, string name, bool IsSuccess = false)
        {
            // Builds one row of the batch result list. Failure is the default, so only summaries
            // that pass true appear as successes. Name gets a download-result prefix, and PKValue
            // is a fixed key.
            OperateResult ret = new OperateResult();
            ret.Message = message;
            ret.Name = string.Format("下载结果:{0}", name);
            ret.SuccessStatus = IsSuccess;
            ret.PKValue = "TakeAwayBill";
            
            opResults.Add(ret);
        }

        /// <summary>
        /// 获取账单类型
        /// </summary>
        /// <returns></returns>
        private BillType GetBillType()
        {
            // Compares the parent form id case-insensitively against four form ids; an id that
            // matches none falls back to ELMBill.
            BillType billType = BillType.ELMBill;
            // Requires the dialog to have a parent form view, since the type comes from that
            // form's id.
            string formId = this.View.ParentFormView.BillBusinessInfo.GetForm().Id;
            if (formId.ToUpperInvariant() == "JALMEREN_MTTakeAwayBill".ToUpperInvariant())
            {
                billType = BillType.MTBill;
            }
            else if (formId.ToUpperInvariant() == "JALMEREN_ELMTakeAwayBill".ToUpperInvariant())
            {
                billType = BillType.ELMBill;
            }
            else if (formId.ToUpperInvariant() == "JALMEREN_MTTakeAwayOrder".ToUpperInvariant())
            {
                billType = BillType.MTOrder;
            }
            else if (formId.ToUpperInvariant() == "JALMEREN_ELMTakeAwayOrder".ToUpperInvariant())
            {
                billType = BillType.ELMOrder;
            }
            return billType;
        }
    }
}
