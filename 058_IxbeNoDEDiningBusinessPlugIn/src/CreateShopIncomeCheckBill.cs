/*
 * Lets a user pick a run of business dates and creates one shop income check bill per date. On
 * load, Init reads the latest existing bill date into MaxDateStr and proposes the day after it, or
 * yesterday when no bill exists. The add button runs AddCheckBill, which checks the range against
 * that stored date and today, lists the configured payment methods by settle category, and asks
 * for confirmation. Only a Yes answer calls CreateNewIncomeCheckBill, which inserts bills day by
 * day through IncomeCheckHelper before the window returns to its parent and closes.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.MFG.EntityHelper;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("门店收银对账单创建")] 
    public class CreateShopIncomeCheckBill : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Latest FBusDate read on load, or empty when there are no bills; AddCheckBill uses it to
        /// require the new range to start on the following day.
        /// </summary>
        string MaxDateStr;

        /// <summary>
        /// 窗体创建阶段触发，用于对界面进行初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            //一定要执行基类操作
            base.OnLoad(e);
            Init();
        }

        /// <summary>
        /// 界面操作控制
        /// </summary>
        /// <param name="e"></param>
        public override void ButtonClick(ButtonClickEventArgs e)
        {

            string key = e.Key.ToUpper();
            switch (key)
            {
                case "F_DE_BTN_ADD":
                    AddCheckBill();
                    break;
                default:
                    break;
            }
            base.ButtonClick(e);
        }

        /// <summary>
        /// 初始化日期控件
        /// </summary>
        private void Init()
        {
            //获取最大对账日期
            MaxDateStr = GetMaxCheckDate();
            // A null or empty result means no bill exists yet, so there is no earlier date to
            // continue from.
            if (string.IsNullOrEmpty(MaxDateStr))
            {
                View.ShowMessage("当前无对账单，将使用第一次创建的对账日期为期初日期！");
                //初始化前一天为起始范围
                Model.SetValue("FBeginDate", DateTime.Now.AddDays(-1));
                Model.SetValue("FEndDate", DateTime.Now.AddDays(-1));
                return;
            }
            //默认值为最大对账日期的次日
            DateTime dt = Convert.ToDateTime(MaxDateStr);
            // Defaults to the day after the latest bill: a latest date of the 10th puts the 11th
            // in both begin and end.
            DateTime date = dt.Date.AddDays(1);
            Model.SetValue("FBeginDate", date);
            Model.SetValue("FEndDate", date);
        }

        /// <summary>
        ///校验并创建对账日期
        /// </summary>
        private void AddCheckBill()
        {
            DateTime FBeginDate = Convert.ToDateTime(Model.GetValue("FBeginDate").ToString());
            DateTime FEndDate = Convert.ToDateTime(Model.GetValue("FEndDate").ToString());
            // Adding a day to the end counts both ends: the 1st to the 3rd gives 3 days and
            // passes, while the 1st to the 4th gives 4 and is refused. An end before the begin
            // gives zero or less and passes this check.
            TimeSpan span = FEndDate.AddDays(1) - FBeginDate;
            if (span.Days > 3)
            {
                View.ShowMessage("天数不能超过三天！");
                return;
            }
            // The end must be strictly before today, so yesterday is the newest date allowed.
            if (FEndDate >= DateTime.Now.Date)
            {
                View.ShowMessage("对账日期不能在当天或当天以后！");
                return;
            }

            if(!string.IsNullOrEmpty(MaxDateStr))
            {
                // With a latest bill on the 10th, the begin date must be the 11th, so gaps and
                // overlaps are refused. This is skipped when no bill exists, so the first range
                // may start anywhere.
                if (FBeginDate.AddDays(-1) != Convert.ToDateTime(MaxDateStr).Date)
                {
                    View.ShowMessage("对账日期应当与以往对账日期连续！");
                    return;
                }
            }
            //通过支付类型设置，获取系统已有的付款方式            
            DynamicObjectCollection result = GetAutoCheckFIncomeType();

            StringBuilder incomeTypeStrs = new StringBuilder();
            incomeTypeStrs.AppendLine("支付类别须与实际支付方式匹配，否则将影响对账数据的正确性！\n（例如：现金类别对应的支付方式须为实际现金收款）\n以下列出ERP系统中已经定义的支付方式，请检查并修正：\n");
            //付款类型非真正的付款方式，一个付款类型可以配置多个付款方式
            incomeTypeStrs.AppendFormat("现金类别：{0}\n", GetIncomeTypesStr(result, 1));
            // Each line lists the method names whose settle category equals the code, using the
            // same four codes that GetAutoCheckFIncomeType queries. A category with no methods
            // prints an empty list.
            incomeTypeStrs.AppendFormat("微信类别：{0}\n", GetIncomeTypesStr(result, 111));
            incomeTypeStrs.AppendFormat("支付宝类别：{0}\n", GetIncomeTypesStr(result, 110));
            incomeTypeStrs.AppendFormat("银行类别：{0}\n", GetIncomeTypesStr(result, 113));       

            // The dates are captured by this callback, and nothing is written unless the user
            // answers Yes.
            View.ShowMessage(incomeTypeStrs.ToString(), MessageBoxOptions.YesNo, answer =>
            {
                if (answer == MessageBoxResult.Yes)
                {
                    CreateNewIncomeCheckBill(FBeginDate, FEndDate);
                    this.View.ReturnToParentWindow("");
                    this.View.Close();
                }
            }, "");
        }

        /// <summary>
        /// 拼接支付类型信息
        /// </summary>
        /// <param name="result"></param>
        /// <param name="FSettleCategory"></param>
        /// <returns></returns>
        private string GetIncomeTypesStr(DynamicObjectCollection result,int FSettleCategory)
        {
            // The category is read as text and compared with the number's text, so 111 matches
            // only "111". Matching names are joined with a full-width comma, and the result is
            // empty when none match.
            return string.Join("，", result.
               Where(s => s.GetDynamicValue<string>("FSettleCategory") == FSettleCategory.ToString()).Select(s => s.GetDynamicValue<string>("FIncomeTypeName")));
        }

        /// <summary>
        /// 根据后台参数定义获取支付方式
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetAutoCheckFIncomeType()
        {
            // The left join keeps methods with no name in the user's locale, whose FIncomeTypeName
            // then comes back empty.
            string sqlStr = $@" select a.FNUMBER as BLNCTYPE,b.FNAME as FIncomeTypeName,a.FSettleCategory as FSettleCategory
                                          from T_BD_SETTLETYPE a
                                          left join T_BD_SETTLETYPE_L b
                                          on a.FID = b.FID and b.FLOCALEID = {this.Context.UserLocale.LCID}
                                          where a.FSettleCategory in (1,110,111,113)";
            return DBUtils.ExecuteDynamicObject(Context, sqlStr);
        }

        /// <summary>
        /// 检查对账日期是否存在
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        private bool IsExistCheckBillDate(DateTime beginDate,DateTime endDate)
        {
            string sqlStr = string.Format(@"select Count(*) from POS_BILL_IncomeChk
            where FBusDate Between '{0}' and '{1}'", beginDate.ToString("yyyy/MM/dd"), endDate.ToString("yyyy/MM/dd"));
            var result = DBUtils.ExecuteScalar<int>(Context, sqlStr, 0);
            if(result > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取最大对账日
        /// </summary>
        /// <returns></returns>
        private string  GetMaxCheckDate()
        {
            string sqlStr = string.Format(@"select MAX(FBusDate) from POS_BILL_IncomeChk");
            var result = DBUtils.ExecuteScalar<string>(Context, sqlStr, "");
            return result;
        }

        /// <summary>
        /// 创建新对账单
        /// </summary>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        private void CreateNewIncomeCheckBill(DateTime beginDate,DateTime endDate)
        {          
            TimeSpan span = endDate.AddDays(1) - beginDate;           

            // Inserts one bill per day with both ends included: the 1st to the 3rd gives a span of
            // 3 and inserts the 1st, 2nd and 3rd.
            for(int i = 0; i< span.Days; i++)
            {
                DateTime fBusDate = beginDate.AddDays(i);
                IncomeCheckHelper checkHelper = new IncomeCheckHelper(Context,true);
                checkHelper.InsertCheckBill(fBusDate);

            }
        }
    }
}
