namespace IxbeNo.DE.Update.Model
{
    /// <summary>
    /// Patch header keyed by patch_id, a long; publish_date is kept as a string, not a DateTime.
    /// </summary>
    public class Sys_PatchInfo
    {
        /// <summary>
        /// 补丁ID，补丁数据库主键
        /// </summary>
        public long patch_id = 0;
        /// <summary>
        /// 补丁号
        /// </summary>
        public string patch_no = null;
        /// <summary>
        /// 补丁名称
        /// </summary>
        public string patch_name = null;
        /// <summary>
        /// 补丁准备号
        /// </summary>
        public string prepatch_no = null;
        /// <summary>
        /// 补丁发布日期
        /// </summary>
        public string publish_date = null;
        /// <summary>
        /// 补丁内容
        /// </summary>
        public string patch_content = null;
        /// <summary>
        /// 补丁类型(0-常规补丁,1-脚本补丁)
        /// </summary>
        public byte patch_type = 0;
    }

   
}
