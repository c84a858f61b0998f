/*
 * Supports reconciling POS takings against payment records. GetPosBillData lists POS settlement
 * rows in a date range and set of stores that no account record or adjustment entry yet
 * references, with the shop and pay-type lists cleaned by ToSafeInList before they enter the SQL.
 * addPoCytzBill turns chosen POS rows, with their amounts negated, and payment-flow rows into
 * adjustment bills, one per organization, with bill numbers reserved in one batch. It then saves
 * those bills. TakeAwayOrderCheckFirst decides whether take-away bills must also be flagged as
 * checked before they are listed.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.O2O;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Transactions;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 营业款流水核对——业务
    /// </summary>
    public class PayWaterCheckService : IPayWaterCheckService
    {
        //实例化通用方法类
        private static CommonService common = new CommonService();

        /// <summary>
        /// 获取所有的支付方式结算方式数据
        /// 基于日期区间、门店
        /// 去除已生成过营业款调整单的单据
        /// 仅包括：单据类型为收款单、单据类型为预订定金单、部分单据类型为堂食零售单、部分单据类型为外卖单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetPosBillData(Context ctx, DateTime StartTime, DateTime EndTime, string stringOrgid, string fPayMethodStr)
        {
            //外卖单支付方式和结算方式是对应，但是有可能对应多个，以前设计是用扫码会员支付结算方式对应8001和8003枚举值
            //单（枚举80006）；堂食单的支付方式和结算方式对应关系不是1比1的，一个支付方式可能对应多个结算方式，故堂食单在这里只处理部分支付方式对应的结算方式（枚举80006）

            //新增按框架设置的支付方式取数


            //数据库层面过滤【单据类型、支付方式】C
            //1、需要筛选出单据状态为已完成的，未生成过调整单的【外卖单（枚举80006）、收款单（19，110）、堂食单（枚举80005）、预订单（20，111）】，结算方式为现金（1005）
            //2、菜品金额不为0；【不用筛选去掉】
            //4、需要校验处理外卖单支付方式的收款单

            string takeAwayorderCheckFirst = TakeAwayOrderCheckFirst(ctx) ? " and pio.FCheckForOrder='1' " : string.Empty;

            // The first branch gives one row per settlement line of category 19 or 111 (djlxbz 1)
            // or 20 or 110 (djlxbz 2), with an approved, enabled settle type, no BAMT line and no
            // account record for its BLNCID+FSHOPID key. Its trade number comes from an Alipay
            // record in state 3 or a WeChat record in state 2, if one exists. The second branch
            // gives one row per completed bill sourced CY06 (code 80005, djlxbz 3) or CY07 (code
            // 80006, djlxbz 4), using the bill total as amount.
            StringBuilder sql = new StringBuilder();
            sql.AppendFormat(@"  SELECT jsfsfid,djlxbz,SHOPDAY,streamno,FBILLTYPEID,FSHOPID,ORGAMT,donetime,entityid,Ftradeno FROM (
             select b.FBLNCTYPEID jsfsfid ,(CASE when y.FSETTLECATEGORY in ('19','111') then '1' 
                when y.FSETTLECATEGORY in ('20','110') then '2' else '0' END) djlxbz,
                a.SHOPDAY,a.FBILLNO streamno,A.FBILLTYPEID, a.FSHOPID, b.BLNCTYPE , b.ORGAMT, a.donetime,CONVERT(VARCHAR(20), b.BLNCID)+CONVERT(VARCHAR(20), b.FSHOPID) entityid, pay.fpayouttradeno Ftradeno FROM POS_BILLInfo a
                INNER JOIN POS_BILLBALANCE b ON a.BILLID=b.BILLID AND a.FSHOPID = b.FSHOPID 
                LEFT JOIN T_BD_SETTLETYPE y ON y.FNUMBER=b.blnctype
                LEFT JOIN (
					SELECT FBillId, FShopId, Ftrade_no FPaytradeno, FOut_trade_No fpayouttradeno FROM pOS_AliPayBill_V2 WHERE FState = 3
					UNION all
					SELECT FBillId, FShopId, Ftransaction_id, Fout_trade_no FROM POS_WXPayBill WHERE FOrderState = 2
					 ) pay ON pay.FBillId = b.BILLID AND pay.FShopId = b.FSHOPID
                WHERE b.BLNCTYPE <> 'BAMT' 
                AND y.FDOCUMENTSTATUS='C'
                AND y.FFORBIDSTATUS='A'
                AND y.FSETTLECATEGORY IN ('19','111','20','110') 
                AND NOT EXISTS( SELECT 1 FROM T_TALNOVEL_AccountRecordEntry ar WHERE ar.FPOSID = (CONVERT(VARCHAR(20), b.BLNCID)+CONVERT(VARCHAR(20), b.FSHOPID)))

                UNION ALL   
   
            select (CASE when pbe.fbillsourceno ='CY06' then '80005' else '80006' END) jsfsfid,
                (CASE when pbe.fbillsourceno ='CY06' then '3' else '4' END) djlxbz,
                pio.SHOPDAY,pio.FBILLNO streamno,pio.FBILLTYPEID, pio.FSHOPID,'' BLNCTYPE,pio.billamt ORGAMT,pio.donetime,CONVERT(VARCHAR(20), pio.billid)+CONVERT(VARCHAR(20), pio.FSHOPID) entityid,pio.outorderid Ftradeno from POS_BILLInfo pio
                inner join pos_billsource pbe on pio.billid=pbe.Fbillid AND pio.fshopid=pbe.Fshopid
                where pbe.fbillsourceno in ('CY06','CY07')
                and pio.fdocumentstatus='C'
               AND NOT EXISTS( SELECT 1 FROM T_TALNOVEL_AccountRecordEntry ar WHERE ar.FPOSID = CONVERT(VARCHAR(20), pio.billid)+CONVERT(VARCHAR(20), pio.FSHOPID))
               {4}
          ) P
                WHERE p.donetime >= '{0}' and p.donetime < '{1}'
                AND p.FSHOPID in ({2})
                AND p.djlxbz in ({3})
                AND NOT EXISTS( SELECT 1 FROM T_TALNOVEL_POSCYTZDJSFS ajs where ajs.FSOURCEBILLNO = p.streamno AND ajs.FSETTLEMENTENCODING = p.jsfsfid)
                ORDER BY p.FSHOPID,p.jsfsfid,p.donetime,p.ORGAMT,p.Ftradeno;", StartTime.ToString(), EndTime.AddDays(1).ToString(), ToSafeInList(stringOrgid, false), ToSafeInList(fPayMethodStr, true), takeAwayorderCheckFirst);

                // The outer filter keeps rows done on or after StartTime and before the day after
                // EndTime, in the given shops and djlxbz values. It also drops rows already used
                // by an adjustment entry with the same source bill number and settlement code.
                // Placeholder {4} adds FCheckForOrder='1' to the second branch only. Dates are
                // inserted through DateTime.ToString, so their text follows the current culture.
                var returnj = DBUtils.ExecuteDynamicObject(ctx, sql.ToString());
            return returnj;
        }

        /// <summary>
        /// 规范化IN条件的值列表，仅保留由字母或数字组成的项
        /// </summary>
        /// <param name="values">逗号分隔的值列表</param>
        /// <param name="quoted">是否加单引号</param>
        /// <returns></returns>
        private static string ToSafeInList(string values, bool quoted)
        {
            // Null becomes an empty string, and blank input is returned unchanged.
            if (string.IsNullOrWhiteSpace(values))
            {
                return values ?? string.Empty;
            }
            // Each item is trimmed of spaces and surrounding single quotes, and items with any
            // other character are dropped. For example, " 1001,'A2',x-y" gives 1001,A2, or
            // '1001','A2' when quoted.
            var items = values.Split(',')
                .Select(v => v.Trim().Trim('\'').Trim())
                .Where(v => v.Length > 0 && v.All(char.IsLetterOrDigit))
                .Select(v => quoted ? "'" + v + "'" : v);
            return string.Join(",", items);
        }



        /// <summary>
        /// 创建营业款调整单
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="posEntryRows"></param>
        /// <param name="jylsEntryRows"></param>
        /// <returns></returns>
        public DynamicObject[] addPoCytzBill(Context ctx, DynamicObjectCollection posEntryRows, DynamicObjectCollection jylsEntryRows)
        {
            // POS rows go in with the amount negated (0 - FPayAmountto), and flow rows with the
            // amount as given, so the two sources carry opposite signs. A null amount becomes 0 on
            // either side.
            List<AccountRecordEntity> accountList = new List<AccountRecordEntity>();
            foreach (DynamicObject row in posEntryRows)
            {
                AccountRecordEntity recordItem = new AccountRecordEntity();
                // The organization id is read as Int32 and later decides which bill the row lands
                // in.
                recordItem.forgid = Convert.ToInt32(row["Fposorgid_id"].ToString());
                recordItem.FSETTLEAMOUNT = row["FPayAmountto"] == null ? 0 : 0 - Convert.ToDecimal(row["FPayAmountto"].ToString());
                recordItem.FSETTLEDATE = row["FPayTimeto"].ToString();
                recordItem.FSETTLELISTNO = row["FPaySerialNoto"] == null ? "" : row["FPaySerialNoto"].ToString();
                recordItem.FSETTLETYPE = row["FPayMethodCodeto_id"] == null ? 0 : Convert.ToInt32(row["FPayMethodCodeto_id"].ToString());
                recordItem.FBILLTYPE = row["FBillTypeIdTo"] == null ? "" : row["FBillTypeIdTo"].ToString();
                recordItem.FNUMBER = row["FBillNoto"] == null ? "" : row["FBillNoto"].ToString();
                accountList.Add(recordItem);
            }
            // Flow rows use the same mapping as POS rows but read the columns without the "to"
            // suffix and the Fjyorgid organization field.
            foreach (DynamicObject row in jylsEntryRows)
            {
                AccountRecordEntity recordItem = new AccountRecordEntity();
                recordItem.forgid = Convert.ToInt32(row["Fjyorgid_id"].ToString());
                recordItem.FSETTLEAMOUNT = row["FPayAmount"] == null ? 0 : Convert.ToDecimal(row["FPayAmount"].ToString());
                recordItem.FSETTLEDATE = row["FPayTime"].ToString();
                recordItem.FSETTLELISTNO = row["FPaySerialNo"] == null ? "" : row["FPaySerialNo"].ToString();
                recordItem.FSETTLETYPE = row["FPayMethodCode_id"] == null ? 0 : Convert.ToInt32(row["FPayMethodCode_id"].ToString());
                recordItem.FBILLTYPE = row["FBillTypeId"] == null ? "" : row["FBillTypeId"].ToString();
                recordItem.FNUMBER = row["FBillNo"] == null ? "" : row["FBillNo"].ToString();
                accountList.Add(recordItem);
            }
            DynamicObject[] cytzList = null;    //需要保存的营业款调整单列表
            
            long lUserId = ctx.UserId;
            long lOrgId = ctx.CurrentOrganizationInfo.ID;

            // Bill date and creation date both use the user's current date with the time cut off.
            DateTime currentDateTime = Convert.ToDateTime(TimeServiceHelper.GetUserDateTime(ctx).ToShortDateString());
            #region 生成营业款调整单

            List<DynamicObject> cytzrow = new List<DynamicObject>();
            FormMetadata formMetadata = MetaDataServiceHelper.Load(ctx, "JALMEREN_TALNOVEL_POSCYTZD", true) as FormMetadata;
            var entryEntityInfo = formMetadata.BusinessInfo;
            // Makes one bill per organization. For example, three rows for org 100 and two for org
            // 200 give two bills, with three and two entries.
            var dyEntity = accountList.GroupBy(p => p.forgid).Select(g => g);
            // GetBillNo reserves one number per group up front, and i walks billInfo in the same
            // group order, so the count and the iteration must stay aligned.
            var billInfo = common.GetBillNo(ctx, "JALMEREN_TALNOVEL_POSCYTZD", dyEntity.Count(), null);
            var i = 0;
            foreach (var dy in dyEntity)
            {
                DynamicObject cytzHeader = new DynamicObject(entryEntityInfo.GetDynamicObjectType());
                cytzHeader["FFormId"] = "JALMEREN_TALNOVEL_POSCYTZD".ToString();
                cytzHeader["FBILLNO"] = billInfo[i].BillNo;
                cytzHeader["FBILLTYPEID_ID"] = "5b5819398f1514";//单据类型-营业款调整单
                cytzHeader["ORGID_id"] = dy.First().forgid;
                cytzHeader["FDate"] = currentDateTime;
                cytzHeader["FBILLSTATUS"] = "A";
                cytzHeader["FCREATORID_id"] = lUserId;
                cytzHeader["FCREATEDATE"] = currentDateTime;

                DynamicObjectCollection cytzEntrys = cytzHeader["TALNOVEL_POSCYTZDJSFS"] as DynamicObjectCollection;
                // The entry sequence restarts at 1 for each bill.
                int rowSeq = 1;
                foreach (AccountRecordEntity entryRow in dy)
                {
                    var cytzEntryRow = new DynamicObject(cytzEntrys.DynamicCollectionItemPropertyType);
                    cytzEntryRow["SEQ"] = rowSeq++;                                      // 序号
                    cytzEntryRow["FSourceBillTypeID_id"] = entryRow.FBILLTYPE;                      // 源单类型
                    cytzEntryRow["FSourceBillNo"] = entryRow.FNUMBER;                     // 源单编码
                    // The settle date string is parsed back into a DateTime here, so it must be in
                    // a format Convert.ToDateTime accepts.
                    cytzEntryRow["FSourceDate"] = Convert.ToDateTime(entryRow.FSETTLEDATE);                           // 单据日期
                    cytzEntryRow["FSettlementEncoding_id"] = entryRow.FSETTLETYPE;                  // 结算方式编码
                    cytzEntryRow["FSettlementAmount"] = entryRow.FSETTLEAMOUNT;                    // 结算金额
                    cytzEntryRow["FSettleListNo"] = entryRow.FSETTLELISTNO;
                    cytzEntrys.Add(cytzEntryRow);
                }
                i++;

                cytzrow.Add(cytzHeader);
            }



            #endregion

            // All bills go to a single Save call, and its result is returned to the caller.
            cytzList = BusinessDataServiceHelper.Save(ctx, cytzrow.ToArray());

            return cytzList;
        }

        private bool TakeAwayOrderCheckFirst(Context ctx)
        {
            string fid = "34c0387f47bc7c62256f4d4e9d1e34a4";
            // Reads the account key of approved, enabled collection accounts whose settle type is
            // 80006, the take-away code produced in GetPosBillData.
            var sql = string.Format(" select FAccountKey FROM T_TALNOVEL_CollectionAccount WHERE fdocumentstatus='C' AND fforbidstatus='A' and FSettleType={0};", 80006);
            DynamicObjectCollection keys = DBUtils.ExecuteDynamicObject(ctx, sql);
            
            // True only when at least one such account exists and the key in its first returned
            // row equals fid; later rows are not compared.
            return keys.Count > 0 && keys[0]["FAccountKey"].ToString() == fid;
        }

    }
}
