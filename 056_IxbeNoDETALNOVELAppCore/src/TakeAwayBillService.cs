/*
 * Writes take-away bills, take-away orders, reconciliation records and difference records, and a
 * per-organization MT/ELM amount summary into Kingdee BOS forms and tables. Each incoming list
 * becomes header rows with numbered entry rows. The older methods load form metadata, build
 * DynamicObject graphs, take bill numbers from the shared CommonService and save everything in one
 * BusinessDataServiceHelper.Save call. The *New, ForCXJ and ForZL methods instead reserve header
 * and entry ids from IDBService sequences, fill DataTables from the private Create*Table helpers,
 * and bulk-insert headers then entries inside one transaction scope. The delete methods build raw
 * SQL that removes rows, resets check flags on source bills and then drops empty headers. Every
 * public method catches all exceptions, logs the message and returns a ResponseInfo with Result
 * false and the message in ReturnValue.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.Common;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.Contracts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// Stateless apart from the static CommonService, so callers can share one instance; every
    /// public method returns a ResponseInfo instead of throwing, and callers must check Result
    /// rather than rely on exceptions.
    /// </summary>
    public class TakeAwayBillService : ITakeAwayBillService
    {
        /// <summary>
        /// One CommonService instance shared by all instances and threads; it is used only for
        /// GetBillNo, which returns an indexable list of generated bill numbers for a form id and a
        /// requested count.
        /// </summary>
        private  static CommonService common = new CommonService();

        #region 外卖账单

        #region 美团
        /// <summary>
        /// Builds one MT bill header per element of billList, with one entry per element of its
        /// FEntityList, and saves all of them in a single Save call at the end. Nothing is written
        /// if any conversion fails part way, because the exception is raised before Save is
        /// reached.
        /// </summary>
        public ResponseInfo AddMTTakeAwayBill(Context ctx, List<MTBill> billList)
        {
            ResponseInfo info = new ResponseInfo();

            try
            {
                // The form metadata supplies the DynamicObject types for the header and for its
                // FEntity collection; a header object must be created from this type before its
                // entry collection can be read.
                var barcodeDataObj = (FormMetadata)MetaDataServiceHelper.Load(ctx, "JALMEREN_MTTakeAwayBill");
                var bizInfo = barcodeDataObj.BusinessInfo;
                List<DynamicObject> dataObjs = new List<DynamicObject>();
                DynamicObject newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                DynamicObjectCollection dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                // Requests exactly billList.Count numbers up front, so billNo[i] below lines up
                // one-to-one with the loop counter i; an empty list requests zero numbers and
                // saves an empty array.
                var billNo = common.GetBillNo(ctx, "JALMEREN_MTTakeAwayBill", billList.Count);
                int i = 0;
                foreach (var item in billList)
                {
                    // A fresh header and a fresh FEntity collection are created for every bill, so
                    // entries from one bill never land in another bill's collection.
                    newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                    dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                    newDataObj["FFormId"] = "JALMEREN_MTTakeAwayBill".ToString();
                    // i is advanced only after this read, so the first bill takes billNo[0], the
                    // second billNo[1], and so on.
                    newDataObj["BILLNO"] = billNo[i].BillNo;

                    // The bill-type, take-out channel and settle-type ids are fixed values written
                    // as given; the ELM methods write different fixed values into the same three
                    // fields, and the MT order methods reuse the channel and settle-type values
                    // used here.
                    newDataObj["FBILLTYPEID_ID"] = "5b4d8bd80eb550";
                    newDataObj["FDate"] = DateTime.Now.Date;
                    newDataObj["FOrgId_Id"] = item.FOrgID;
                    newDataObj["FTakeoutchannel_Id"] = "5b50005e224e49";
                    newDataObj["FSettleType_Id"] = 80005;
                    // The status, creator and approver fields are all filled at creation time with
                    // the calling user and the current server time, so the saved bill already
                    // carries approval data without a separate approve step.
                    newDataObj["DocumentStatus"] = "C";
                    newDataObj["FCREATORID_id"] = ctx.UserId;
                    newDataObj["FCREATEDATE"] = DateTime.Now;
                    newDataObj["FApproverId_id"] = ctx.UserId;
                    newDataObj["FApproveDate"] = DateTime.Now;
                    // The shop day comes only from the first entry's daliyBillDate, parsed to int
                    // and converted by DECommon; a bill with an empty FEntityList throws here,
                    // which sends the whole call to the catch block with nothing saved.
                    newDataObj["FShopDay"] = DECommon.ConvertInt32ToDateTime(Convert.ToInt32(item.FEntityList[0].daliyBillDate));
                    i++;
                    var entrys = item.FEntityList;
                    // Entry sequence numbers restart at 1 for each bill, so two bills with three
                    // entries each both hold Seq 1, 2, 3.
                    int seq = 1;
                    foreach (var m in entrys)
                    {
                        DynamicObject entryNewdyObj = new DynamicObject(dyCol.DynamicCollectionItemPropertyType);
                        entryNewdyObj["FBusinessType"] = m.billChargeType;
                        entryNewdyObj["FOrderNo"] = m.wmOrderViewid;
                        // Order and finish times are parsed with Convert.ToDateTime using the
                        // current culture; a null string gives DateTime.MinValue, and an
                        // unparsable one throws and fails the whole batch.
                        entryNewdyObj["FOrderTime"] = Convert.ToDateTime(m.orderTime);
                        // Refund time is optional: when the text is null, empty or whitespace the
                        // field is left unset rather than parsed.
                        if (!string.IsNullOrWhiteSpace(m.refundTime))
                        {
                            entryNewdyObj["FRefundTime"] = Convert.ToDateTime(m.refundTime);
                        }
                        entryNewdyObj["FFinishTime"] = Convert.ToDateTime(m.finishTime);
                        entryNewdyObj["FOrderStatus"] = m.orderState;
                        entryNewdyObj["FSettleStatus"] = m.accountState;
                        // Each entry keeps its own bill date, converted the same way as the
                        // header's shop day, so entries of one bill may carry dates that differ
                        // from FShopDay.
                        entryNewdyObj["FBillDate"] = DECommon.ConvertInt32ToDateTime(Convert.ToInt32(m.daliyBillDate));
                        entryNewdyObj["FBillPeriod"] = m.settleBillDesc;
                        // All MT money fields arrive as whole numbers and are divided by 100 as
                        // decimals, so a settleAmount of 1234 is stored as 12.34;
                        // Convert.ToDecimal on null yields 0.
                        entryNewdyObj["FBusinessReceivable"] = Convert.ToDecimal(m.settleAmount) / 100;
                        entryNewdyObj["FTotalAmount"] = Convert.ToDecimal(m.totalFoodAmount) / 100;
                        entryNewdyObj["FBusinessActiveAmount"] = Convert.ToDecimal(m.activityPoiAmount) / 100;
                        entryNewdyObj["FMTActiveAmount"] = Convert.ToDecimal(m.activityMeituanAmount) / 100;
                        entryNewdyObj["FPlatServiceAmount"] = Convert.ToDecimal(m.platformChargeFee) / 100;
                        entryNewdyObj["FOnlinePayAmount"] = Convert.ToDecimal(m.userOnlinePayAmount) / 100;
                        // The rate field is scaled by 100 in the same way as the amounts, so an
                        // input of 5 is stored as 0.05.
                        entryNewdyObj["FRate"] = Convert.ToDecimal(m.rate) / 100;
                        entryNewdyObj["FUnderLinePayAmount"] = Convert.ToDecimal(m.userOfflinePayAmount) / 100;
                        entryNewdyObj["FDeliveryAmount"] = Convert.ToDecimal(m.userPayShippingAmount) / 100;
                        entryNewdyObj["FMinAmount"] = Convert.ToDecimal(m.bottom) / 100;
                        entryNewdyObj["FDiscountAmount"] = Convert.ToDecimal(m.discount) / 100;


                        // Seq is set explicitly because the entry is built by hand and added
                        // directly to the collection.
                        entryNewdyObj["Seq"] = seq;
                        dyCol.Add(entryNewdyObj);
                        seq++;
                    }
                    dataObjs.Add(newDataObj);
                }
                // One Save call covers every bill in the batch; its exceptions are caught below
                // and turned into a failed response.
                BusinessDataServiceHelper.Save(ctx, dataObjs.ToArray());
                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                // The log and the returned ReturnValue carry only the exception message, not the
                // stack trace.
                Logger.Error("美团外卖账单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }
        #endregion

        #region 饿了么
        /// <summary>
        /// Same shape as AddMTTakeAwayBill but for ELMBill input: one header per bill, one entry
        /// per element of FEntityList, a single Save at the end, and no scaling of amounts.
        /// </summary>
        public ResponseInfo AddELMTakeAwayBill(Context ctx, List<ELMBill> billList)
        {
            ResponseInfo info = new ResponseInfo();

            try
            {
                var barcodeDataObj = (FormMetadata)MetaDataServiceHelper.Load(ctx, "JALMEREN_ELMTakeAwayBill");
                var bizInfo = barcodeDataObj.BusinessInfo;
                List<DynamicObject> dataObjs = new List<DynamicObject>();
                DynamicObject newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                DynamicObjectCollection dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                // The bill-number count must match billList.Count because billNo is indexed by the
                // same counter i as the loop.
                var billNo = common.GetBillNo(ctx, "JALMEREN_ELMTakeAwayBill", billList.Count);
                int i = 0;
                foreach (var item in billList)
                {
                    newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                    dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                    newDataObj["FFormId"] = "JALMEREN_ELMTakeAwayBill".ToString();
                    newDataObj["BILLNO"] = billNo[i].BillNo;

                    newDataObj["FBILLTYPEID_ID"] = "5b4d8c2c0eb59c";
                    newDataObj["FDate"] = DateTime.Now.Date;
                    newDataObj["FOrgId_Id"] = item.FOrgID;
                    newDataObj["FTakeoutchannel_Id"] = "5b500033224e47";
                    newDataObj["FSettleType_Id"] = 80006;
                    newDataObj["DocumentStatus"] = "C";
                    newDataObj["FCREATORID_id"] = ctx.UserId;
                    newDataObj["FCREATEDATE"] = DateTime.Now;
                    newDataObj["FApproverId_id"] = ctx.UserId;
                    newDataObj["FApproveDate"] = DateTime.Now;
                    // The ELM shop day comes from the first entry's billDate, read as a 64-bit
                    // number and converted by DECommon.ConvertLongToDateTime; an empty entry list
                    // throws here and fails the whole batch.
                    newDataObj["FShopDay"] = DECommon.ConvertLongToDateTime(Convert.ToInt64(item.FEntityList[0].billDate));
                    i++;
                    var entrys = item.FEntityList;
                    int seq = 1;
                    foreach (var m in entrys)
                    {
                        DynamicObject entryNewdyObj = new DynamicObject(dyCol.DynamicCollectionItemPropertyType);
                        entryNewdyObj["FShopID"] = m.shopId;
                        // Every ELM time field (createAt, billDate, checkoutDate, completeAt) uses
                        // the same long-to-DateTime conversion, so a null value converts to 0
                        // before DECommon sees it.
                        entryNewdyObj["FOrderTime"] = DECommon.ConvertLongToDateTime(Convert.ToInt64(m.createAt));
                        entryNewdyObj["FBillDate"] = DECommon.ConvertLongToDateTime(Convert.ToInt64(m.billDate));
                        entryNewdyObj["FCheckoutDate"] = DECommon.ConvertLongToDateTime(Convert.ToInt64(m.checkoutDate));
                        entryNewdyObj["FOrderType"] = m.orderType;
                        entryNewdyObj["FRefundType"] = m.refundType;
                        entryNewdyObj["FEngineRule"] = m.engineRule;
                        entryNewdyObj["FOrderSeq"] = m.daySn;
                        entryNewdyObj["FOrderNo"] = m.orderId;
                        // ELM amounts are copied as they arrive, without the divide-by-100 applied
                        // to MT amounts, so the two bill forms hold differently scaled source
                        // data.
                        entryNewdyObj["FSettlementAmount"] = m.checkoutAmount;
                        entryNewdyObj["FFoodPrice"] = m.foodAmount;
                        entryNewdyObj["FLunchboxAmount"] = m.packingFee;
                        entryNewdyObj["FActiveAmount"] = m.merchantSubsidyAmount;
                        entryNewdyObj["FELMActiveAmount"] = m.elemeSubsidyAmount;
                        entryNewdyObj["FGetDeliveryAmount"] = m.merchantDeliveryFee;
                        entryNewdyObj["FServiceAmount"] = m.commissionFee;
                        entryNewdyObj["FDeliverMode"] = m.actualDeliveryType;
                        entryNewdyObj["FGiftAmount"] = m.elemeGiftSubsidyAmount;
                        entryNewdyObj["FNote"] = m.comment;
                        // orderId is written to both FOrderNo and FOrderId, so the two fields
                        // always hold the same value for ELM bills.
                        entryNewdyObj["FOrderId"] = m.orderId;
                        entryNewdyObj["FFinishTime"] = DECommon.ConvertLongToDateTime(Convert.ToInt64(m.completeAt));
                        entryNewdyObj["FCouponAmount"] = m.merchantCashCoupon;
                        entryNewdyObj["FPayDeliveryAmount"] = m.userPaidDeliveryFee;
                        // userPaidDeliveryFee fills both FPayDeliveryAmount and FDeliveryAmount.
                        entryNewdyObj["FDeliveryAmount"] = m.userPaidDeliveryFee;
                        entryNewdyObj["FCallListDeliveryAmount"] = m.merchantCallDeliveryFee;
                        entryNewdyObj["FCallListTipAmount"] = m.callDeliveryTips;
                        entryNewdyObj["FRate"] = m.callDeliveryTips;
                        entryNewdyObj["FMinAmount"] = m.fullGuaranteeFee;
                        entryNewdyObj["FPayForCancelRate"] = m.compensationRate;
                        entryNewdyObj["FReturnBillAmount"] = m.refundAmount;
                        entryNewdyObj["FPayForCancelCallListAmount"] = m.cancelledCallDeliveryAmount;
                        entryNewdyObj["FELMCouponAmount"] = m.elemeCashCoupon;
                        // As in the MT method, Seq restarts at 1 for each header.
                        entryNewdyObj["Seq"] = seq;
                        dyCol.Add(entryNewdyObj);
                        seq++;
                    }
                    dataObjs.Add(newDataObj);
                }
                BusinessDataServiceHelper.Save(ctx, dataObjs.ToArray());
                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("饿了么外卖账单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }
        #endregion


        #endregion

        #region 外卖订单

        #region 美团
        /// <summary>
        /// Creates one MT order header per TakeAwayOrder, with one entry per element of items, and
        /// saves them all in one Save call. Header fields come straight from the order; entries
        /// hold the dish line and a computed line amount.
        /// </summary>
        public ResponseInfo AddMTTakeAwayOrder(Context ctx, List<TakeAwayOrder> orderList)
        {
            ResponseInfo info = new ResponseInfo();

            try
            {
                var barcodeDataObj = (FormMetadata)MetaDataServiceHelper.Load(ctx, "JALMEREN_MTTakeAwayOrder");
                var bizInfo = barcodeDataObj.BusinessInfo;
                List<DynamicObject> dataObjs = new List<DynamicObject>();
                DynamicObject newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                DynamicObjectCollection dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                // Bill numbers are requested for orderList.Count orders and consumed in loop order
                // through i.
                var billNo = common.GetBillNo(ctx, "JALMEREN_MTTakeAwayOrder", orderList.Count);
                int i = 0;
                foreach (var item in orderList)
                {
                    newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                    dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                    newDataObj["FFormId"] = "JALMEREN_MTTakeAwayOrder".ToString();
                    newDataObj["BILLNO"] = billNo[i].BillNo;

                    newDataObj["FBILLTYPEID_ID"] = "5c1a3d06fe8639";
                    newDataObj["FOrgId_Id"] = item.FOrgID;
                    newDataObj["FTakeoutchannel_Id"] = "5b50005e224e49";
                    newDataObj["FSettleType_Id"] = 80005;
                    newDataObj["DocumentStatus"] = "C";
                    newDataObj["FCREATORID_id"] = ctx.UserId;
                    newDataObj["FCREATEDATE"] = DateTime.Now;
                    newDataObj["FApproverId_id"] = ctx.UserId;
                    newDataObj["FApproveDate"] = DateTime.Now;




                    // Unlike the bill methods, order headers carry the order data itself (order
                    // number, cash number, customer contact and amounts) instead of only a shop
                    // day.
                    newDataObj["FOrderNo"] = item.outorderid;          
                    newDataObj["FCashNo"] = item.cashoid;
                    // The order status is always the fixed text shown, regardless of the incoming
                    // order's own state.
                    newDataObj["FOrderstatus"] = "已结算";
                    // createtime is parsed with Convert.ToDateTime; an unparsable value throws and
                    // the whole batch fails unsaved.
                    newDataObj["FOrderTime"] = Convert.ToDateTime(item.createtime);
                    newDataObj["FTotalAmount"] = item.totalprice;
                    // The MT settle amount is the end price minus the refunded price, for example
                    // 100 - 20 = 80, while the refund itself is also kept separately in
                    // FRefundAmount.
                    newDataObj["FSettleAmount"] = item.end_price - item.refund_price;
                    newDataObj["FDinnerNumber"] = item.dinners_number;
                    newDataObj["Fcontact"] = item.contact;
                    newDataObj["FAddress"] = item.address;
                    newDataObj["FDishTotalAmount"] = item.dish_total_price;
                    newDataObj["FShopAmount"] = item.shop_rate;
                    newDataObj["FPlatFormAmount"] = item.platform_rate;
                    newDataObj["FPlatFormServiceAmount"] = item.service_money;
                    newDataObj["FRefundAmount"] = item.refund_price;
                    newDataObj["FCustomerAmount"] = item.customerprice;
                    i++;
                    // A null items list throws in the foreach and fails the batch; an empty list
                    // saves the header with no entries.
                    var entrys = item.items;
                    int seq = 1;
                    foreach (var m in entrys)
                    {
                        DynamicObject entryNewdyObj = new DynamicObject(dyCol.DynamicCollectionItemPropertyType);
                        entryNewdyObj["FFoodNo"] = m.itemid;
                        entryNewdyObj["FFoodName"] = m.itemname;
                        entryNewdyObj["FPrice"] = m.price;
                        entryNewdyObj["FQty"] = m.itemcount;
                        // The line amount is price times count, for example 12.5 × 2 = 25; no
                        // discount field is written in this method.
                        entryNewdyObj["FAmount"] = m.price* m.itemcount;                        

                        entryNewdyObj["Seq"] = seq;
                        dyCol.Add(entryNewdyObj);
                        seq++;
                    }
                    dataObjs.Add(newDataObj);
                }
                BusinessDataServiceHelper.Save(ctx, dataObjs.ToArray());
                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("美团外卖订单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }
        #endregion

        #region 饿了么
        /// <summary>
        /// Same as AddMTTakeAwayOrder but writes the ELM order form with its own bill-type, channel
        /// and settle-type ids.
        /// </summary>
        public ResponseInfo AddELMTakeAwayOrder(Context ctx, List<TakeAwayOrder> orderList)
        {
            ResponseInfo info = new ResponseInfo();

            try
            {
                var barcodeDataObj = (FormMetadata)MetaDataServiceHelper.Load(ctx, "JALMEREN_ELMTakeAwayOrder");
                var bizInfo = barcodeDataObj.BusinessInfo;
                List<DynamicObject> dataObjs = new List<DynamicObject>();
                DynamicObject newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                DynamicObjectCollection dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                var billNo = common.GetBillNo(ctx, "JALMEREN_ELMTakeAwayOrder", orderList.Count);
                int i = 0;
                foreach (var item in orderList)
                {
                    newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                    dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                    newDataObj["FFormId"] = "JALMEREN_ELMTakeAwayOrder".ToString();
                    newDataObj["BILLNO"] = billNo[i].BillNo;

                    newDataObj["FBILLTYPEID_ID"] = "5c260aa9af181a";
                    newDataObj["FOrgId_Id"] = item.FOrgID;
                    newDataObj["FTakeoutchannel_Id"] = "5b500033224e47";
                    newDataObj["FSettleType_Id"] = 80006;
                    newDataObj["DocumentStatus"] = "C";
                    newDataObj["FCREATORID_id"] = ctx.UserId;
                    newDataObj["FCREATEDATE"] = DateTime.Now;
                    newDataObj["FApproverId_id"] = ctx.UserId;
                    newDataObj["FApproveDate"] = DateTime.Now;




                    newDataObj["FOrderNo"] = item.outorderid;          
                    newDataObj["FCashNo"] = item.cashoid;
                    newDataObj["FOrderstatus"] = "已结算";
                    newDataObj["FOrderTime"] = Convert.ToDateTime(item.createtime);
                    newDataObj["FTotalAmount"] = item.totalprice;
                    // Unlike the MT order method, the ELM settle amount here is end_price alone,
                    // without subtracting refund_price.
                    newDataObj["FSettleAmount"] = item.end_price;
                    newDataObj["FDinnerNumber"] = item.dinners_number;
                    newDataObj["Fcontact"] = item.contact;
                    newDataObj["FAddress"] = item.address;
                    newDataObj["FDishTotalAmount"] = item.dish_total_price;
                    newDataObj["FShopAmount"] = item.shop_rate;
                    newDataObj["FPlatFormAmount"] = item.platform_rate;
                    newDataObj["FPlatFormServiceAmount"] = item.service_money;
                    newDataObj["FRefundAmount"] = item.refund_price;
                    newDataObj["FCustomerAmount"] = item.customerprice;
                    i++;
                    var entrys = item.items;
                    int seq = 1;
                    foreach (var m in entrys)
                    {
                        DynamicObject entryNewdyObj = new DynamicObject(dyCol.DynamicCollectionItemPropertyType);                        
                        entryNewdyObj["FFoodNo"] = m.itemid;
                        entryNewdyObj["FFoodName"] = m.itemname;
                        entryNewdyObj["FPrice"] = m.price;
                        entryNewdyObj["FQty"] = m.itemcount;
                        entryNewdyObj["FAmount"] = m.price * m.itemcount;
                        entryNewdyObj["Seq"] = seq;
                        dyCol.Add(entryNewdyObj);
                        seq++;
                    }
                    dataObjs.Add(newDataObj);
                }
                BusinessDataServiceHelper.Save(ctx, dataObjs.ToArray());
                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("饿了么外卖订单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }
        #endregion
        #endregion

        #region 对账
        /// <summary>
        /// 新增对账记录单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="accountRecordList"></param>
        /// <returns></returns>
        public ResponseInfo AddTakeAwayOrderAccountRecord(Context ctx,List<TakeAwayOrderAccountRecordEntity> accountRecordList)        
        {
            // Saves a single reconciliation-record header holding one entry per element of
            // accountRecordList, all under one generated bill number; an empty list still saves a
            // header with no entries.
            ResponseInfo info = new ResponseInfo();

            try
            {
                var recordDataObj = (FormMetadata)MetaDataServiceHelper.Load(ctx, "JALMEREN_TakeAwayOrderAccountRecord");
                var bizInfo = recordDataObj.BusinessInfo;
                List<DynamicObject> dataObjs = new List<DynamicObject>();
                DynamicObject newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                DynamicObjectCollection dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                // Only one bill number is needed because the whole list becomes one header.
                var billNo = common.GetBillNo(ctx, "JALMEREN_TakeAwayOrderAccountRecord", 1);
                newDataObj["FFormId"] = "JALMEREN_TakeAwayOrderAccountRecord".ToString();
                newDataObj["BILLNO"] = billNo[0].BillNo;
                // Date, reconciler, creator and approver all come from the current user and time,
                // and the status is written as "C".
                newDataObj["FDate"] =DateTime.Now.Date;             
                newDataObj["FReconciliant_Id"] = ctx.UserId;               
                newDataObj["DocumentStatus"] = "C";
                newDataObj["FCREATORID_id"] = ctx.UserId;
                newDataObj["FCREATEDATE"] = DateTime.Now;                
                newDataObj["FApproverId_id"] = ctx.UserId;
                newDataObj["FApproveDate"] = DateTime.Now;
                int seq = 1;
                // Each record becomes one entry row, numbered from 1 in list order.
                foreach (var m in accountRecordList)
                {
                    DynamicObject entryNewdyObj = new DynamicObject(dyCol.DynamicCollectionItemPropertyType);
                    entryNewdyObj["FOrgID_Id"] = m.FOrgID;
                    entryNewdyObj["FOutOrderID"] = m.FOutOrderID;
                    entryNewdyObj["FOrderBillNo"] = m.FOrderBillNo;
                    entryNewdyObj["FPOSBillNo"] = m.FPOSBillNo;
                    entryNewdyObj["FShopDay"] = m.FShopDay;
                    // Organization and settle type are written to their _Id properties, so the
                    // values are base-data ids, not display names.
                    entryNewdyObj["FSettleType_Id"] = m.FSettleType;
                    entryNewdyObj["FAmount"] = m.FAmount;
                    entryNewdyObj["Seq"] = seq;
                    dyCol.Add(entryNewdyObj);
                    seq++;
                }
                dataObjs.Add(newDataObj);
                // One Save for one header; a failure is caught and returned as Result false.
                BusinessDataServiceHelper.Save(ctx, dataObjs.ToArray());
                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("外卖订单对账记录单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }

        /// <summary>
        /// 新增对账差异单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="accountDiffList"></param>
        /// <returns></returns>
        public ResponseInfo AddTakeAwayOrderAccountDiff(Context ctx, List<TakeAwayOrderAccountDiffEntity> accountDiffList)
        {
            // Saves a single reconciliation-difference header with one entry per element of
            // accountDiffList, mirroring AddTakeAwayOrderAccountRecord but with order-side and
            // POS-side fields on each entry.
            ResponseInfo info = new ResponseInfo();

            try
            {
                var recordDataObj = (FormMetadata)MetaDataServiceHelper.Load(ctx, "JALMEREN_TakeAwayOrderAccountDiff");
                var bizInfo = recordDataObj.BusinessInfo;
                List<DynamicObject> dataObjs = new List<DynamicObject>();
                DynamicObject newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                DynamicObjectCollection dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                var billNo = common.GetBillNo(ctx, "JALMEREN_TakeAwayOrderAccountDiff", 1);
                newDataObj["FFormId"] = "JALMEREN_TakeAwayOrderAccountDiff".ToString();
                newDataObj["BILLNO"] = billNo[0].BillNo;
                newDataObj["FDate"] = DateTime.Now.Date;
                newDataObj["FReconciliant_Id"] = ctx.UserId;
                // Unlike the record header, the difference header is saved with status "A"; that
                // is one of the two statuses that the orphan cleanup in
                // DeleteTakeAwayOrderAccountDiff removes once every entry is gone.
                newDataObj["DocumentStatus"] = "A";
                newDataObj["FCREATORID_id"] = ctx.UserId;
                newDataObj["FCREATEDATE"] = DateTime.Now;
                newDataObj["FApproverId_id"] = ctx.UserId;
                newDataObj["FApproveDate"] = DateTime.Now;
                int seq = 1;
                foreach (var m in accountDiffList)
                {
                    DynamicObject entryNewdyObj = new DynamicObject(dyCol.DynamicCollectionItemPropertyType);
                    entryNewdyObj["FOrgID_Id"] = m.FOrgID;
                    entryNewdyObj["FOutOrderID"] = m.FOutOrderID;
                    entryNewdyObj["FOrderBillNo"] = m.FOrderBillNo;
                    entryNewdyObj["FPOSBillNo"] = m.FPOSBillNo;
                    entryNewdyObj["FOrderTime"] = m.FOrderTime;
                    entryNewdyObj["FShopDay"] = m.FShopDay;         
                    // Each difference entry holds both sides of the comparison: the channel,
                    // settle type and amount from the order and the matching ones from the POS
                    // bill, plus FAmount.
                    entryNewdyObj["FOrderChannel_Id"] = m.FOrderChannel;
                    entryNewdyObj["FPOSChannel_Id"] = m.FPOSChannel;
                    entryNewdyObj["FOrderSettleType_Id"] = m.FOrderSettleType;
                    entryNewdyObj["FPOSSettleType_Id"] = m.FPOSSettleType;
                    // The three amounts are copied as given; no difference is computed here, so
                    // FAmount is whatever the caller put in the entity.
                    entryNewdyObj["FOrderAmount"] = m.FOrderAmount;
                    entryNewdyObj["FPOSAmount"] = m.FPOSAmount;
                    entryNewdyObj["FAmount"] = m.FAmount;
                    entryNewdyObj["Seq"] = seq;
                    dyCol.Add(entryNewdyObj);
                    seq++;
                }
                dataObjs.Add(newDataObj);
                BusinessDataServiceHelper.Save(ctx, dataObjs.ToArray());
                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("外卖订单记录单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }

        /// <summary>
        /// 删除外卖订单对账记录单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="idList"></param>
        /// <param name="entryIdList"></param>
        /// <param name="sourceBillList"></param>
        /// <returns></returns>
        public ResponseInfo DeleteTakeAwayOrderAccountRecord(Context ctx, List<string> idList, List<string> entryIdList, List<string> sourceBillList)
        {
            // Deletes reconciliation records either as whole headers or as single entries, then
            // clears the check flags on the named source bills, then removes any header left with
            // no entries. A null idList or sourceBillList throws at Count and returns Result
            // false.
            ResponseInfo info = new ResponseInfo();
            // All first-stage statements are collected in one builder and sent in a single
            // DBUtils.Execute call.
            StringBuilder sbSql = new StringBuilder();
            try
            {
                //删除对应单据
                var idListStr=string.Empty;
                // Whole headers are deleted by FID only when entryIdList is null; if the caller
                // passes any entryIdList, even an empty one, idList is ignored.
                if (idList.Count>0&&entryIdList==null)
                {
                    // Only ids that parse as long reach the SQL, so ["101","x","7"] yields
                    // "101,7".
                    idListStr = JoinIds(idList);
                    // Both the header and its entries are deleted by the same FID list.
                    sbSql.AppendLine(string.Format(" delete from T_TALNOVEL_TakeAwayOrderAccRec where FID in ({0}) ", idListStr));
                    sbSql.AppendLine(string.Format(" delete from T_TALNOVEL_TakeAwayOrderAccRecEntry where FID in ({0}) ", idListStr));
                }
                
                // Entry-level deletion targets only the listed FEntryID values and leaves their
                // headers for the cleanup step below.
                if (entryIdList!=null&&entryIdList.Count>0)
                {
                    var entryIdListStr = JoinIds(entryIdList);
                    sbSql.AppendLine(string.Format(" delete from T_TALNOVEL_TakeAwayOrderAccRecEntry where FEntryID in ({0}) ", entryIdListStr));
                }                               
                //修改来源订单的对账状态
                if (sourceBillList.Count>0)
                {
                    // Each source bill number is turned into a quoted SQL literal: single quotes
                    // are doubled and null becomes an empty string, so ["A1","B'2",null] becomes
                    // 'A1','B''2',''.
                    string sourceBillListStr = string.Join("','", sourceBillList.Select(p => (p ?? string.Empty).Replace("'", "''")).ToArray());
                    sourceBillListStr = "'"+sourceBillListStr+"'";
                    // The same bill-number list resets the flag in all three source tables, the MT
                    // and ELM order tables and POS_BILLInfo, because the list does not say which
                    // table a number belongs to.
                    sbSql.AppendLine(string.Format(" update T_TALNOVEL_MTTakeAwayOrder set FCheckFor='0' where FBillNo in ({0}) ", sourceBillListStr));
                    sbSql.AppendLine(string.Format(" update T_TALNOVEL_ELMTakeAwayOrder set FCheckFor='0' where FBillNo in ({0}) ", sourceBillListStr));
                    sbSql.AppendLine(string.Format(" update POS_BILLInfo set FCheckForOrder='0' where FBillNo in ({0}) ", sourceBillListStr));
                }
                // The entry deletes must run before the cleanup below, or a header whose last
                // entry is removed here would not yet look empty.
                DBUtils.Execute(ctx, sbSql.ToString());
                //删除孤立的对账记录单据头
                string delSql = string.Format(@"DELETE FROM T_TALNOVEL_TakeAwayOrderAccRec
                WHERE NOT EXISTS ( SELECT 1 FROM T_TALNOVEL_TakeAwayOrderAccRecEntry WHERE  fid = T_TALNOVEL_TakeAwayOrderAccRec.FID)
                AND (FDOCUMENTSTATUS = 'A' OR FDOCUMENTSTATUS = 'D')  ;");
                // Removes headers that no longer have any entry rows, but only those whose status
                // is 'A' or 'D'; headers in other statuses, such as the "C" written by
                // AddTakeAwayOrderAccountRecord, are kept even when empty.
                DBUtils.Execute(ctx, delSql);
                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("删除外卖订单对账记录单", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }

        /// <summary>
        /// Same flow as DeleteTakeAwayOrderAccountRecord applied to the difference tables: delete
        /// headers or entries, reset source check flags, then drop empty headers in status 'A' or
        /// 'D'.
        /// </summary>
        public ResponseInfo DeleteTakeAwayOrderAccountDiff(Context ctx, List<string> idList, List<string> entryIdList, List<string> sourceBillList)
        {
            ResponseInfo info = new ResponseInfo();
            StringBuilder sbSql = new StringBuilder();
            try
            {
                //删除对应单据
                var idListStr = string.Empty;
                // As in the record version, idList is used only when entryIdList is null.
                if (idList.Count > 0 && entryIdList == null)
                {
                    // Non-numeric ids are dropped by JoinIds before the FID list is formatted into
                    // the SQL.
                    idListStr = JoinIds(idList);
                    sbSql.AppendLine(string.Format(" delete from T_TALNOVEL_TakeAwayOrderAccDif where FID in ({0}) ", idListStr));
                    sbSql.AppendLine(string.Format(" delete from T_TALNOVEL_TakeAwayOrderAccDifEntry where FID in ({0}) ", idListStr));
                }

                // Entry deletes leave their headers in place until the orphan cleanup runs.
                if (entryIdList != null && entryIdList.Count > 0)
                {
                    var entryIdListStr = JoinIds(entryIdList);
                    sbSql.AppendLine(string.Format(" delete from T_TALNOVEL_TakeAwayOrderAccDifEntry where FEntryID in ({0}) ", entryIdListStr));
                }
                //修改来源订单的对账状态
                if (sourceBillList.Count > 0)
                {
                    // Bill numbers are quoted with doubled single quotes, and nulls become empty
                    // strings, exactly as in the record delete.
                    string sourceBillListStr = string.Join("','", sourceBillList.Select(p => (p ?? string.Empty).Replace("'", "''")).ToArray());
                    sourceBillListStr = "'" + sourceBillListStr + "'";
                    sbSql.AppendLine(string.Format(" update T_TALNOVEL_MTTakeAwayOrder set FCheckFor='0' where FBillNo in ({0}) ", sourceBillListStr));
                    sbSql.AppendLine(string.Format(" update T_TALNOVEL_ELMTakeAwayOrder set FCheckFor='0' where FBillNo in ({0}) ", sourceBillListStr));
                    sbSql.AppendLine(string.Format(" update POS_BILLInfo set FCheckForOrder='0' where FBillNo in ({0}) ", sourceBillListStr));
                }
                // The batch runs as one Execute call before the orphan query, so headers emptied
                // here are caught by that query.
                DBUtils.Execute(ctx, sbSql.ToString());
                //删除孤立的对账差异单据头
                string delSql = string.Format(@"DELETE FROM T_TALNOVEL_TakeAwayOrderAccDif 
                WHERE NOT EXISTS ( SELECT 1 FROM T_TALNOVEL_TakeAwayOrderAccDifEntry WHERE  fid = T_TALNOVEL_TakeAwayOrderAccDif.FID)
                AND (FDOCUMENTSTATUS = 'A' OR FDOCUMENTSTATUS = 'D')  ;");
                // Difference headers saved by AddTakeAwayOrderAccountDiff have status "A", so they
                // qualify for this cleanup once their last entry is gone.
                DBUtils.Execute(ctx, delSql);
                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("删除外卖订单对账差异单", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }
        #endregion

        #region  新存储过程
        #region 外卖账单
        /// <summary>
        /// Inserts MT bills straight into the database tables instead of going through the form
        /// save: ids come from sequences, bill numbers are built from those ids, and both tables
        /// are bulk-inserted inside one transaction scope.
        /// </summary>
        public ResponseInfo AddMTTakeAwayBillNew(Context ctx, List<MTBill> billList)
        {
            ResponseInfo info = new ResponseInfo();
            try
            {
                //获取ID
                var dbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
                // Reserves one header id per bill; billIds[i] is then used for the header's FID,
                // its bill number and every entry's FID.
                var billIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_MTTakeAway", billList.Count).ToList();
                // Reserves exactly as many entry ids as there are entries across all bills, and
                // the inner loop consumes them in order through j; a null FEntityList throws here
                // before anything is built.
                var entryIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_MTTakeAwayEntry", billList.Sum(p => p.FEntityList.Count)).ToList();

                // The header and entry DataTables are named after the database tables, and their
                // column names are what tie each row to those tables.
                DataTable billTable = CreateBillTable("T_TALNOVEL_MTTakeAway");
                DataTable entryTable = CreateMTBillEntryTable("T_TALNOVEL_MTTakeAwayEntry");
                //处理数据
                var curTime = TimeServiceHelper.GetUserDateTime(ctx);
                // The user's date and time is read once before the loop, so every header in the
                // batch shares the same date, create time and approve time.
                long userId = ctx.UserId;
                // i walks headers and j walks entries across the whole batch; j is never reset
                // between bills.
                int i = 0;
                int j = 0;
                foreach (var item in billList)
                {
                    DataRow bill = billTable.NewRow();
                    bill["FID"] = billIds[i];
                    bill["FFormId"] = "JALMEREN_MTTakeAwayBill".ToString();
                    // The bill number is "MTWM" plus the id padded to 8 digits, so id 12345 gives
                    // "MTWM00012345".
                    bill["FBILLNO"] = GetBillNO(billIds[i],"MTWM",8);
                    bill["FBILLTYPEID"] = "5b4d8bd80eb550";
                    // Row indexers find columns without regard to case, so "FDATE" reaches the
                    // "FDate" column made by CreateBillTable.
                    bill["FDATE"] = curTime.Date;
                    bill["FORGID"] = item.FOrgID;
                    bill["FTAKEOUTCHANNEL"] = "5b50005e224e49";
                    bill["FSETTLETYPE"] = 80005;
                    bill["FDOCUMENTSTATUS"] = "C";
                    bill["FCREATORID"] = userId;
                    bill["FCREATEDATE"] = curTime;
                    bill["FAPPROVERID"] = userId;
                    bill["FAPPROVEDATE"] = curTime;
                    // As in the metadata version, the shop day comes from the first entry, and an
                    // empty entry list throws before the transaction is opened.
                    bill["FSHOPDAY"] = DECommon.ConvertInt32ToDateTime(Convert.ToInt32(item.FEntityList[0].daliyBillDate));
                    //处理分录
                    foreach (var m in item.FEntityList)
                    {
                        DataRow entry = entryTable.NewRow();
                        // Each entry takes the next reserved entry id and its parent's id, which
                        // links it to the header row built in this iteration.
                        entry["FEntryID"] = entryIds[j];
                        entry["FID"] = billIds[i];
                        entry["FBUSINESSTYPE"] = m.billChargeType;
                        entry["FORDERNO"] = m.wmOrderViewid;
                        entry["FORDERTIME"] = Convert.ToDateTime(m.orderTime);
                        // When refundTime is blank the column stays DBNull in the new row.
                        if (!string.IsNullOrWhiteSpace(m.refundTime))
                        {
                            entry["FREFUNDTIME"] = Convert.ToDateTime(m.refundTime);
                        }
                        entry["FFINISHTIME"] = Convert.ToDateTime(m.finishTime);
                        // The order status is the fixed text shown instead of the entry's
                        // orderState used by AddMTTakeAwayBill.
                        entry["FORDERSTATUS"] = "已完成";
                        entry["FSETTLESTATUS"] = m.accountState;
                        entry["FBILLDATE"] = DECommon.ConvertInt32ToDateTime(Convert.ToInt32(m.daliyBillDate));
                        entry["FBILLPERIOD"] = m.settleBillDesc;
                        // MT amounts and the rate are divided by 100 exactly as in
                        // AddMTTakeAwayBill, so 1234 becomes 12.34.
                        entry["FBUSINESSRECEIVABLE"] = Convert.ToDecimal(m.settleAmount) / 100;
                        entry["FTOTALAMOUNT"] = Convert.ToDecimal(m.totalFoodAmount) / 100;
                        entry["FBUSINESSACTIVEAMOUNT"] = Convert.ToDecimal(m.activityPoiAmount) / 100;
                        entry["FMTACTIVEAMOUNT"] = Convert.ToDecimal(m.activityMeituanAmount) / 100;
                        entry["FPLATSERVICEAMOUNT"] = Convert.ToDecimal(m.platformChargeFee) / 100;
                        entry["FONLINEPAYAMOUNT"] = Convert.ToDecimal(m.userOnlinePayAmount) / 100;
                        entry["FRATE"] = Convert.ToDecimal(m.rate) / 100;
                        entry["FUNDERLINEPAYAMOUNT"] = Convert.ToDecimal(m.userOfflinePayAmount) / 100;
                        entry["FDELIVERYAMOUNT"] = Convert.ToDecimal(m.userPayShippingAmount) / 100;
                        entry["FMINAMOUNT"] = Convert.ToDecimal(m.bottom) / 100;
                        entry["FDISCOUNTAMOUNT"] = Convert.ToDecimal(m.discount) / 100;
                        // FSeq is taken from the batch-wide j, so numbering carries on across
                        // headers: with bills of 3 and 2 entries, the second bill's entries get 4
                        // and 5.
                        entry["FSeq"] = j + 1;
                        entryTable.Rows.Add(entry);
                        j++;
                    }
                    // The header row is added after its entries, which is fine because rows are
                    // only written when SaveData runs.
                    billTable.Rows.Add(bill);
                    i++;
                }

                //保存
                using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    // Headers are inserted before entries; scope.Complete is reached only if both
                    // bulk inserts return, so an exception skips it and the scope does not commit.
                    SaveData(ctx, billTable, entryTable);
                    scope.Complete();
                }

                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("美团外卖账单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }
        /// <summary>
        /// The ELM counterpart of AddMTTakeAwayBillNew: sequence-reserved ids, an "ELMWM" bill
        /// number, ELM entry columns, and one transactional bulk insert of headers then entries.
        /// </summary>
        public ResponseInfo AddELMTakeAwayBillNew(Context ctx, List<ELMBill> billList)
        {
            ResponseInfo info = new ResponseInfo();
            try
            {
                //获取ID
                var dbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
                var billIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_ELMTakeAway", billList.Count).ToList();
                // The entry-id count is the total of all FEntityList counts, which matches the
                // number of rows the inner loop creates.
                var entryIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_ELMTakeAwayEntry", billList.Sum(p => p.FEntityList.Count)).ToList();

                DataTable billTable = CreateBillTable("T_TALNOVEL_ELMTakeAway");
                DataTable entryTable = CreateELMBillEntryTable("T_TALNOVEL_ELMTakeAwayEntry");
                //处理数据
                var curTime = TimeServiceHelper.GetUserDateTime(ctx);
                long userId = ctx.UserId;
                int i = 0;
                int j = 0;
                foreach (var item in billList)
                {
                    DataRow bill = billTable.NewRow();
                    bill["FID"] = billIds[i];
                    bill["FFormId"] = "JALMEREN_ELMTakeAwayBill".ToString();
                    // The bill number is "ELMWM" plus the id padded to 8 digits, so id 42 gives
                    // "ELMWM00000042".
                    bill["FBILLNO"] = GetBillNO(billIds[i],"ELMWM",8);
                    bill["FBILLTYPEID"] = "5b4d8c2c0eb59c";
                    bill["FDATE"] = curTime.Date;
                    bill["FORGID"] = item.FOrgID;
                    bill["FTAKEOUTCHANNEL"] = "5b500033224e47";
                    bill["FSETTLETYPE"] = 80006;
                    bill["FDOCUMENTSTATUS"] = "C";
                    bill["FCREATORID"] = userId;
                    bill["FCREATEDATE"] = curTime;
                    bill["FAPPROVERID"] = userId;
                    bill["FAPPROVEDATE"] = curTime;
                    // The shop day is taken from the first entry's billDate as a 64-bit value; an
                    // empty entry list throws before anything is saved.
                    bill["FSHOPDAY"] = DECommon.ConvertLongToDateTime(Convert.ToInt64(item.FEntityList[0].billDate));
                    //处理分录
                    foreach (var m in item.FEntityList)
                    {
                        DataRow entry = entryTable.NewRow();
                        // Every entry gets a fresh reserved id and the current header's id as FID.
                        entry["FEntryID"] = entryIds[j];
                        entry["FID"] = billIds[i];
                        // FShopID is a long column, so shopId must convert to a 64-bit integer
                        // when the row value is set.
                        entry["FSHOPID"] = m.shopId;
                        entry["FORDERTIME"] = DECommon.ConvertLongToDateTime(Convert.ToInt64(m.createAt));
                        entry["FBILLDATE"] = DECommon.ConvertLongToDateTime(Convert.ToInt64(m.billDate));
                        entry["FCHECKOUTDATE"] = DECommon.ConvertLongToDateTime(Convert.ToInt64(m.checkoutDate));
                        entry["FORDERTYPE"] = m.orderType;
                        entry["FREFUNDTYPE"] = m.refundType;
                        entry["FENGINERULE"] = m.engineRule;
                        entry["FORDERSEQ"] = m.daySn;
                        entry["FORDERNO"] = m.orderId;
                        // ELM amounts are copied without scaling, as in AddELMTakeAwayBill; the
                        // FTotalAmount column made by CreateELMBillEntryTable is never set and
                        // stays DBNull.
                        entry["FSETTLEMENTAMOUNT"] = m.checkoutAmount;
                        entry["FFOODPRICE"] = m.foodAmount;
                        entry["FLUNCHBOXAMOUNT"] = m.packingFee;
                        entry["FACTIVEAMOUNT"] = m.merchantSubsidyAmount;
                        entry["FELMACTIVEAMOUNT"] = m.elemeSubsidyAmount;
                        entry["FGETDELIVERYAMOUNT"] = m.merchantDeliveryFee;
                        entry["FSERVICEAMOUNT"] = m.commissionFee;
                        entry["FDELIVERMODE"] = m.actualDeliveryType;
                        entry["FGIFTAMOUNT"] = m.elemeGiftSubsidyAmount;
                        entry["FNOTE"] = m.comment;
                        entry["FORDERID"] = m.orderId;
                        entry["FFINISHTIME"] = DECommon.ConvertLongToDateTime(Convert.ToInt64(m.completeAt));
                        entry["FCOUPONAMOUNT"] = m.merchantCashCoupon;
                        entry["FPAYDELIVERYAMOUNT"] = m.userPaidDeliveryFee;
                        entry["FDELIVERYAMOUNT"] = m.userPaidDeliveryFee;
                        entry["FCALLLISTDELIVERYAMOUNT"] = m.merchantCallDeliveryFee;
                        entry["FCALLLISTTIPAMOUNT"] = m.callDeliveryTips;
                        entry["FRATE"] = m.callDeliveryTips;
                        entry["FMINAMOUNT"] = m.fullGuaranteeFee;
                        entry["FPAYFORCANCELRATE"] = m.compensationRate;
                        entry["FRETURNBILLAMOUNT"] = m.refundAmount;
                        entry["FPAYFORCANCELCALLLISTAMOUNT"] = m.cancelledCallDeliveryAmount;
                        entry["FELMCOUPONAMOUNT"] = m.elemeCashCoupon;
                        // FSeq continues across the whole batch through j, not per header.
                        entry["FSeq"] = j + 1;
                        entryTable.Rows.Add(entry);
                        j++;
                    }
                    billTable.Rows.Add(bill);
                    i++;
                }

                //保存
                using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    // Both tables are written inside one required transaction scope, so a failing
                    // entry insert keeps the headers from being committed as well.
                    SaveData(ctx, billTable, entryTable);
                    scope.Complete();
                }

                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("饿了么外卖账单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }

    
        #endregion
        #region 外卖订单
        /// <summary>
        /// 美团外卖销售订单新增无存储过程
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orderList"></param>
        /// <returns></returns>
        public ResponseInfo AddMTTakeAwayOrderForCXJ(Context ctx, List<TakeAwayOrder> orderList)
        {
            // Inserts MT orders from TakeAwayOrder input directly into the order and order-entry
            // tables, with sequence ids, "MTDN" bill numbers and one entry per item.
            ResponseInfo info = new ResponseInfo();
            try
            {
                //获取ID
                var dbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
                // One header id per order and one entry id per item across all orders; orderIds[i]
                // and entryIds[j] are consumed in the same order the loops visit them.
                var orderIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_MTTakeAwayOrder", orderList.Count).ToList();
                var entryIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_MTTakeAwayOrderEntry", orderList.Sum(p => p.items.Count)).ToList();

                // CreateOrderTable and CreateOrderEntryTable are shared by all four direct
                // order-insert methods; only the table name changes between MT and ELM.
                DataTable billTable = CreateOrderTable("T_TALNOVEL_MTTakeAwayOrder");
                DataTable entryTable = CreateOrderEntryTable("T_TALNOVEL_MTTakeAwayOrderEntry");

                #region 处理数据
                var curTime = TimeServiceHelper.GetUserDateTime(ctx);
                long userId = ctx.UserId;
                int i = 0;
                int j = 0;
                foreach (var item in orderList)
                {
                    DataRow order = billTable.NewRow();
                    order["FID"] = orderIds[i];
                    order["FFormId"] = "JALMEREN_MTTakeAwayOrder".ToString();
                    // Order bill numbers are padded to 16 digits, so id 12345 gives "MTDN"
                    // followed by eleven zeros and "12345".
                    order["FBILLNO"] = GetBillNO(orderIds[i],"MTDN",16);
                    order["FBILLTYPEID"] = "5c1a3d06fe8639";
                    order["FORGID"] = item.FOrgID;
                    order["FTAKEOUTCHANNEL"] = "5b50005e224e49";
                    order["FSETTLETYPE"] = 80005;
                    order["FDOCUMENTSTATUS"] = "C";
                    order["FCREATORID"] = userId;
                    order["FCREATEDATE"] = curTime;
                    order["FAPPROVERID"] = userId;
                    order["FAPPROVEDATE"] = curTime;
                    order["FORDERNO"] = item.outorderid;
                    // The cash number is written as an empty string instead of the incoming
                    // cashoid used by the metadata-based order method.
                    order["FCASHNO"] = "";
                    order["FORDERSTATUS"] = "已完成";
                    order["FORDERTIME"] = Convert.ToDateTime(item.createtime);
                    order["FTOTALAMOUNT"] = item.totalprice;
                    // Settle amount is end price minus refund, the same rule as in
                    // AddMTTakeAwayOrder.
                    order["FSETTLEAMOUNT"] = item.end_price - item.refund_price;
                    order["FDINNERNUMBER"] = item.dinners_number;
                    order["FCONTACT"] = item.contact;
                    order["FADDRESS"] = item.address;
                    order["FDishTotalAmount"] = item.dish_total_price;
                    order["FShopAmount"] = item.shop_rate;
                    order["FPlatFormAmount"] = item.platform_rate;
                    order["FPlatFormServiceAmount"] = item.service_money;
                    order["FRefundAmount"] = item.refund_price;
                    order["FCustomerAmount"] = item.customerprice;
                    //处理分录
                    foreach (var m in item.items)
                    {
                        DataRow entry = entryTable.NewRow();
                        entry["FEntryID"] = entryIds[j];
                        entry["FID"] = orderIds[i];
                        entry["FFOODNO"] = m.itemid;
                        entry["FFOODNAME"] = m.itemname;
                        entry["FPRICE"] = m.price;
                        entry["FQTY"] = m.itemcount;
                        // Line amount is price times count; for 3 items at 8.5 it is 25.5.
                        entry["FAMOUNT"] = m.price * m.itemcount;
                        // Items in this input carry no discount figure, so the discount column is
                        // set to 0 instead of being left DBNull.
                        entry["FDISCOUNTAMOUNT"] = 0;
                        entry["FSeq"] = j + 1;
                        entryTable.Rows.Add(entry);
                        j++;
                    }
                    billTable.Rows.Add(order);
                    i++;
                }
                #endregion

                //保存
                using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    // Headers first, then entries, inside one transaction scope that commits only
                    // when Complete runs.
                    SaveData(ctx, billTable, entryTable);
                    scope.Complete();
                }

                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("美团外卖订单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }

        /// <summary>
        /// 美团外卖销售订单新增无存储过程（含套餐子项）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orderList"></param>
        /// <returns></returns>
        public ResponseInfo AddMTTakeAwayOrderForZL(Context ctx, List<TakeoutOrder> orderList)
        {
            // Inserts MT orders from TakeoutOrder input, flattening set meals: a food item without
            // sub items becomes one entry row, while a food item with sub items is replaced by one
            // row per sub item and gets no row of its own.
            ResponseInfo info = new ResponseInfo();
            try
            {
                //获取ID
                var dbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
                var orderIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_MTTakeAwayOrder", orderList.Count).ToList();
                // The entry-id count comes from GetFoodDetailCount, which applies the same
                // flattening rule as the loop below, so entryIds[j] never runs past the reserved
                // ids.
                var entryIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_MTTakeAwayOrderEntry", GetFoodDetailCount(orderList)).ToList();

                DataTable billTable = CreateOrderTable("T_TALNOVEL_MTTakeAwayOrder");
                DataTable entryTable = CreateOrderEntryTable("T_TALNOVEL_MTTakeAwayOrderEntry");

                #region 处理数据
                var curTime = TimeServiceHelper.GetUserDateTime(ctx);
                long userId = ctx.UserId;
                int i = 0;
                int j = 0;
                foreach (var item in orderList)
                {
                    DataRow order = billTable.NewRow();
                    order["FID"] = orderIds[i];
                    order["FFormId"] = "JALMEREN_MTTakeAwayOrder".ToString();
                    // This variant uses the "MTDD" prefix with 16-digit padding, unlike ForCXJ's
                    // "MTDN".
                    order["FBILLNO"] = GetBillNO(orderIds[i],"MTDD",16);
                    order["FBILLTYPEID"] = "5c1a3d06fe8639";
                    order["FORGID"] = item.FOrgID;
                    order["FTAKEOUTCHANNEL"] = "5b50005e224e49";
                    order["FSETTLETYPE"] = 80005;
                    order["FDOCUMENTSTATUS"] = "C";
                    order["FCREATORID"] = userId;
                    order["FCREATEDATE"] = curTime;
                    order["FAPPROVERID"] = userId;
                    order["FAPPROVEDATE"] = curTime;
                    // Header values come from the TakeoutOrder shape: orderId, orderstatus,
                    // orderTime, orderAmount as total, payAmount as settle amount, and PersonNum
                    // as diner count.
                    order["FORDERNO"] = item.orderId;
                    order["FCASHNO"] = "";
                    order["FORDERSTATUS"] = item.orderstatus;
                    order["FORDERTIME"] = Convert.ToDateTime(item.orderTime);
                    order["FTOTALAMOUNT"] = item.orderAmount;
                    order["FSETTLEAMOUNT"] = item.payAmount;
                    order["FDINNERNUMBER"] = item.PersonNum;
                    // Contact, address and the breakdown amounts are not in this input, so they
                    // are written as empty strings and zeros.
                    order["FCONTACT"] = "";
                    order["FADDRESS"] = "";
                    order["FDishTotalAmount"] = 0;
                    order["FShopAmount"] = 0;
                    order["FPlatFormAmount"] = 0;
                    order["FPlatFormServiceAmount"] = 0;
                    order["FRefundAmount"] = 0;
                    order["FCustomerAmount"] = 0;
                    //处理分录
                    foreach (var m in item.foodInfo)
                    {
                        // A null or empty sub-item list both mean a plain dish, which produces
                        // exactly one entry row.
                        if (m.resTakeOutOrderSubItemList == null || m.resTakeOutOrderSubItemList.Count == 0)
                        {
                            DataRow entry = entryTable.NewRow();
                            entry["FEntryID"] = entryIds[j];
                            entry["FID"] = orderIds[i];
                            entry["FFOODNO"] = m.productCode;
                            entry["FFOODNAME"] = m.orderItemName;
                            entry["FPRICE"] = m.unitPrice;
                            entry["FQTY"] = m.qty;
                            entry["FAMOUNT"] = m.amount;
                            // For plain dishes the discount column takes netUnitPrice and the
                            // amount column takes the item's own amount rather than a computed
                            // product.
                            entry["FDISCOUNTAMOUNT"] = m.netUnitPrice;
                            entry["FSeq"] = j + 1;
                            entryTable.Rows.Add(entry);
                            j++;
                        }
                        else
                        {
                            // For a set meal only the sub items are written; with 4 sub items the
                            // meal adds 4 rows and consumes 4 entry ids.
                            foreach (var sub in m.resTakeOutOrderSubItemList)
                            {
                                DataRow entry = entryTable.NewRow();
                                entry["FEntryID"] = entryIds[j];
                                entry["FID"] = orderIds[i];
                                entry["FFOODNO"] = sub.productCode;

                                entry["FFOODNAME"] = sub.orderSubItemName;
                                entry["FPRICE"] = sub.unitPrice;
                                entry["FQTY"] = sub.qty;
                                // Sub-item rows store payAmount in both the amount and the
                                // discount columns.
                                entry["FAMOUNT"] = sub.payAmount;
                                entry["FDISCOUNTAMOUNT"] = sub.payAmount;
                                entry["FSeq"] = j + 1;
                                entryTable.Rows.Add(entry);
                                j++;
                            }
                        }
                    }
                    billTable.Rows.Add(order);
                    i++;
                }

                #endregion


                //保存
                using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    // The flattened rows and their headers are committed together or not at all.
                    SaveData(ctx, billTable, entryTable);
                    scope.Complete();
                }



                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("美团外卖订单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }
        /// <summary>
        /// 饿了么外卖销售订单新增无存储过程
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orderList"></param>
        /// <returns></returns>
        public ResponseInfo AddELMTakeAwayOrderForCXJ(Context ctx, List<TakeAwayOrder> orderList)
        {
            // The ELM counterpart of AddMTTakeAwayOrderForCXJ, writing ELM order tables with
            // "ELDN" bill numbers and ELM channel, bill-type and settle-type ids.
            ResponseInfo info = new ResponseInfo();
            try
            {
                //获取ID
                var dbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
                var orderIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_ELMTakeAwayOrder", orderList.Count).ToList();
                // Entry ids are reserved for the total number of items across all orders; a null
                // items list throws here, before any rows are built.
                var entryIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_ELMTakeAwayOrderEntry", orderList.Sum(p => p.items.Count)).ToList();

                DataTable billTable = CreateOrderTable("T_TALNOVEL_ELMTakeAwayOrder");
                DataTable entryTable = CreateOrderEntryTable("T_TALNOVEL_ELMTakeAwayOrderEntry");

                #region 处理数据
                var curTime = TimeServiceHelper.GetUserDateTime(ctx);
                long userId = ctx.UserId;
                int i = 0;
                int j = 0;
                foreach (var item in orderList)
                {
                    DataRow order = billTable.NewRow();
                    order["FID"] = orderIds[i];
                    order["FFormId"] = "JALMEREN_ELMTakeAwayOrder".ToString();
                    // "ELDN" plus the id padded to 16 digits forms the bill number.
                    order["FBILLNO"] = GetBillNO(orderIds[i],"ELDN",16);
                    order["FBILLTYPEID"] = "5c260aa9af181a";
                    order["FORGID"] = item.FOrgID;
                    order["FTAKEOUTCHANNEL"] = "5b500033224e47";
                    order["FSETTLETYPE"] = 80006;
                    order["FDOCUMENTSTATUS"] = "C";
                    order["FCREATORID"] = userId;
                    order["FCREATEDATE"] = curTime;
                    order["FAPPROVERID"] = userId;
                    order["FAPPROVEDATE"] = curTime;
                    order["FORDERNO"] = item.outorderid;
                    order["FCASHNO"] = "";
                    order["FORDERSTATUS"] = "已完成";
                    order["FORDERTIME"] = Convert.ToDateTime(item.createtime);
                    order["FTOTALAMOUNT"] = item.totalprice;
                    // In this direct-insert ELM method the settle amount does subtract
                    // refund_price, unlike AddELMTakeAwayOrder.
                    order["FSETTLEAMOUNT"] = item.end_price - item.refund_price;
                    order["FDINNERNUMBER"] = item.dinners_number;
                    order["FCONTACT"] = item.contact;
                    order["FADDRESS"] = item.address;
                    order["FDishTotalAmount"] = item.dish_total_price;
                    order["FShopAmount"] = item.shop_rate;
                    order["FPlatFormAmount"] = item.platform_rate;
                    order["FPlatFormServiceAmount"] = item.service_money;
                    order["FRefundAmount"] = item.refund_price;
                    order["FCustomerAmount"] = item.customerprice;
                    //处理分录
                    foreach (var m in item.items)
                    {
                        DataRow entry = entryTable.NewRow();
                        entry["FEntryID"] = entryIds[j];
                        entry["FID"] = orderIds[i];
                        entry["FFOODNO"] = m.itemid;
                        entry["FFOODNAME"] = m.itemname;
                        entry["FPRICE"] = m.price;
                        entry["FQTY"] = m.itemcount;
                        // Line amount is computed as price times count, and the discount column is
                        // forced to 0.
                        entry["FAMOUNT"] = m.price * m.itemcount;
                        entry["FDISCOUNTAMOUNT"] = 0;
                        entry["FSeq"] = j + 1;
                        entryTable.Rows.Add(entry);
                        j++;
                    }
                    billTable.Rows.Add(order);
                    i++;
                }

                #endregion


                //保存
                using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    SaveData(ctx, billTable, entryTable);
                    scope.Complete();
                }

          

                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("饿了么外卖订单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }

        /// <summary>
        /// 饿了么外卖销售订单新增无存储过程（含套餐子项）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orderList"></param>
        /// <returns></returns>
        public ResponseInfo AddELMTakeAwayOrderForZL(Context ctx, List<TakeoutOrder> orderList)
        {
            // The ELM counterpart of AddMTTakeAwayOrderForZL: the same set-meal flattening rule,
            // "ELDD" bill numbers, and ELM channel, bill-type and settle-type ids.
            ResponseInfo info = new ResponseInfo();
            try
            {
                //获取ID
                var dbService = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
                var orderIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_ELMTakeAwayOrder", orderList.Count).ToList();
                // GetFoodDetailCount gives the exact number of rows the flattening loop creates,
                // keeping entryIds in step with j.
                var entryIds = dbService.GetSequenceInt64(ctx, "T_TALNOVEL_ELMTakeAwayOrderEntry", GetFoodDetailCount(orderList)).ToList();

                DataTable billTable = CreateOrderTable("T_TALNOVEL_ELMTakeAwayOrder");
                DataTable entryTable = CreateOrderEntryTable("T_TALNOVEL_ELMTakeAwayOrderEntry");

                #region 处理数据
                var curTime = TimeServiceHelper.GetUserDateTime(ctx);
                long userId = ctx.UserId;
                int i = 0;
                int j = 0;
                foreach (var item in orderList)
                {
                    DataRow order = billTable.NewRow();
                    order["FID"] = orderIds[i];
                    order["FFormId"] = "JALMEREN_ELMTakeAwayOrder".ToString();
                    // "ELDD" plus the id padded to 16 digits forms the bill number.
                    order["FBILLNO"] = GetBillNO(orderIds[i], "ELDD", 16);
                    order["FBILLTYPEID"] = "5c260aa9af181a";
                    order["FORGID"] = item.FOrgID;
                    order["FTAKEOUTCHANNEL"] = "5b500033224e47";
                    order["FSETTLETYPE"] = 80006;
                    order["FDOCUMENTSTATUS"] = "C";
                    order["FCREATORID"] = userId;
                    order["FCREATEDATE"] = curTime;
                    order["FAPPROVERID"] = userId;
                    order["FAPPROVEDATE"] = curTime;
                    order["FORDERNO"] = item.orderId;
                    order["FCASHNO"] = "";
                    order["FORDERSTATUS"] = item.orderstatus;
                    order["FORDERTIME"] = Convert.ToDateTime(item.orderTime);
                    order["FTOTALAMOUNT"] = item.orderAmount;
                    order["FSETTLEAMOUNT"] = item.payAmount;
                    order["FDINNERNUMBER"] = item.PersonNum;
                    order["FCONTACT"] = "";
                    order["FADDRESS"] = "";
                    order["FDishTotalAmount"] = 0;
                    order["FShopAmount"] = 0;
                    order["FPlatFormAmount"] = 0;
                    order["FPlatFormServiceAmount"] = 0;
                    order["FRefundAmount"] = 0;
                    order["FCustomerAmount"] = 0;
                    //处理分录
                    foreach (var m in item.foodInfo)
                    {
                        // Null or empty sub-item lists give one row for the dish itself; otherwise
                        // only the sub items are written.
                        if (m.resTakeOutOrderSubItemList == null || m.resTakeOutOrderSubItemList.Count == 0)
                        {
                            DataRow entry = entryTable.NewRow();
                            entry["FEntryID"] = entryIds[j];
                            entry["FID"] = orderIds[i];
                            entry["FFOODNO"] = m.productCode;
                            entry["FFOODNAME"] = m.orderItemName;
                            entry["FPRICE"] = m.unitPrice;
                            entry["FQTY"] = m.qty;
                            entry["FAMOUNT"] = m.amount;
                            entry["FDISCOUNTAMOUNT"] = m.netUnitPrice;
                            entry["FSeq"] = j + 1;
                            entryTable.Rows.Add(entry);
                            j++;
                        }
                        else
                        {
                            // Each sub item takes its own entry id, and all of them use the
                            // current order's id as FID.
                            foreach (var sub in m.resTakeOutOrderSubItemList)
                            {
                                DataRow entry = entryTable.NewRow();
                                entry["FEntryID"] = entryIds[j];
                                entry["FID"] = orderIds[i];
                                entry["FFOODNO"] = sub.productCode;

                                entry["FFOODNAME"] = sub.orderSubItemName;
                                entry["FPRICE"] = sub.unitPrice;
                                entry["FQTY"] = sub.qty;
                                entry["FAMOUNT"] = sub.payAmount;
                                entry["FDISCOUNTAMOUNT"] = sub.payAmount;
                                entry["FSeq"] = j + 1;
                                entryTable.Rows.Add(entry);
                                j++;
                            }
                        }
                    }
                    billTable.Rows.Add(order);
                    i++;
                }

                #endregion


                //保存
                using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    SaveData(ctx, billTable, entryTable);
                    scope.Complete();
                }



                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("饿了么外卖订单新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }

        #endregion
        #endregion

        #region 成门店外卖入账关联

        /// <summary>
        /// Saves one summary record whose entries hold, per organization row of orderList, the MT
        /// amount, the ELM amount and their sum. The header date, checkout date and name all come
        /// from the first row's FDate, so an empty orderList throws and returns Result false.
        /// </summary>
        public ResponseInfo AddTakeoutRecorded(Context ctx,DynamicObjectCollection orderList)
        {
            ResponseInfo info = new ResponseInfo();

            try
            {
                var recordDataObj = (FormMetadata)MetaDataServiceHelper.Load(ctx, "JALMEREN_TakeoutRecorded");
                var bizInfo = recordDataObj.BusinessInfo;
                List<DynamicObject> dataObjs = new List<DynamicObject>();
                DynamicObject newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                DynamicObjectCollection dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                // A single generated number is requested because the whole collection becomes one
                // record.
                var billNo = common.GetBillNo(ctx, "JALMEREN_TakeoutRecorded", 1);
                // The header object built above is replaced here, so the entries are added to this
                // second object's FEntity collection.
                newDataObj = new DynamicObject(bizInfo.GetDynamicObjectType());
                dyCol = newDataObj["FEntity"] as DynamicObjectCollection;
                // This form stores the generated number in Number, not BILLNO as the bill forms
                // do.
                newDataObj["Number"] = billNo[0].BillNo;
                // The "yyy" pattern prints the year with at least three digits, so a four-digit
                // year prints in full, followed by two-digit month and day before the fixed
                // suffix.
                newDataObj["Name"] = string.Format("{0}入账信息", Convert.ToDateTime(orderList[0]["FDate"]).ToString("yyyMMdd"));
                newDataObj["FDate"] = Convert.ToDateTime(orderList[0]["FDate"]);
                newDataObj["FCheckoutDate"] = Convert.ToDateTime(orderList[0]["FDate"]);
                newDataObj["DocumentStatus"] = "C";
                // Besides the document status, this form also gets a forbid status, written as
                // "A".
                newDataObj["ForbidStatus"] = "A";
                newDataObj["CREATORID_id"] = ctx.UserId;
                newDataObj["CREATEDATE"] = DateTime.Now;
                newDataObj["FApproverId_id"] = ctx.UserId;
                newDataObj["FApproveDate"] = DateTime.Now;
                int seq = 1;
                // Every row of the collection becomes one entry; rows are expected to expose
                // FOrgID, FMTAmount and FELMAmount columns.
                foreach (var item in orderList)
                {
                    DynamicObject entryNewdyObj = new DynamicObject(dyCol.DynamicCollectionItemPropertyType);
                    // The organization id is converted with Convert.ToInt32; a null value converts
                    // to 0.
                    entryNewdyObj["FOrgId_Id"] = Convert.ToInt32(item["FOrgID"]);
                    entryNewdyObj["FMTAmount"] = Convert.ToDecimal(item["FMTAmount"]);
                    entryNewdyObj["FELMAmount"] = Convert.ToDecimal(item["FELMAmount"]);
                    // The total is computed here rather than read from the row, for example 30.5 +
                    // 20 = 50.5.
                    entryNewdyObj["FTotalAmount"] = Convert.ToDecimal(item["FMTAmount"]) + Convert.ToDecimal(item["FELMAmount"]);
                    entryNewdyObj["Seq"] = seq;
                    dyCol.Add(entryNewdyObj);
                    seq++;
                }
                dataObjs.Add(newDataObj);
                // Save runs once for the single header and all its entries.
                BusinessDataServiceHelper.Save(ctx, dataObjs.ToArray());
                info.Result = true;
                return info;
            }
            catch (Exception ex)
            {
                Logger.Error("成门店外卖入账信息新增", ex.Message);
                info.Result = false;
                info.ReturnValue = ex.Message;
                return info;
            }
        }


        #endregion

        #region 私有方法

        //创建账单头实体
        private DataTable CreateBillTable(string tableName)
        {
            
            // Builds the column layout shared by the MT and ELM bill header tables; every header
            // row written by AddMTTakeAwayBillNew and AddELMTakeAwayBillNew must fit these columns
            // and types.
            DataTable dt = new DataTable(tableName);
            DataColumn FID = new DataColumn("FID", typeof(long));
            DataColumn FFormId = new DataColumn("FFormId", typeof(string));
            DataColumn FBILLNO = new DataColumn("FBILLNO", typeof(string));
            // Callers write "FBILLTYPEID", "FORGID" and similar upper-case names; DataRow lookups
            // ignore case when the name is unique, so these mixed-case columns still match.
            DataColumn FBillTypeID = new DataColumn("FBillTypeID", typeof(string));
            DataColumn FDate = new DataColumn("FDate", typeof(DateTime));

            DataColumn FORGID = new DataColumn("FORGID", typeof(long));
            DataColumn FTakeoutchannel = new DataColumn("FTakeoutchannel", typeof(string));
            // The settle type is an int column, matching the numeric settle-type values the
            // callers assign.
            DataColumn FSettleType = new DataColumn("FSettleType", typeof(int));
            DataColumn FShopDay = new DataColumn("FShopDay", typeof(DateTime));

            // Document status is a char column; the callers' one-letter strings such as "C" are
            // converted into it when the row value is set.
            DataColumn FDOCUMENTSTATUS = new DataColumn("FDOCUMENTSTATUS", typeof(char));
            DataColumn FCREATEDATE = new DataColumn("FCREATEDATE", typeof(DateTime));
            DataColumn FAPPROVEDATE = new DataColumn("FAPPROVEDATE", typeof(DateTime));
            DataColumn FCREATORID = new DataColumn("FCREATORID", typeof(long));
            DataColumn FAPPROVERID = new DataColumn("FAPPROVERID", typeof(long));

            // Columns are added in declaration order; any column left unset in a row goes to the
            // database as DBNull.
            dt.Columns.Add(FID);
            dt.Columns.Add(FFormId);
            dt.Columns.Add(FBILLNO);
            dt.Columns.Add(FBillTypeID);
            dt.Columns.Add(FDate);
            dt.Columns.Add(FORGID);
            dt.Columns.Add(FTakeoutchannel);
            dt.Columns.Add(FSettleType);
            dt.Columns.Add(FShopDay);
            dt.Columns.Add(FDOCUMENTSTATUS);
            dt.Columns.Add(FCREATEDATE);
            dt.Columns.Add(FAPPROVEDATE);
            dt.Columns.Add(FCREATORID);
            dt.Columns.Add(FAPPROVERID);
            return dt;
        }

        //美团账单分录实体
        private DataTable CreateMTBillEntryTable(string tableName)
        {

            // Builds the MT bill entry layout used by AddMTTakeAwayBillNew; money fields and the
            // rate are decimal, because the caller stores them after dividing by 100.
            DataTable dt = new DataTable(tableName);
            DataColumn FEntryID = new DataColumn("FEntryID", typeof(long));
            DataColumn FId = new DataColumn("FId", typeof(long));
            DataColumn FOrderNo = new DataColumn("FOrderNo", typeof(string));
            DataColumn FOrderTime = new DataColumn("FOrderTime", typeof(DateTime));
            // FRefundTime is the column the caller leaves DBNull when the incoming refund time is
            // blank.
            DataColumn FRefundTime = new DataColumn("FRefundTime", typeof(DateTime));
            DataColumn FBusinessType = new DataColumn("FBusinessType", typeof(string));

            DataColumn FFinishTime = new DataColumn("FFinishTime", typeof(DateTime));
            DataColumn FOrderStatus = new DataColumn("FOrderStatus", typeof(string));
            DataColumn FSettleStatus = new DataColumn("FSettleStatus", typeof(string));
            DataColumn FBillDate = new DataColumn("FBillDate", typeof(DateTime));
            DataColumn FBillPeriod = new DataColumn("FBillPeriod", typeof(string));

            DataColumn FBusinessReceivable = new DataColumn("FBusinessReceivable", typeof(decimal));
            DataColumn FTotalAmount = new DataColumn("FTotalAmount", typeof(decimal));
            DataColumn FBusinessActiveAmount = new DataColumn("FBusinessActiveAmount", typeof(decimal));
            DataColumn FMTActiveAmount = new DataColumn("FMTActiveAmount", typeof(decimal));
            DataColumn FPlatServiceAmount = new DataColumn("FPlatServiceAmount", typeof(decimal));

            DataColumn FOnlinePayAmount = new DataColumn("FOnlinePayAmount", typeof(decimal));
            // The local variable is named Rate, but the column name is FRate, and the name is what
            // row access uses.
            DataColumn Rate = new DataColumn("FRate", typeof(decimal));
            DataColumn FUnderLinePayAmount = new DataColumn("FUnderLinePayAmount", typeof(decimal));
            DataColumn FDeliveryAmount = new DataColumn("FDeliveryAmount", typeof(decimal));
            DataColumn FMinAmount = new DataColumn("FMinAmount", typeof(decimal));
                        
            DataColumn FDiscountAmount = new DataColumn("FDiscountAmount", typeof(decimal));
            // FSeq is an int column that the caller fills with the batch-wide counter j + 1.
            DataColumn FSeq = new DataColumn("FSeq", typeof(int));

            // The column set must cover every name the caller writes, because setting a value for
            // a missing column throws.
            dt.Columns.Add(FEntryID);
            dt.Columns.Add(FId);
            dt.Columns.Add(FOrderNo);           
            dt.Columns.Add(FOrderTime);
            dt.Columns.Add(FRefundTime);
            dt.Columns.Add(FBusinessType);

            dt.Columns.Add(FFinishTime);            
            dt.Columns.Add(FOrderStatus);
            dt.Columns.Add(FSettleStatus);
            dt.Columns.Add(FBillDate);
            dt.Columns.Add(FBillPeriod);

            dt.Columns.Add(FBusinessReceivable);
            dt.Columns.Add(FTotalAmount);
            dt.Columns.Add(FBusinessActiveAmount);
            dt.Columns.Add(FMTActiveAmount);
            dt.Columns.Add(FPlatServiceAmount);

            dt.Columns.Add(FOnlinePayAmount);
            dt.Columns.Add(Rate);
            dt.Columns.Add(FUnderLinePayAmount);
            dt.Columns.Add(FDeliveryAmount);
            dt.Columns.Add(FMinAmount);

            dt.Columns.Add(FDiscountAmount);
            dt.Columns.Add(FSeq);
            return dt;
        }

        //饿了么账单分录实体
        private DataTable CreateELMBillEntryTable(string tableName)
        {

            // Builds the ELM bill entry layout used by AddELMTakeAwayBillNew, mixing long,
            // DateTime, string and decimal columns to match the fields copied from ELM entries.
            DataTable dt = new DataTable(tableName);
            DataColumn FEntryID = new DataColumn("FEntryID", typeof(long));
            DataColumn FId = new DataColumn("FId", typeof(long));
            // The shop id is a long column, so non-numeric shopId values fail when the row value
            // is set.
            DataColumn FShopID = new DataColumn("FShopID", typeof(long));
            DataColumn FOrderTime = new DataColumn("FOrderTime", typeof(DateTime));
            DataColumn FBillDate = new DataColumn("FBillDate", typeof(DateTime));

            DataColumn FCheckoutDate = new DataColumn("FCheckoutDate", typeof(DateTime));
            DataColumn FOrderType = new DataColumn("FOrderType", typeof(string));
            DataColumn FRefundType = new DataColumn("FRefundType", typeof(string));
            DataColumn FEngineRule = new DataColumn("FEngineRule", typeof(string));
            // The order sequence is a 64-bit column fed from daySn.
            DataColumn FOrderSeq = new DataColumn("FOrderSeq", typeof(Int64));

            DataColumn FOrderNo = new DataColumn("FOrderNo", typeof(string));
            // FTotalAmount is part of the layout, but AddELMTakeAwayBillNew never sets it, so it
            // stays DBNull.
            DataColumn FTotalAmount = new DataColumn("FTotalAmount", typeof(decimal));
            DataColumn FSettlementAmount = new DataColumn("FSettlementAmount", typeof(decimal));
            DataColumn FFoodPrice = new DataColumn("FFoodPrice", typeof(decimal));
            DataColumn FLunchboxAmount = new DataColumn("FLunchboxAmount", typeof(decimal));
            DataColumn FActiveAmount = new DataColumn("FActiveAmount", typeof(decimal));

            DataColumn FELMActiveAmount = new DataColumn("FELMActiveAmount", typeof(decimal));
            DataColumn FGetDeliveryAmount = new DataColumn("FGetDeliveryAmount", typeof(decimal));
            DataColumn FServiceAmount = new DataColumn("FServiceAmount", typeof(decimal));
            DataColumn FDeliverMode = new DataColumn("FDeliverMode", typeof(string));
            DataColumn FGiftAmount = new DataColumn("FGiftAmount", typeof(decimal));

            DataColumn FNote = new DataColumn("FNote", typeof(string));
            DataColumn FOrderId = new DataColumn("FOrderId", typeof(string));
            DataColumn FFinishTime = new DataColumn("FFinishTime", typeof(DateTime));
            DataColumn FCouponAmount = new DataColumn("FCouponAmount", typeof(decimal));
            DataColumn FPayDeliveryAmount = new DataColumn("FPayDeliveryAmount", typeof(decimal));

            DataColumn FDeliveryAmount = new DataColumn("FDeliveryAmount", typeof(decimal));
            DataColumn FCallListDeliveryAmount = new DataColumn("FCallListDeliveryAmount", typeof(decimal));
            DataColumn FCallListTipAmount = new DataColumn("FCallListTipAmount", typeof(decimal));
            DataColumn FRate = new DataColumn("FRate", typeof(decimal));
            DataColumn FMinAmount = new DataColumn("FMinAmount", typeof(decimal));

            DataColumn FPayForCancelRate = new DataColumn("FPayForCancelRate", typeof(decimal));
            DataColumn FReturnBillAmount = new DataColumn("FReturnBillAmount", typeof(decimal));
            DataColumn FPayForCancelCallListAmount = new DataColumn("FPayForCancelCallListAmount", typeof(decimal));
            DataColumn FELMCouponAmount = new DataColumn("FELMCouponAmount", typeof(decimal));
            DataColumn FSeq = new DataColumn("FSeq", typeof(int));

            // Every column is added here, including FTotalAmount, so each one goes into the bulk
            // insert.
            dt.Columns.Add(FEntryID);
            dt.Columns.Add(FId);
            dt.Columns.Add(FShopID);
            dt.Columns.Add(FOrderTime);
            dt.Columns.Add(FBillDate);
            dt.Columns.Add(FCheckoutDate);

            dt.Columns.Add(FOrderType);
            dt.Columns.Add(FRefundType);
            dt.Columns.Add(FEngineRule);
            dt.Columns.Add(FOrderSeq);
            dt.Columns.Add(FOrderNo);
            dt.Columns.Add(FTotalAmount);
            dt.Columns.Add(FSettlementAmount);
            dt.Columns.Add(FFoodPrice);
            dt.Columns.Add(FLunchboxAmount);
            dt.Columns.Add(FActiveAmount);

            dt.Columns.Add(FELMActiveAmount);
            dt.Columns.Add(FGetDeliveryAmount);
            dt.Columns.Add(FServiceAmount);
            dt.Columns.Add(FDeliverMode);
            dt.Columns.Add(FGiftAmount);

            dt.Columns.Add(FNote);
            dt.Columns.Add(FOrderId);
            dt.Columns.Add(FFinishTime);
            dt.Columns.Add(FCouponAmount);
            dt.Columns.Add(FPayDeliveryAmount);

            dt.Columns.Add(FDeliveryAmount);
            dt.Columns.Add(FCallListDeliveryAmount);
            dt.Columns.Add(FCallListTipAmount);
            dt.Columns.Add(FRate);
            dt.Columns.Add(FMinAmount);

            dt.Columns.Add(FPayForCancelRate);
            dt.Columns.Add(FReturnBillAmount);
            dt.Columns.Add(FPayForCancelCallListAmount);
            dt.Columns.Add(FELMCouponAmount);
            dt.Columns.Add(FSeq);

            return dt;
        }

        //单头
        private DataTable CreateOrderTable(string tableName)
        {
            // Builds the order header layout shared by both MT and ELM order tables; all four
            // direct order-insert methods fill every column, writing empty strings or zeros where
            // their input has no value.
            DataTable dt = new DataTable(tableName);
            DataColumn FID = new DataColumn("FID", typeof(long));
            DataColumn FFormId = new DataColumn("FFormId", typeof(string));
            DataColumn FBILLNO = new DataColumn("FBILLNO", typeof(string));
            DataColumn FBILLTYPEID = new DataColumn("FBILLTYPEID", typeof(string));            
            DataColumn FORGID = new DataColumn("FORGID", typeof(long));

            DataColumn FTAKEOUTCHANNEL = new DataColumn("FTAKEOUTCHANNEL", typeof(string));
            DataColumn FSETTLETYPE = new DataColumn("FSETTLETYPE", typeof(int));
            // A char column, like in the bill header, receives the one-letter status string.
            DataColumn FDOCUMENTSTATUS = new DataColumn("FDOCUMENTSTATUS", typeof(char));
            DataColumn FCREATEDATE = new DataColumn("FCREATEDATE", typeof(DateTime));
            DataColumn FAPPROVEDATE = new DataColumn("FAPPROVEDATE", typeof(DateTime));

            DataColumn FCREATORID = new DataColumn("FCREATORID", typeof(long));
            DataColumn FAPPROVERID = new DataColumn("FAPPROVERID", typeof(long));
            DataColumn FORDERNO = new DataColumn("FORDERNO", typeof(string));
            DataColumn FCASHNO = new DataColumn("FCASHNO", typeof(string));
            DataColumn FORDERSTATUS = new DataColumn("FORDERSTATUS", typeof(string));
            DataColumn FORDERTIME = new DataColumn("FORDERTIME", typeof(DateTime));

            DataColumn FTOTALAMOUNT = new DataColumn("FTOTALAMOUNT", typeof(decimal));
            DataColumn FSETTLEAMOUNT = new DataColumn("FSETTLEAMOUNT", typeof(decimal));
            // The diner count is Int32, so the incoming dinners_number or PersonNum must convert
            // to a 32-bit integer.
            DataColumn FDINNERNUMBER = new DataColumn("FDINNERNUMBER", typeof(Int32));
            DataColumn FCONTACT = new DataColumn("FCONTACT", typeof(string));
            DataColumn FADDRESS = new DataColumn("FADDRESS", typeof(string));



            DataColumn FDishTotalAmount = new DataColumn("FDishTotalAmount", typeof(decimal));
            DataColumn FShopAmount = new DataColumn("FShopAmount", typeof(decimal));
            DataColumn FPlatFormAmount = new DataColumn("FPlatFormAmount", typeof(decimal));
            DataColumn FPlatFormServiceAmount = new DataColumn("FPlatFormServiceAmount", typeof(decimal));
            DataColumn FRefundAmount = new DataColumn("FRefundAmount", typeof(decimal));

            DataColumn FCustomerAmount = new DataColumn("FCustomerAmount", typeof(decimal));
           
       
            // Column order follows the declarations; database matching is by column name, as the
            // callers set values by name.
            dt.Columns.Add(FID);
            dt.Columns.Add(FFormId);
            dt.Columns.Add(FBILLNO);
            dt.Columns.Add(FBILLTYPEID);           
            dt.Columns.Add(FORGID);
           
            dt.Columns.Add(FTAKEOUTCHANNEL);
            dt.Columns.Add(FSETTLETYPE);
            dt.Columns.Add(FDOCUMENTSTATUS);
            dt.Columns.Add(FCREATEDATE);
            dt.Columns.Add(FAPPROVEDATE);

            dt.Columns.Add(FCREATORID);
            dt.Columns.Add(FAPPROVERID);
            dt.Columns.Add(FORDERNO);
            dt.Columns.Add(FCASHNO);
            dt.Columns.Add(FORDERSTATUS);
            dt.Columns.Add(FORDERTIME);

            dt.Columns.Add(FTOTALAMOUNT);
            dt.Columns.Add(FSETTLEAMOUNT);
            dt.Columns.Add(FDINNERNUMBER);
            dt.Columns.Add(FCONTACT);
            dt.Columns.Add(FADDRESS);



            dt.Columns.Add(FDishTotalAmount);
            dt.Columns.Add(FShopAmount);
            dt.Columns.Add(FPlatFormAmount);
            dt.Columns.Add(FPlatFormServiceAmount);
            dt.Columns.Add(FRefundAmount);

            dt.Columns.Add(FCustomerAmount);
            
            return dt;
        }

        //单身
        private DataTable CreateOrderEntryTable(string tableName)
        {
            // Builds the order entry layout shared by MT and ELM order entries: ids, dish code and
            // name, price, quantity, amount, discount and sequence.
            DataTable dt = new DataTable(tableName);
            DataColumn FEntryID = new DataColumn("FEntryID", typeof(long));
            DataColumn FID = new DataColumn("FID", typeof(long));
            DataColumn FFOODNO = new DataColumn("FFOODNO", typeof(string));
            DataColumn FFOODNAME = new DataColumn("FFOODNAME", typeof(string));
            DataColumn FPRICE = new DataColumn("FPRICE", typeof(decimal));

            // Quantity is decimal rather than int, so fractional quantities keep their value.
            DataColumn FQTY = new DataColumn("FQTY", typeof(decimal));
            DataColumn FAMOUNT = new DataColumn("FAMOUNT", typeof(decimal));            
            DataColumn FDISCOUNTAMOUNT = new DataColumn("FDISCOUNTAMOUNT", typeof(decimal));
            DataColumn FSeq = new DataColumn("FSeq", typeof(int));

            // All nine columns are added here and then filled by every order-insert loop,
            // including FDISCOUNTAMOUNT.
            dt.Columns.Add(FEntryID);
            dt.Columns.Add(FID);
            dt.Columns.Add(FFOODNO);
            dt.Columns.Add(FFOODNAME);
            dt.Columns.Add(FPRICE);          
            dt.Columns.Add(FQTY);
            dt.Columns.Add(FAMOUNT);
            dt.Columns.Add(FDISCOUNTAMOUNT);
            dt.Columns.Add(FSeq);

            return dt; 
        }



        //保存方法
        private void SaveData(Context ctx, params DataTable[] dts)
        {
            // Tables are written in argument order, so passing the header table before the entry
            // table inserts headers first; each table needs its own BulkInserts call.
            foreach (var dt in dts)
            {
                // BulkInserts receives only the DataTable, so the table's name and column names,
                // set by the Create*Table helpers, are what connect it to the database.
                DBUtils.BulkInserts(ctx, dt);
            }
        }

        /// <summary>
        /// Builds a bill number from a prefix and the sequence id, padding the id with leading
        /// zeros to seqLength digits.
        /// </summary>
        private string GetBillNO(long billId, string prefix, int seqLength)
        {
            var billIdStr = billId.ToString();
            // Ids shorter than seqLength are padded and longer ones are kept whole: (12345,
            // "MTWM", 8) gives "MTWM00012345", while (123456789, "MTWM", 8) gives "MTWM123456789".
            return string.Format("{0}{1}", prefix, billIdStr.Length < seqLength ? billIdStr.PadLeft(seqLength, '0') : billIdStr);
        }

        /// <summary>
        /// Counts the entry rows the ForZL methods will create, so that exactly that many entry ids
        /// are reserved.
        /// </summary>
        private int GetFoodDetailCount(List<TakeoutOrder> orderList)
        {
            int count = 0;
            foreach(var item in orderList)
            {
                // Every food item first counts as one row.
                count += item.foodInfo.Count;
                foreach(var m in item.foodInfo)
                {
                    // Null and empty sub-item lists are treated alike, matching the check inside
                    // the ForZL loops.
                    if (m.resTakeOutOrderSubItemList != null && m.resTakeOutOrderSubItemList.Count > 0)
                    {
                        count += m.resTakeOutOrderSubItemList.Count;
                        // A set meal swaps its own row for its sub-item rows: items A (no subs), B
                        // (3 subs) and C (empty list) give 3 + 3 - 1 = 5, the same as the loop's 1
                        // + 3 + 1.
                        count -= 1;
                    }
                }
            }
            return count;

        }

        //只保留数字ID
        private string JoinIds(List<string> ids)
        {
            // Builds a comma-separated id list for SQL IN clauses, keeping only strings that parse
            // as long and keeping them in their original order.
            long id;
            // The out variable is only needed to satisfy TryParse; the kept values are the
            // original strings, so ["101","x","7"] gives "101,7".
            return string.Join(",", ids.Where(p => long.TryParse(p, out id)).ToArray());
        }

        #endregion

    }
}
