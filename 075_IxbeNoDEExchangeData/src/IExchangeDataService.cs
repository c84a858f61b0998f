namespace IxbeNo.DE.ExchangeData
{

    /// <summary>
    /// 数据转储接口
    /// </summary>
    public interface IExchangeDataService
    {
        /// <summary>
        /// 获取待转储的数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="AcO">系统转储方案</param>
        /// <param name="task">需设置filter, PagerInfo.PageNo, PagerInfo.PageSize</param>
        /// <returns>待转储的数据</returns>
        object GetData(Kingdee.BOS.Context ctx, Model.ActionOut AcO, Model.TaskInfo task);


        /// <summary>
        /// 插入待转储的数据
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="AcI">系统转储方案</param>
        /// <param name="obj">待插入的数据</param>
        /// <returns>是否插入成功</returns>
        bool InsertData(Kingdee.BOS.Context ctx, Model.ActionIn AcI, object obj);
        
        /// <summary>
        /// 更新数据版本
        /// </summary>
        bool UpdateRowVersion(Kingdee.BOS.Context ctx, Model.ActionIn AcI);

        /// <summary>
        /// Reads the data version for the export side of a plan as a long, while UpdateRowVersion
        /// takes the import-side ActionIn, so a version is read and updated through different plan
        /// objects.
        /// </summary>
        long GetRowVersion(Kingdee.BOS.Context ctx, Model.ActionOut actionOut);

        /// <summary>
        /// 允许重写取转储文件名的逻辑
        /// </summary>
        Model.TransFileInfo GetTransFileInfo(Model.TaskInfo taskInfo);

        /// <summary>
        /// 数据转储专用, 增加该外部接口, 用于取方案明细的实际类型, 防止期初和实际共用一个转储方案.
        /// </summary>
        Model.TaskInfo[] GetOutDTSInfo(Kingdee.BOS.Context ctx, Model.ActionOut AcO);
    }
}
