/*
 * Drives the card-consumption bill form. When the opener passes a comma-separated list of card
 * ids, each one becomes an entry row on a new bill. The settlement currency and exchange type are
 * filled from the organization. On save, an operator is required on row 0 and that operator's
 * password is checked through the inherited CheckPassword. A query also loads the POS food lines
 * behind a card journal bill into PosBillFoodDetail objects.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.CRM.ServiceHelper;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("卡消费表单插件")]
    public class CRMConsumeCardEdit: AbstractCYBillPlugIn
    {
        const string FPosBillDetail = "FPOSBILLDETAIL";
        /// <summary>
        /// Raw custom parameter "pkIdStr", captured in OnInitialize and read in AfterCreateNewData;
        /// when it is null, no entry rows are created.
        /// </summary>
        private object pkIdStr;
        /// <summary>
        /// 界面初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            DynamicFormOpenParameter openParameter = (DynamicFormOpenParameter)base.View.OpenParameter;
            pkIdStr = openParameter.GetCustomParameter("pkIdStr");     
            var serverUrl  = this.Context.ServerUrl;
        }
        /// <summary>
        /// 界面载入
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            
            base.OnLoad(e);
        }
        /// <summary>
        /// Orders a null left item first (even when both are null) and a null right item last, and
        /// otherwise compares food names with the culture-sensitive String.Compare.
        /// </summary>
        private int ComparePosFood(PosBillFoodDetail left, PosBillFoodDetail right)
        {
            if (left == null)
            {
                return -1;
            }

            if (right == null)
            {
                return 1;
            }

            return String.Compare(left.FOODNAME, right.FOODNAME);
        }
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            // Only a bill created the default way gets the currency defaults here; later
            // organization changes are handled in DataChanged.
            if (View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                //设置汇率和默认货币
                SetDefLocalCurrencyAndExchangeType();
            }
            if (pkIdStr !=null)
            {
                Entity entryEntity = this.View.Model.BillBusinessInfo.GetEntryEntity("FEntity");
                // For example "101,205" yields two rows: row 0 gets 101 and row 1 gets 205. Empty
                // segments are kept, so "101,,205" gives a middle row with an empty id.
                string[] fbillpkid = pkIdStr.ToString().Split(new char[] { ',' });
                for (int i = 0; i < fbillpkid.Count(); i++)
                {
                    base.Model.CreateNewEntryRow(entryEntity, i);
                    View.Model.SetValue("FGUESTCARDNOID", fbillpkid[i], i);
                    // Runs the field's update logic for each row, as if the id had been entered by
                    // hand.
                    View.InvokeFieldUpdateService("FGUESTCARDNOID",i);
                }
            }
            long FWorkSpaceID = Common.GetStationIdByMac(Context);
            View.Model.SetValue("FWorkSpaceID", FWorkSpaceID);
        }
        /// <summary>
        /// 工具栏按钮点击
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Unlike the back-card form, the base handler runs before the operator checks, so it
            // does not see the cancel set below.
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSAVE":
                case "TBSPLITSAVE":
                    // This expects the operator to be filled on row 0. If it is empty, the save is
                    // cancelled with a message; an empty password is checked as blank.
                    DynamicObject operUser = View.Model.GetValue("FUserId", 0) as DynamicObject;
                    if (operUser == null)
                    {
                        View.ShowMessage("请输入操作人！");
                        e.Cancel = true;
                        break;
                    }
                    // long.Parse throws if the operator's Id is not numeric.
                    long OperuserId = long.Parse((operUser["Id"]).ToString());
                    string OperUserPwd = Convert.ToString(View.Model.GetValue("FPassWord", 0));

                    //判断操作人密码是否正确
                    if (!this.CheckPassword(OperuserId, OperUserPwd, "密码输入错误，请重新输入！"))
                    {
                        e.Cancel = true;
                        break;
                    }
                   
                    break;

            }
        }
        /// <summary>
        /// 数据改变
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper()) {
                // A new organization refreshes the exchange type and settlement currency, in the
                // same way as on creation.
                case "FORGID":
                    //设置汇率和默认货币
                    SetDefLocalCurrencyAndExchangeType();
                    break;
            }
        }
        /// <summary>
        /// 设置本位币及本位币汇率类型，调用基础项目的通用设置方法
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {
           object FORGID=  View.Model.GetValue("FOrgId");
           // Passes the keys of the organization, exchange type and settlement currency fields so
           // the shared helper can read and write them on this form.
           DECommon.SetDefLocalCurrencyAndExchangeType(this, "FOrgId", "FExchangeTypeId", "FSettleCurrId", null);
        }
        /// <summary>
        /// 获取消费的商品列表
        /// </summary>
        /// <param name="posBillNo"></param>
        /// <returns></returns>
        private List<PosBillFoodDetail> GetPosBillFoodList(string posBillNo)
        {
            List<PosBillFoodDetail> li = new List<PosBillFoodDetail>();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select KL.FNAME as FOODGROUP,  f.* from T_CRM_CARDJOURNALACCOUNT t  ");
            sb.AppendLine("inner join POS_BILLFOOD f ");
            sb.AppendLine(@"left join POS_FOODDEF d on f.FOODID=d.FOODID
                                left join POS_FOODKIND k on d.KINDNO=k.FID
                                inner join POS_FOODKIND_L KL on k.FID=KL.FID");     
            // This ON clause closes the inner join of POS_BILLFOOD, with the kind joins nested
            // inside it. Because the join to POS_FOODKIND_L is inner, a food without a kind name
            // row drops out.
            sb.AppendLine("on t.FORGID=f.FSHOPID and t.FPOSBILLID=f.BILLID");
            // The bill number is bound as a parameter rather than concatenated into the text.
            sb.AppendLine(" where t.FBILLNO=@FBILLNO");
            sb.AppendLine("order by KL.FNAME, FOODNAME");

            var ds = DBServiceHelper.ExecuteDataSet(this.Context, sb.ToString(), new SqlParam("@FBILLNO", KDDbType.String, posBillNo));
            var dt = ds.Tables[0];
            // With no matching rows the list is returned empty, never null.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    PosBillFoodDetail posBillFoodDetail = new PosBillFoodDetail();
                    // Every column is copied as text, and a database null becomes an empty string
                    // through DBNull.ToString.
                    posBillFoodDetail.BILLID = dt.Rows[i]["BILLID"].ToString();
                    posBillFoodDetail.FOODID = dt.Rows[i]["FOODID"].ToString();
                    posBillFoodDetail.FOODNAME = dt.Rows[i]["FOODNAME"].ToString();
                    posBillFoodDetail.QTY = dt.Rows[i]["QTY"].ToString();
                    posBillFoodDetail.PRISE = dt.Rows[i]["PRISE"].ToString();
                    posBillFoodDetail.TOTALAMT = dt.Rows[i]["TOTALAMT"].ToString();
                    posBillFoodDetail.FOODGROUP = dt.Rows[i]["FOODGROUP"].ToString();
                    posBillFoodDetail.FEEL = dt.Rows[i]["FEEL"].ToString();
                    li.Add(posBillFoodDetail);
                }
            }
            return li;
        }

    }
    /// <summary>
    /// Text holder for one POS food line, filled column by column in GetPosBillFoodList.
    /// </summary>
    public class PosBillFoodDetail
    {
        /// <summary>
        /// 账单编号
        /// </summary>
        public string BILLID { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string FOODID { get; set; }
        /// <summary>
        /// 商品
        /// </summary>
        public string FOODNAME { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public string QTY { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public string PRISE { get; set; }
        /// <summary>
        /// 合计
        /// </summary>
        public string TOTALAMT { get; set; }
        /// <summary>
        /// 商品类别
        /// </summary>
        public string FOODGROUP { get; set; }
        public string FEEL { get; set; }

    }
}
