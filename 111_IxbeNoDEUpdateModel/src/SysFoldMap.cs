namespace IxbeNo.DE.Update.Model
{
    /// <summary>
    /// 补丁目录对应要更新的目录
    /// </summary>
   public  class SysFoldMap
    {
        /// <summary>
        /// 要更新的相对地址
        /// </summary>
        public string relativefile_Url = null;
        /// <summary>
        /// 补丁所属应用系统
        /// </summary>
      public int patch_Appid = 0;
        /// <summary>
        /// 补丁所属应用系统名称
        /// </summary>
      public string patch_Appname = null;
    }
}
