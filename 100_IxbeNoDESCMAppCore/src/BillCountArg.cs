namespace IxbeNo.DE.SCM.App.Core
{
    /// <summary>
    /// 查询单据参数
    /// </summary>
    public class BillCountArg
    {
        /// <summary>
        /// 表单ID
        /// </summary>
        public string FFormID { get; set; }
    }
}
