namespace IxbeNo.DE.BossReport.DataClear.Properties
{
    /// <summary>
    /// 强类型资源类: 工具栏按钮的图片(见 Resources.resx)
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("IxbeNo.DE.BossReport.DataClear.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap 配置系统 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("配置系统"); } }
        internal static System.Drawing.Bitmap 启动系统 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("启动系统"); } }
        internal static System.Drawing.Bitmap 关闭系统 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("关闭系统"); } }
        internal static System.Drawing.Bitmap 启用任务 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("启用任务"); } }
        internal static System.Drawing.Bitmap 禁用任务 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("禁用任务"); } }
        internal static System.Drawing.Bitmap 配置任务 { get { return (System.Drawing.Bitmap)ResourceManager.GetObject("配置任务"); } }
    }
}
