/*
 * Turns receivable notes from T_CRM_RECEIVABLENOTE into receive bills while a bill conversion
 * runs. When source rows are selected, OnInSelectedRow passes the selection SQL to a validity
 * check. After linking, OnAfterCreateLink clears each target bill's receive entries and rebuilds
 * them with one row per settlement type, holding the summed received amounts. AfterConvert then
 * fills the attorney organization from the consign organizations and sets currencies and exchange
 * rates. Last, SetBaseAmount uses the head exchange rate to turn the foreign-currency amounts into
 * base-currency amounts.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.CRM.Contracts;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.AdvanceBill
{
    /// <summary>
    /// 回款单单据转换插件
    /// </summary>
    [Description("回款单—收款单，单据转换插件")]
    public class BackBillToReceiveBill : AbstractDECommonConvert
    {
        /// <summary>
        /// Source table name given to the validity check in OnInSelectedRow together with the
        /// selected-rows SQL.
        /// </summary>
        string TConst_Table = "T_CRM_RECEIVABLENOTE";

        /// <summary>
        /// Field key of the settlement organization, used with GetField to obtain the consign
        /// OrgField in AfterConvert.
        /// </summary>
        string ConsignORgIdKey = "FSETTLEORGID";

        /// <summary>
        /// Property name for reading the settlement organization object from each target bill head;
        /// it differs from the field key above.
        /// </summary>
        string ConsignORgIdORM = "SETTLEORGID";

        /// <summary>
        /// Field key of the paying organization, used with GetField to obtain the attorney
        /// OrgField.
        /// </summary>
        string AttorneyOrgIdKey = "FPAYORGID";

        /// <summary>
        /// Property name of the paying organization, given to both currency and exchange-rate calls
        /// in AfterConvert.
        /// </summary>
        string AttorneyOrgIdORM = "FPAYORGID";

        /// <summary>
        /// 操作行时触发
        /// </summary>
        /// <param name="e"></param>
        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            // The base handling runs first, then the selection goes through the validity check for
            // the source table.
            base.OnInSelectedRow(e);

            //验证登录组织是否是多核算体系，如果是多核算体系不允许下推
            DEConvertServiceHelper.IsCanGetValidOrgId(this.Context, e.InSelectedRowsSQL, TConst_Table);
        }

        #region 复制实体以后，设置目标对象属性值

        /// <summary>
        /// 复制实体以后，设置目标对象属性值
        /// </summary>
        /// <param name="e"></param>
        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            // FBillHead yields one extended entity per target bill, so the loop below handles each
            // converted bill in turn.
            ExtendedDataEntity[] targetBills = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            Field fContactUnit = e.TargetBusinessInfo.GetField("FCONTACTUNIT");
            DynamicFormModelProxy formModelProxy = GetModelProxy(e);
            for (int i = 0; i < targetBills.Length; i++)
            {
                DynamicObject dyObj = targetBills[i].DataEntity;
                // Binds the proxy to the current bill so that CreateNewEntryRow adds rows to this
                // bill and not to the one handled before.
                formModelProxy.DataObject = dyObj;

                // 清空目标单单据体
                DynamicObjectCollection rows = targetBills[i].DataEntity["RECEIVEBILLENTRY"] as DynamicObjectCollection;
                // Entry rows that came over from field mapping are removed, so the entries below
                // are built only from the settlement-type totals.
                if (rows != null && rows.Count > 0)
                {
                    rows.Clear();
                }

                var srcSTRows = targetBills[i].DataEntity["RECEIVEBILLSRCENTRY"] as DynamicObjectCollection;
                // Keeps one source-entry row for each value the comparer treats as equal, with the
                // comparer keyed on the source settlement type id; each kept row then becomes one
                // receive entry.
                var distinctSrcSTRows = srcSTRows.Distinct(new SrcEntryComparer("SRCSETTLETYPEID_Id"));

                int index = 0;
                foreach (var item in distinctSrcSTRows)
                {
                    Entity entryEntity = e.TargetBusinessInfo.Entrys
                        .FirstOrDefault(c => c.EntryName.Equals("RECEIVEBILLENTRY", StringComparison.OrdinalIgnoreCase));
                    // Creates the row at position index; the lines below write into rows[index],
                    // so they rely on the new row being in that same collection.
                    formModelProxy.CreateNewEntryRow(entryEntity, index);
                    // Sums REALRECAMOUNT over every source row whose settlement type id matches by
                    // string. For example, source rows with type A at 100 and 50 and type B at 30
                    // give two entries: A with 150 and B with 30.
                    var totalAllMount = srcSTRows.Where(d => d["SRCSETTLETYPEID_ID"].ToString() == item["SRCSETTLETYPEID_ID"].ToString()).Sum(d => Convert.ToDecimal(d["REALRECAMOUNT"]));
                    // The settlement type id and its object are copied together so that the id and
                    // the reference agree.
                    rows[index]["SETTLETYPEID_ID"] = item["SRCSETTLETYPEID_ID"];
                    rows[index]["SETTLETYPEID"] = item["SRCSETTLETYPEID"];
                    // The same group total goes into all four foreign-currency amount fields of
                    // the entry.
                    rows[index]["RECTOTALAMOUNTFOR"] = totalAllMount;
                    rows[index]["SETTLERECAMOUNTFOR"] = totalAllMount;
                    rows[index]["REALRECAMOUNTFOR"] = totalAllMount;
                    rows[index]["RECAMOUNTFOR_E"] = totalAllMount;

                    Field fPurposeID = e.TargetBusinessInfo.GetField("FPURPOSEID");
                    // The purpose is set only when a purpose with this exact name exists;
                    // otherwise the entry keeps its default. Both lookups run once for each entry
                    // row.
                    if (this.ExistCollectionPurpose("其他收入")) this.SetCollectionPurpose(fPurposeID, rows[index], "其他收入");
                    index++;
                }
            }
        }
        #endregion

        #region 转换后处理值
        /// <summary>
        /// Runs after the whole conversion on the finished target bills, so organizations, currency
        /// and base amounts are filled in last.
        /// </summary>
        public override void AfterConvert(AfterConvertEventArgs e)
        {
            base.AfterConvert(e);
            ExtendedDataEntity[] targetBills = e.Result.FindByEntityKey("FBillHead");

            OrgField consignOrgField = e.TargetBusinessInfo.GetField(this.ConsignORgIdKey) as OrgField;
            OrgField attorneyOrgField = e.TargetBusinessInfo.GetField(this.AttorneyOrgIdKey) as OrgField;
            // Distinct compares the organization ids, so each id appears once in the list.
            List<long> consignorgIds = targetBills.Select(x => x[ConsignORgIdORM] as DynamicObject).Where(p => !ObjectUtils.IsNullOrEmpty(p)).Select(s => Convert.ToInt64(s["Id"])).Distinct().ToList();
            // From the distinct consign organization ids, sets the attorney organization through
            // the attorney field's organization business relation. Bills with no settlement
            // organization add no id to the list.
            DEConvertServiceHelper.SetRelationOrgByOrg(this.Context, targetBills, consignorgIds, consignOrgField, attorneyOrgField, attorneyOrgField.OrgBizRel);

            //币别和汇率
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(this.Context, targetBills, e.TargetBusinessInfo,
                "FMAINBOOKCURID", "CURRENCYID", "FEXCHANGETYPE", "EXCHANGERATE", AttorneyOrgIdORM);
            // This call comes before SetBaseAmount, which reads EXCHANGERATE as the currency
            // handling above has left it.
            DEConvertServiceHelper.SetCurrencyIdAndExchangeType(this.Context, targetBills, e.TargetBusinessInfo,
                "FMAINBOOKCURID", "SETTLECUR", "FEXCHANGETYPE", "SETTLERATE", AttorneyOrgIdORM);

            //处理本位币
            SetBaseAmount(targetBills);
        }

        /// <summary>
        /// 转换本位币的值
        /// </summary>
        /// <param name="bills"></param>
        private void SetBaseAmount(ExtendedDataEntity[] bills)
        {
            // Each amount is the foreign amount times the head EXCHANGERATE, with no rounding. For
            // example, RECEIVEAMOUNTFOR 1000 at rate 6.5 gives 6500 in all three head fields. A
            // null rate converts to 0 and gives 0.
            for (int i = 0; i < bills.Length; i++)
            {
                DynamicObject bill = bills[i].DataEntity;
                decimal recvAmountFor = Convert.ToDecimal(bill["RECEIVEAMOUNTFOR"]);
                decimal exRate = Convert.ToDecimal(bill["EXCHANGERATE"]);
                decimal recvAmount = recvAmountFor * exRate;
                bill["RECEIVEAMOUNT"] = recvAmount;
                bill["REALRECAMOUNT"] = recvAmount;
                bill["RECAMOUNT"] = recvAmount;
                //处理分录值
                DynamicObjectCollection bEntryCol = (DynamicObjectCollection)bill["RECEIVEBILLENTRY"];
                // Entry rows use the head rate: an entry total of 150 at rate 6.5 writes 975 into
                // four base-currency fields.
                foreach (DynamicObject bEntry in bEntryCol)
                {
                    decimal recvAmountTfor = Convert.ToDecimal(bEntry["RECTOTALAMOUNTFOR"]);
                    decimal recvAmountT = recvAmountTfor * exRate;
                    bEntry["RECTOTALAMOUNT"] = recvAmountT;
                    bEntry["REALRECAMOUNT"] = recvAmountT;
                    bEntry["RECAMOUNT_E"] = recvAmountT;
                    bEntry["SETTLERECAMOUNT"] = recvAmountT;
                }
            }
        }
        #endregion

        #region 辅助方法

        /// <summary>
        /// 设置结算方式
        /// </summary>
        /// <param name="billEntry"></param>
        /// <param name="settleTypeId"></param>
        /// <param name="settleTypeField"></param>
        private void SetSettleTypeField(DynamicObject billEntry, int settleTypeId, Field settleTypeField)
        {
            // Loads the settlement type from the view cache by id. Only when it is found are the
            // id and the object set together; otherwise the entry stays as it was.
            BaseDataField dataField = settleTypeField as BaseDataField;
            IViewService service = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            DynamicObject[] settleTypes = service.LoadFromCache(this.Context, new object[] { settleTypeId }, dataField.RefFormDynamicObjectType);
            if (settleTypes.Length > 0)
            {
                dataField.RefIDDynamicProperty.SetValue(billEntry, settleTypeId);
                dataField.DynamicProperty.SetValue(billEntry, settleTypes[0]);
            }
        }

        /// <summary>
        /// 是否存在收款用途
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        private bool ExistCollectionPurpose(string fname)
        {
            // Counts rows in the localized purpose table that carry this exact name, so one
            // purpose with the name in several locales still counts as existing.
            string sql = "select COUNT(*) from T_CN_RECPAYPURPOSE_L where FNAME=@FNAME";
            SqlParam paramp = new SqlParam("@FNAME", KDDbType.String, fname);
            int icount = DBUtils.ExecuteScalar<int>(this.Context, sql, 0, paramp);
            if (icount <= 0) return false;
            return true;
        }

        /// <summary>
        /// 设置收款用途
        /// </summary>
        /// <param name="purposeIdField"></param>
        /// <param name="billEntry"></param>
        /// <param name="strCollPurpose"></param>
        private void SetCollectionPurpose(Field purposeIdField, DynamicObject billEntry, string strCollPurpose)
        {
            // Looks up the FID by name. If several localized rows share the name, the first row
            // the database returns decides the id.
            int purid = this.GetCollectionPurposeFid(strCollPurpose);

            BaseDataField dataField = purposeIdField as BaseDataField;
            IViewService service = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            // The purpose is set on the entry only when the cache returns an object for that id,
            // keeping the id and the reference in step.
            DynamicObject[] Purposes = service.LoadFromCache(this.Context, new object[] { purid }, dataField.RefFormDynamicObjectType);
            if (Purposes.Length > 0)
            {
                dataField.RefIDDynamicProperty.SetValue(billEntry, purid);
                dataField.DynamicProperty.SetValue(billEntry, Purposes[0]);
            }
        }

        /// <summary>
        /// 根据名称获取收款用途ID
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        private int GetCollectionPurposeFid(string fname)
        {
            // ExecuteScalar takes the first column of the first row the name matches.
            string sql = "select FID from T_CN_RECPAYPURPOSE_L where FNAME=@FNAME";
            SqlParam paramp = new SqlParam("@FNAME", KDDbType.String, fname);
            return DBUtils.ExecuteScalar<int>(this.Context, sql, 0, paramp);
        }

        /// <summary>
        /// 设置单头付款单位字段
        /// </summary>
        /// <param name="dyobjBill"></param>
        /// <param name="FCustomerId"></param>
        /// <param name="payUnitField"></param>
        private void SetPayUnitField(DynamicObject dyobjBill, long FCustomerId, Field payUnitField)
        {
            // Same pattern as the settlement type: loads the customer by id and sets the head's id
            // and object only if the cache finds it.
            BaseDataField dataField = payUnitField as BaseDataField;
            IViewService service = Kingdee.BOS.App.ServiceHelper.GetService<IViewService>();
            DynamicObject[] customers = service.LoadFromCache(this.Context, new object[] { FCustomerId }, dataField.RefFormDynamicObjectType);
            if (customers.Length > 0)
            {
                dataField.RefIDDynamicProperty.SetValue(dyobjBill, FCustomerId);
                dataField.DynamicProperty.SetValue(dyobjBill, customers[0]);
            }
        }
        #endregion
    }

    /// <summary>
    /// 结算方式VO类
    /// </summary>
    public class SettleTypeInfo
    {
        /// <summary>
        /// 内码
        /// </summary>
        public int FId { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public string FNumber { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string FName { get; set; }

        /// <summary>
        /// 支付类别
        /// </summary>
        public string FSettleCategory { get; set; }

        /// <summary>
        /// 手续费归属
        /// </summary>
        public string FPayChargePerson { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string FType { get; set; }

        /// <summary>
        /// 支付类型
        /// </summary>
        public string FPayType { get; set; }

        /// <summary>
        /// 是否需要手续费
        /// </summary>
        public char FIsNeedPayCharge { get; set; }

        /// <summary>
        /// 审核人内码
        /// </summary>
        public int FAuditorID { get; set; }

        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime FAuditDate { get; set; }

        /// <summary>
        /// 禁用状态
        /// </summary>
        public char FForbidStatus { get; set; }

        /// <summary>
        /// 禁用人内码
        /// </summary>
        public int FForbidderID { get; set; }

        /// <summary>
        /// 使用类别
        /// </summary>
        public string Ab { get; set; }

        /// <summary>
        /// 禁用日期
        /// </summary>
        public DateTime FForbidDate { get; set; }

        /// <summary>
        /// 结算方式类型Index
        /// </summary>
        public int BlncTypeIndex { get; set; }

        /// <summary>
        /// 系统预设
        /// </summary>
        public char FIsSYSPreset { get; set; }

        /// <summary>
        /// 积分比率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 不计点
        /// </summary>
        public char NotTaking { get; set; }

        /// <summary>
        /// 打印小票
        /// </summary>
        public char IsBillPrnt { get; set; }

        /// <summary>
        /// 自动弹开钱箱
        /// </summary>
        public char IsAutoOpenCashBox { get; set; }

        /// <summary>
        /// 找零优先
        /// </summary>
        public char IsNeedChange { get; set; }

        /// <summary>
        ///主表内码 
        /// </summary>
        public int FMasterID { get; set; }
    }

}
