/*
 * Builds revenue-finance bookkeeping records from POS settlement data and saves them through the
 * BOS business data service. Process sends posted "add" requests to CreateBills, which
 * deserializes a list of ready-made records. CreateDataByPosApi, SupplyData and UpdateZdData
 * instead ask GetBillsFromSource to aggregate one store's business day into a single record. Every
 * path ends in AddNewBills, which takes one bill number per record, fills the header and three
 * entry collections, and saves the batch with status C. UpdateZdData first deletes the store-day's
 * existing records through RemoveInvalidBill. A static list of store IDs, guarded by a lock, stops
 * two rebuilds of the same store from overlapping within the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Kingdee.BOS;
using IxbeNo.DE.App.Core.Entry;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System.Transactions;
using IxbeNo.DE.Common;
using Kingdee.BOS.Log;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// Holds no per-instance state; the bill-number helper and the in-progress store list are
    /// static, so every instance shares the same rebuild guard.
    /// </summary>
    public class RevenueFinancialService : IxbeNo.DE.Contracts.IRevenueFinancialService
    {
        /// <summary>
        /// Shared by all instances; AddNewBills asks it for a block of bill numbers sized to the
        /// batch being saved.
        /// </summary>
        private static CommonService common = new CommonService();

        /// <summary>
        /// 财务-传输
        /// </summary>
        public IxbeNo.DE.Contracts.ResponseInfo Process(Context ctx, IxbeNo.DE.Contracts.ContactInfo contact)
        {
            // Starts as a failure, so an unmatched action or a caught exception returns Result
            // false.
            IxbeNo.DE.Contracts.ResponseInfo info = new IxbeNo.DE.Contracts.ResponseInfo { Result = false };
            try
            {
                // The action is the second slash-separated segment, e.g. "RevenueFinancial/add"
                // gives "add"; a name without a slash makes ElementAt throw, and the general catch
                // below reports it.
                string actionName = contact.ActionName.Split('/').ElementAt(1);
                // Matching is case-insensitive, so "Add" and "ADD" also reach CreateBills; any
                // other action keeps Result false with a not-found message.
                switch (actionName.ToLower())
                {
                    case "add":
                        info = this.CreateBills(ctx, contact);
                        break;
                    default:
                        info.ReturnValue = "未找到对应方法。";
                        break;
                }
            }
            catch (CustomerException ce)
            {
                // Custom errors are reported by their error code through MessageHelper, not by the
                // exception text.
                info.Result = false;
                info.ReturnValue = MessageHelper.BuildMessage(ce.errorCode, "");
            }
            catch (Exception ex)
            {
                // Any other failure, such as a malformed action name, is reported by its message
                // text.
                info.Result = false;
                info.ReturnValue = MessageHelper.BuildExceptionMessage(ex.Message);
            }

            return info;
        }

        /// <summary>
        /// POS结账触发产生营收-财务记账单
        /// </summary>
        public IxbeNo.DE.Contracts.ResponseInfo CreateDataByPosApi(Context ctx, int orgId, DateTime shopDay, string posBillIds)
        {
            DynamicObject[] newBills;
            // Defaults to failure and becomes success only when source data was found and the save
            // returned at least one object.
            IxbeNo.DE.Contracts.ResponseInfo info = new IxbeNo.DE.Contracts.ResponseInfo { Result = false, ReturnValue = "营收-财务记账单生成失败！" };
            // isSupply is false, so bills that are already recorded are not excluded; a non-blank
            // posBillIds narrows all source queries to those bill IDs.
            List<RevenueFinancial> RevenueFinancialList = GetBillsFromSource(ctx, orgId, shopDay, false, posBillIds);
            if (RevenueFinancialList.Count > 0)
            {
                newBills = AddNewBills(ctx, RevenueFinancialList, DataSourcefrom.FromPosApi);
                if (newBills != null && newBills.Count() > 0)
                {
                    info.ReturnValue = "营收-财务记账单生成成功！";
                    info.Result = true;
                }
            }
            return info;
        }

        /// <summary>
        /// 补录产生营收-财务记账单
        /// </summary>
        public DynamicObject[] SupplyData(Context ctx, int orgId, DateTime shopDay, bool isSupply)
        {
            // With isSupply true, the source queries skip POS bills whose stream ID already
            // appears on a status-C record for the same store and date, so a repeated supplement
            // picks up only the remaining bills.
            List<RevenueFinancial> RevenueFinancialList = GetBillsFromSource(ctx, orgId, shopDay, isSupply);
            if (RevenueFinancialList.Count > 0)
            {
                 return AddNewBills(ctx, RevenueFinancialList, DataSourcefrom.FromRecSupply);
            }
            // Callers get null, not an empty array, when the store-day produced no source data.
            return null;
        }
        
        /// <summary>
        /// 更新指定日期的数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="orgId">门店组织ID</param>
        /// <param name="shopDay">营业日期</param>
        public IxbeNo.DE.Contracts.ResponseInfo UpdateZdData(Context ctx, int orgId, DateTime shopDay)
        {
            IxbeNo.DE.Contracts.ResponseInfo info = new IxbeNo.DE.Contracts.ResponseInfo { Result = false, ReturnValue = string.Empty };
            // Source data is read before the per-store guard is taken, so a call that is then
            // rejected has still run the four queries.
            List<RevenueFinancial> RevenueFinancialList = GetBillsFromSource(ctx, orgId, shopDay);
            if (RevenueFinancialList.Count > 0)
            {
                // The check and the add run under one lock, so two threads cannot both find the
                // store free.
                lock (objLock)
                {
                    // A second rebuild for a store already in progress returns at once with Result
                    // false and an empty message instead of waiting.
                    if (listControlId.Contains(orgId))
                        return info;//如果正在更新 则不允许在次更新

                    listControlId.Add(orgId);
                }
                try
                {
                    //后台更新时-根据门店组织找到shopDay业务日期的数据删除
                    RemoveInvalidBill(ctx, orgId, shopDay);
                    // Runs after RemoveInvalidBill, so the store-day is left with the freshly
                    // aggregated record instead of a new record beside the old one.
                    DynamicObject[] newBills = AddNewBills(ctx, RevenueFinancialList, DataSourcefrom.FromPosUpdate);
                    if (newBills != null && newBills.Count() > 0)
                    {
                        // Only the first saved bill's number is reported; GetBillsFromSource
                        // yields at most one record here.
                        string msg = string.Format("单据编号为{0}的营收-财务记账单生成成功！", ((Object)newBills[0]["FBillNo"]).ToString());
                        info.ReturnValue = msg;
                        info.Result = true;
                    }
                    else
                    {
                        string msg = string.Format("营收-财务记账单生成成功失败！");
                        info.ReturnValue = msg;
                        info.Result = false;
                    }
                }
                catch (Exception ex)
                {
                    // Errors reach the caller as a new exception that carries the original
                    // message; the finally block still releases the store first.
                    throw new Exception(ex.Message);
                }
                finally
                {
                    lock (objLock)
                    {
                        // Removing the store in finally makes it available again even when the
                        // delete or the save throws.
                        listControlId.Remove(orgId);
                    }
                }
            }
            return info;
        }

        //根据门店组织找到shopDay业务日期的数据删除
        private void RemoveInvalidBill(Context ctx, int orgId, DateTime shopDay)
        {
            // Entry tables are deleted before the header because each child delete finds its rows
            // by joining to the store-day's header records; deleting the headers first would leave
            // those children unmatched.
            List<string> deletesql = new List<string>();
            deletesql.Add(
                string.Format("delete t FROM  T_TALNOVEL_JALMEREN_RevenueFinancialJSFS t INNER JOIN  T_TALNOVEL_JALMEREN_RevenueFinancial  a ON t.FID=a.fid WHERE  a.FOrgId={0} and a.FDate='{1}';"
                , orgId, shopDay));//财务-计算费用
            deletesql.Add(
               string.Format("delete t FROM  T_TALNOVEL_JALMEREN_RevenueFinancialFood t INNER JOIN  T_TALNOVEL_JALMEREN_RevenueFinancial  a ON t.FID=a.fid WHERE  a.FOrgId={0} and a.FDate='{1}';"
               , orgId, shopDay));//财务-产品信息
            deletesql.Add(
               string.Format("delete t FROM  T_TALNOVEL_JALMEREN_RevenueFinancial_l t INNER JOIN  T_TALNOVEL_JALMEREN_RevenueFinancial  a ON t.FID=a.fid WHERE  a.FOrgId={0} and a.FDate='{1}';"
               , orgId, shopDay));//财务-多语言
            deletesql.Add(
              string.Format("delete t FROM  T_TALNOVEL_RevenueFinancialPos t INNER JOIN  T_TALNOVEL_JALMEREN_RevenueFinancial  a ON t.FID=a.fid WHERE  a.FOrgId={0} and a.FDate='{1}';"
              , orgId, shopDay));//财务-财务Pos子表
            deletesql.Add(
             string.Format("delete FROM  T_TALNOVEL_JALMEREN_RevenueFinancial  WHERE  FOrgId={0} and FDate='{1}';"
             , orgId, shopDay));//财务-主表
            DBUtils.ExecuteBatch(ctx, deletesql, 4);
        }

        //从上线取数据组成数据集
        private List<RevenueFinancial> GetBillsFromSource(Context ctx, int orgId, DateTime shopDay, bool isSupply = false,string  posBillIds="")
        {
            // A non-blank posBillIds adds the same bill-ID filter to all four queries.
            bool hasBillIds = false;
            if (!string.IsNullOrWhiteSpace(posBillIds))
            {
                hasBillIds = true;
            }
            // Each comma-separated entry is trimmed of spaces and single quotes and kept only if
            // it parses as a long, e.g. "'101', 102,abc" becomes "101,102".
            string safeBillIds = string.Join(",", (posBillIds ?? string.Empty).Split(',')
                .Select(x => { long id; return long.TryParse(x.Trim().Trim('\''), out id) ? id.ToString() : null; })
                .Where(x => x != null));
            string wherewithBillID = string.Format("and b.billid in ({0})", safeBillIds);
            // Appended in supplement mode: drops any POS bill whose state stream ID is already
            // listed in the POS entry of a status-C record for the same store and business day.
            string noExists = "and NOT EXISTS(\r\n                                                            select 1 from T_TALNOVEL_JALMEREN_RevenueFinancial re\r\n                                                            inner join T_TALNOVEL_RevenueFinancialPos rep on rep.fid=re.fid\r\n                                                            where re.FBillStatus='C'\r\n                                                            and BS.StreamID=rep.FPOSSTREAMNO and B.ShopDay=re.FDate and re.forgid= B.FShopID\r\n                                                             ) ";

            List<RevenueFinancial> RevenueFinancialList = new List<RevenueFinancial>();      

            // Header totals. All four queries share this join and filter on store, ShopDay,
            // IsRevoked = 0 and BillState = 49, so they describe the same set of bills; with
            // aggregates and no GROUP BY the query yields one row, and BillID is the highest
            // matching ID.
            string sql = string.Format(@"/*dialect*/ SELECT MAX(B.BillID) AS BillID,SUM(BS.BillAmt) AS BillAmt, SUM(BS.ServAmt) AS ServAmt, SUM(BS.BillAmt - BS.TaxNotBillAmt) AS TaxBillAmt,
            SUM(BS.ServAmt - BS.TaxNotServAmt) AS TaxServAmt, SUM(BS.OrderAmt) AS OrderAmt FROM POS_Bill B Inner Join POS_BillState BS ON B.BillStateID = BS.BillStateID AND 
            B.FShopID = BS.FShopID AND
            B.IsRevoked = 0 AND BS.BillState = 49 AND B.ShopDay = '{1}' Where B.FShopID = {0} ", orgId, shopDay.ToShortDateString());
            if (isSupply)
                sql += noExists;
            if (hasBillIds)
                sql += wherewithBillID;
            // Per-product totals grouped by food and the department of its kind, counting only
            // lines with ISSEND = 1 whose kind belongs to the same store.
            string sqlFood = string.Format(@"/*dialect*/ SELECT BF.FoodID, FK.DeptID, SUM(BF.qty) AS Qty, SUM(BF.TotalAmt) AS TotalAmt, SUM(BF.RateNotTotalAmt) AS RateNotTotalAmt, 
            SUM(BF.RateAmt) AS RateAmt FROM POS_BillFood BF INNER JOIN POS_FoodKind FK ON BF.KINDNO = FK.FNUMBER AND BF.ISSEND = 1 and BF.FShopID = FK.FUSEORGID INNER JOIN 
            POS_Bill b 
            ON bf.BillID = b.BillID AND B.FShopID = BF.FShopID INNER JOIN POS_BillState bs 
            ON B.BillStateID = BS.BillStateID AND  B.FShopID = BS.FShopID AND
            B.IsRevoked = 0 AND BS.BillState = 49 AND B.ShopDay = '{1}' Where B.FShopID = {0} ", orgId, shopDay.ToShortDateString());
            if (isSupply)
                sqlFood += noExists;
            if (hasBillIds)
                sqlFood += wherewithBillID;
            // GROUP BY is appended after the optional filters so that those filters land in the
            // WHERE clause.
            sqlFood += " GROUP BY BF.FoodID, FK.DeptID ;";
            // Settlement totals per settle type, excluding balance type BAMT; the paid amount is
            // debit minus credit, e.g. debit 100 and credit 20 give 80.
            string sqlJSFS = string.Format(@"/*dialect*/ SELECT BT.FID, SUM(BB.Debit - BB.Credit) AS PayAmt, SUM(BB.FPrincipalAmt) AS FPrincipalAmt, SUM(BB.FPresentAmt) AS FPresentAmt 
           FROM POS_BillBalance BB INNER JOIN T_BD_SETTLETYPE BT ON BB.BlncType = BT.FNUMBER AND BB.BlncType <> 'BAMT'
           INNER JOIN POS_Bill b 
           ON BB.BillID = b.BillID AND b.FShopID = BB.FShopID
           INNER JOIN POS_BillState bs ON B.BillStateID = BS.BillStateID AND b.FShopID = Bs.FShopID and
           B.IsRevoked = 0 AND BS.BillState = 49 AND B.ShopDay = '{1}' where b.FShopID = {0} ", orgId, shopDay.ToShortDateString());
            if (isSupply)
                sqlJSFS += noExists;
            if (hasBillIds)
                sqlJSFS += wherewithBillID;
            sqlJSFS += " GROUP BY BT.FID ;";
            // One row per bill, with the stream ID padded to five characters: STR right-aligns the
            // number, LTRIM removes the spaces, and RIGHT keeps the last five characters of the
            // '0000' prefix plus the digits, so 42 becomes "00042".
            string sqlPos = string.Format(@"/*dialect*/ select RIGHT('0000' + LTRIM(STR(bs.StreamID)), 5) AS StreamNo, 
            bs.BillAmt from POS_Bill b 
            inner join POS_BillState bs on b.BillStateID = bs.BillStateID AND  b.FShopID = bs.FShopID AND bs.BillState = 49 and b.ShopDay='{1}' and b.IsRevoked=0 Where b.FShopID = {0}", orgId, shopDay.ToShortDateString());
            if (isSupply)
                sqlPos += noExists;
            if (hasBillIds)
                sqlPos += wherewithBillID;

            // The aggregated header must come back as exactly one row; otherwise an empty list is
            // returned.
            DynamicObjectCollection dycPosBill = DBUtils.ExecuteDynamicObject(ctx, sql);//结算账单信息
            if (null == dycPosBill || dycPosBill.Count != 1)
                return RevenueFinancialList;
            DynamicObjectCollection dycFood = DBUtils.ExecuteDynamicObject(ctx, sqlFood);//产品信息
            // A store-day with no product lines or no settlement lines produces no record, while
            // an empty POS stream result does not stop the build.
            if (null == dycFood|| dycFood.Count==0)
                return RevenueFinancialList;
            DynamicObjectCollection dycJSFS = DBUtils.ExecuteDynamicObject(ctx, sqlJSFS);//计算费用
            if (null == dycJSFS || dycJSFS.Count == 0)
                return RevenueFinancialList;
            DynamicObjectCollection dycPos = DBUtils.ExecuteDynamicObject(ctx, sqlPos);//记录的posstream

            // All matching bills of the day collapse into this single record, keyed by the largest
            // POS bill ID found.
            RevenueFinancial bill = new RevenueFinancial();
            bill.OrgId = orgId;
            bill.UserId = Convert.ToInt32(ctx.UserId);
            bill.FPosBillID = Convert.ToInt64(((Object)dycPosBill[0]["BillID"]).ToString());
            // Stored as yyyy-MM-dd text; AddNewBills parses it back into a date.
            bill.FDate =shopDay.ToString("yyyy-MM-dd");
            // Null column values are stored as 0 here and in the entry mappings below.
            bill.FTotalBillTax =((Object)dycPosBill[0]["BillAmt"]) ==null?0: Convert.ToDecimal  ((Object)dycPosBill[0]["BillAmt"]);
            bill.FTotalServiceFeeTax =((Object)dycPosBill[0]["ServAmt"]) ==null?0: Convert.ToDecimal((Object)dycPosBill[0]["ServAmt"]);
            bill.FServiceFeeTax =((Object)dycPosBill[0]["TaxServAmt"]) ==null?0: Convert.ToDecimal((Object)dycPosBill[0]["TaxServAmt"]);
            bill.Remark = string.Format("{0}更新数据", shopDay.ToShortDateString());

            List<RevenueFinancialFoodEntity> FoodEntity = new List<RevenueFinancialFoodEntity>();
            decimal decFBillTax = 0;
            foreach (DynamicObject item in dycFood)
            {
                RevenueFinancialFoodEntity foodentity = new RevenueFinancialFoodEntity();
                foodentity.FoodId =Convert.ToInt32(((Object)item["FoodID"]).ToString());
                foodentity.FdeptId =((Object)item["DeptID"]) ==null?0: Convert.ToInt32(((Object)item["DeptID"]).ToString());
                foodentity.FSales =((Object)item["Qty"]) ==null?0: Convert.ToDecimal(((Object)item["Qty"]).ToString());
                foodentity.FLeviedTotal =((Object)item["TotalAmt"]) ==null?0: Convert.ToDecimal(((Object)item["TotalAmt"]).ToString());
                foodentity.FNonTaxAmount =((Object)item["RateNotTotalAmt"]) ==null?0: Convert.ToDecimal(((Object)item["RateNotTotalAmt"]).ToString());
                foodentity.FTax =((Object)item["RateAmt"]) ==null?0: Convert.ToDecimal(((Object)item["RateAmt"]).ToString());
                // Bill tax is the sum of per-product tax, e.g. two products taxed 1.20 and 0.80
                // give 2.00.
                decFBillTax = decFBillTax + foodentity.FTax;
                FoodEntity.Add(foodentity);
            }
            bill.FBillTax = decFBillTax;
            bill.FoodEntity = FoodEntity;

            List<RevenueFinancialSettlementEntity> SettlementEntity = new List<RevenueFinancialSettlementEntity>();
            foreach (DynamicObject item in dycJSFS)
            {
                RevenueFinancialSettlementEntity settlementEntity = new RevenueFinancialSettlementEntity();
                // The settle type's FID becomes the settlement reference, which AddNewBills writes
                // to FSettlementEncoding_id.
                settlementEntity.FSettlementEncoding =Convert.ToInt32(((Object)item["FID"]).ToString());
                settlementEntity.FSettlementAmount =((Object)item["PayAmt"]) ==null?0: Convert.ToDecimal(((Object)item["PayAmt"]).ToString());
                settlementEntity.FMemberPrincipal =((Object)item["FPrincipalAmt"]) ==null?0: Convert.ToDecimal(((Object)item["FPrincipalAmt"]).ToString());
                settlementEntity.FMembershipGrants =((Object)item["FPresentAmt"]) ==null?0: Convert.ToDecimal(((Object)item["FPresentAmt"]).ToString());
                SettlementEntity.Add(settlementEntity);
            }
            bill.SettlementEntity = SettlementEntity;

            List<RevenueFinancialPosEntity> PosEntity = new List<RevenueFinancialPosEntity>();
            // A null POS result leaves the POS entry list empty instead of failing.
            if (null != dycPos)
            {
                foreach (DynamicObject item in dycPos)
                {
                    RevenueFinancialPosEntity posEntity = new RevenueFinancialPosEntity();
                    posEntity.FPosStreamNo =((Object)item["StreamNo"]) ==null?"": ((Object)item["StreamNo"]).ToString();
                    posEntity.FBillAmt =((Object)item["BillAmt"]) ==null?0: Convert.ToDecimal(((Object)item["BillAmt"]));
                    PosEntity.Add(posEntity);
                }
            }
            bill.PosEntity = PosEntity;
            RevenueFinancialList.Add(bill);
            // The returned list holds at most one record.
            return RevenueFinancialList;
        }
        /// <summary>
        /// 接口Api1-保证单号
        /// </summary>
        private IxbeNo.DE.Contracts.ResponseInfo CreateBills(Context ctx, IxbeNo.DE.Contracts.ContactInfo contact)
        {
            IxbeNo.DE.Contracts.ResponseInfo info = new IxbeNo.DE.Contracts.ResponseInfo { Result = false, ReturnValue = string.Empty };
            var form = MetaDataServiceHelper.Load(ctx, "DE_MDYGSPXLFA", true) as FormMetadata;
            BusinessInfo businessInfo = form.BusinessInfo;
            try
            {
                // The posted data is converted to text and deserialized into records that each
                // carry their own POS bill ID.
                List<RevenueFinancial> RevenueFinancialList = KDObjectConverter.DeserializeObject<List<RevenueFinancial>>(((Object)contact.PostData).ToString());
                // A POS bill ID that appears twice in one request rejects the whole request, e.g.
                // IDs 5, 5 and 7 produce a message that lists 5.
                List<IGrouping<long, RevenueFinancial>> checkposbill =
                    RevenueFinancialList.GroupBy(x => x.FPosBillID).Where(x => x.Count() > 1).ToList();
                if (null != checkposbill && checkposbill.Count > 0)
                {
                    string posbill = string.Empty;
                    foreach (IGrouping<long, RevenueFinancial> item in checkposbill)
                    {
                        posbill = posbill + item.Key + ",";
                    }
                    info.ReturnValue = string.Format("所传账单号：{0}重复，请核对！", posbill.TrimEnd(','));
                    info.Result = false;
                    return info;
                }
                string strpos = string.Empty;
                foreach (RevenueFinancial item in RevenueFinancialList)
                {
                    strpos = strpos + item.FPosBillID + ",";
                }
                // Finds which of the requested POS bill IDs already exist in stored records.
                string sqlWhere = string.Format("SELECT * FROM T_TALNOVEL_JALMEREN_RevenueFinancial WHERE FPosBillID in ({0})"
                    , strpos.TrimEnd(','));
                DynamicObjectCollection dyxPosBill = DBUtils.ExecuteDynamicObject(ctx, sqlWhere);//结算账单信息
                if (dyxPosBill.Count > 0)
                {
                    string errorposId = string.Empty;
                    foreach (DynamicObject item in dyxPosBill)
                    {
                        errorposId = errorposId + item["FPosBillID"] + ",";
                    }
                    Logger.Debug("RevenueFinancial/add", string.Format("账单号：{0}在数据库中已存在，请核对！", errorposId.TrimEnd(',')));
                    // Already-stored bills are removed by comparing ID text and are only logged at
                    // debug level, so the rest are still saved, e.g. posting 5, 7 and 9 with 7
                    // stored saves 5 and 9.
                    RevenueFinancialList.RemoveAll(a => errorposId.TrimEnd(',').Split(',').Contains(a.FPosBillID.ToString()));
                }
                // Reached when every posted bill was already stored.
                if (RevenueFinancialList.Count == 0)
                {
                    info.ReturnValue = string.Format("账单重复或账单为空，请核对！");
                    info.Result = false;
                    return info;
                }
                DynamicObject[] newBills = AddNewBills(ctx, RevenueFinancialList, DataSourcefrom.FromApi);
                if (newBills != null && newBills.Count() > 0)
                {
                    // The message names only the first saved bill, even when several were saved.
                    string msg = string.Format("单据编号为{0}的营收-财务记账单生成成功！", ((Object)newBills[0]["FBillNo"]).ToString());
                    info.ReturnValue = msg;
                    info.Result = true;
                }
                else
                {
                    string msg = string.Format("营收-财务记账单生成成功失败！");
                    info.ReturnValue = msg;
                    info.Result = false;
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged and returned as Result false, so they do not reach the
                // catch blocks in Process.
                info.Result = false;
                info.ReturnValue = "接口调用出错！详细信息：" + ex.Message;
                Logger.Error("RevenueFinancial/add", info.ReturnValue.ToString(), null);
            }

            return info;
        }



        #region 营收-财务记账单生成
        /// <summary>
        /// IxbeNo.DE.App.Core.RevenueFinancialService
        /// </summary>
        private DynamicObject[] AddNewBills(Context ctx, List<RevenueFinancial> RevenueFinancialList, DataSourcefrom dataSource)
        {
            try
            {
                DateTime date = Convert.ToDateTime(DateTime.Now.ToShortDateString());
                //获取业务对象表单元数据
                var form = MetaDataServiceHelper.Load(ctx, "JALMEREN_RevenueFinancial", true) as FormMetadata;
                BusinessInfo businessInfo = form.BusinessInfo;

                //声明动态实体类型的业务对象集合
                List<DynamicObject> newBillList = new List<DynamicObject>();
                DynamicObject NewBill = new DynamicObject(businessInfo.GetDynamicObjectType());
                //获取一批单号
                List<BillNoInfo> BillNoList = common.GetBillNo(ctx, "JALMEREN_RevenueFinancial", RevenueFinancialList.Count);
                // Bill numbers are fetched once for the whole batch and record j takes number j,
                // so the helper has to return at least as many numbers as there are records.
                for (int j = 0; j < RevenueFinancialList.Count; j++)
                {
                    RevenueFinancial revenueFinancial = RevenueFinancialList[j];
                    // A new object for each record; its three entry collections are read from it
                    // by property name and filled below.
                    NewBill = new DynamicObject(businessInfo.GetDynamicObjectType());
                    //获取明细数据集
                    DynamicObjectCollection dycRevenueFinancialJSFS = NewBill["TALNOVEL_JALMEREN_RevenueFinancialJSFS"] as DynamicObjectCollection;
                    DynamicObjectCollection dycRevenueFinancialFood = NewBill["TALNOVEL_JALMEREN_RevenueFinancialFood"] as DynamicObjectCollection;
                    DynamicObjectCollection dycRevenueFinancialPos = NewBill["TALNOVEL_RevenueFinancialPos"] as DynamicObjectCollection;
                    NewBill["FFormId"] = "JALMEREN_RevenueFinancial";
                    NewBill["FBILLNO"] = BillNoList[j].BillNo;
                    NewBill["FPOSBILLID"] = revenueFinancial.FPosBillID;
                    // FDate has to be parseable text: GetBillsFromSource supplies yyyy-MM-dd,
                    // while API records supply whatever the posted data holds.
                    NewBill["FDate"] = DateTime.Parse(revenueFinancial.FDate);
                    NewBill["FTotalBillTax"] = revenueFinancial.FTotalBillTax;
                    NewBill["FTotalServiceFeeTax"] = revenueFinancial.FTotalServiceFeeTax;
                    NewBill["FBillTax"] = revenueFinancial.FBillTax;
                    NewBill["FServiceFeeTax"] = revenueFinancial.FServiceFeeTax;
                    NewBill["FDescription"] = revenueFinancial.Remark;
                    NewBill["ORGID_id"] = revenueFinancial.OrgId;
                    // The creator is the calling user from the context, not the UserId stored in
                    // the record.
                    NewBill["FCREATORID_id"] = ctx.UserId;
                    NewBill["FBILLSTATUS"] = "C";//已审
                    NewBill["FCREATEDATE"] = DateTime.Now;
                    // Seq starts at 1 in each entry collection and is reset before the next
                    // collection.
                    int i = 1;
                    #region 明细-财务计费方式
                    foreach (RevenueFinancialSettlementEntity item in revenueFinancial.SettlementEntity)
                    {
                        DynamicObject _explosionPlanData = new DynamicObject(dycRevenueFinancialJSFS.DynamicCollectionItemPropertyType);
                        // The settle type here, and the food and department below, are written to
                        // _id fields as references by ID.
                        _explosionPlanData["FSettlementEncoding_id"] = item.FSettlementEncoding;//结算方式
                        _explosionPlanData["FSettlementAmount"] = item.FSettlementAmount;//结算金额
                        _explosionPlanData["FMemberPrincipal"] = item.FMemberPrincipal;//会员本金
                        _explosionPlanData["FMembershipGrants"] = item.FMembershipGrants;//会员赠送
                        _explosionPlanData["Seq"] = i;//明细的顺序
                        dycRevenueFinancialJSFS.Add(_explosionPlanData);
                        i = i + 1;
                    }
                    #endregion

                    #region 按产品汇总
                    i = 1;
                    foreach (RevenueFinancialFoodEntity item in revenueFinancial.FoodEntity)
                    {
                        DynamicObject _explosionPlanData = new DynamicObject(dycRevenueFinancialFood.DynamicCollectionItemPropertyType);
                        _explosionPlanData["FFoodId_id"] = item.FoodId;
                        _explosionPlanData["FdeptId_id"] = item.FdeptId;
                        _explosionPlanData["FSales"] = item.FSales;
                        _explosionPlanData["FLeviedTotal"] = item.FLeviedTotal;
                        _explosionPlanData["FNonTaxAmount"] = item.FNonTaxAmount;
                        _explosionPlanData["FTax"] = item.FTax;
                        _explosionPlanData["Seq"] = i;//明细的顺序
                        dycRevenueFinancialFood.Add(_explosionPlanData);
                        i = i + 1;
                    }
                    #endregion

                    #region POS记录
                    i = 1;
                    foreach (RevenueFinancialPosEntity item in revenueFinancial.PosEntity)
                    {
                        DynamicObject _explosionPlanData = new DynamicObject(dycRevenueFinancialPos.DynamicCollectionItemPropertyType);
                        _explosionPlanData["FPosStreamNO"] = item.FPosStreamNo;
                        _explosionPlanData["FBillAmt"] = item.FBillAmt;
                        _explosionPlanData["Seq"] = i;
                        dycRevenueFinancialPos.Add(_explosionPlanData);
                        i = i + 1;
                    }
                    #endregion
                    newBillList.Add(NewBill);
                }
                //生成营收--财务记账单
                return BusinessDataServiceHelper.Save(ctx, newBillList.ToArray());
            }
            catch (Exception ex)
            {
                // Errors are logged under the same key as the API path and rethrown with the
                // message only, so callers such as UpdateZdData see them.
                Logger.Error("RevenueFinancial/add", ex.Message, null);
                throw new Exception(ex.Message);
            }
        }




        /// <summary>
        /// Labels the caller of AddNewBills: posted API data, supplement, store-day rebuild and POS
        /// settlement pass 1, 2, 3 and 5.
        /// </summary>
        enum DataSourcefrom
        {
            FromApi = 1,
            FromRecSupply = 2,
            FromPosUpdate = 3,
            FromAddNew = 4,
            FromPosApi = 5
        }


    
        //静态类进程锁
        private static readonly object objLock = new object();

        //进程锁，限制更新时不许再次创建
        private static List<int> listControlId = new List<int>();
        #endregion
    }

}
