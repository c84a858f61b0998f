namespace IxbeNo.DE.Exchange.Command
{
    /// <summary>
    /// 返回值
    /// </summary>
    public class ExchangeReturnCode
    {
        ///<summary>
        ///OK
        /// </summary>
        public static readonly int Exchange_OK = 10200;

        ///<summary>
        ///连接池不是Idle状态
        /// </summary>
        public static readonly int Exchange_Not_Idle_Con = 10204;

        ///<summary>
        ///连接匹配失败
        /// </summary>
        public static readonly int Exchange_Con_MatchFail = 10205;

        ///<summary>
        ///线程还未处理
        /// </summary>
        public static readonly int Exchange_Task_NotDeal = 10206;


        ///<summary>
        ///无数据
        /// </summary>
        public static readonly int Exchange_Empty = 10400;
        ///<summary>
        ///参数错误(数据名不允许为空)
        /// </summary>
        public static readonly int Exchange_Parameter_Error = 10401;

        ///<summary>
        ///数据不存在
        /// </summary>
        public static readonly int Exchange_NotExist = 10404;

        ///<summary>
        ///没有权限 no right
        /// </summary>
        public static readonly int Exchange_RightLess = 10403;

        ///<summary>
        ///其它错误
        /// </summary>
        public static readonly int Exchange_Error = 10500;

    }
}
