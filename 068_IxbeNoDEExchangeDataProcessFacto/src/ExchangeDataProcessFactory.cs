/*
 * Supplies the processing objects for exchange data. Each static method creates a new instance of
 * one fixed concrete class on every call and returns it through an interface type. An internal
 * enum gives numeric codes to the kinds of upstream request.
 */
using IxbeNo.DE.Exchange.Data.IProcess;
using IxbeNo.DE.Exchange.Data.UpDeal_Process;

namespace IxbeNo.DE.Exchange.Data.ProcessFactory
{
    public class ExchangeDataProcessFactory
    {
        public static IDataProcess GetDataProcess(int taskId)
        {
            return new UpDataDeal_Process();
        }

        public static IDataProcess GetDataProcessV2(int taskId)
        {
            return new UpDataTableDeal_ProcessV2();
        }

        public static IPostActionProcess GetActionProcess(string action)
        {
            return new ExecuteStoreProcedureProcess();
        }

        public static IDealPosBillDataV2Process GetDealPosBillDataV2Process(int taskId)
        {
            return new DealPosBillDataV2_Process();
        }
    }

    /// <summary>
    /// Each value is set explicitly, so every code stays fixed even though the bill entry, 103, is
    /// declared last.
    /// </summary>
    internal enum RequestType_UP
    {
        /// <summary>
        /// 上行：员工信息
        /// </summary>
        PSM_Employee_Up = 101,

        /// <summary>
        /// 上行：轻管家门店及系统参数设置
        /// </summary>
        POS_SysSet_UP = 102,

        /// <summary>
        /// 上行:桌位信息
        /// </summary>
        POS_BookInfo_UP = 104,

        /// <summary>
        /// 上行：上报运行日志
        /// </summary>
        SYS_Logs_UP = 105,

        /// <summary>
        /// 上行：菜品基本信息
        /// </summary>
        POS_FoodDef_UP = 106,

        /// <summary>
        /// 上行：POS消费单信息
        /// </summary>
        POS_Bill_UP = 103
    }
}
