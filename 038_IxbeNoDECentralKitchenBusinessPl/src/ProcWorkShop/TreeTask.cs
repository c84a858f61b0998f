namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcWorkShop
{ 
    /// <summary>
    /// Base for task tree nodes. Its properties are private, so subclasses and other code cannot
    /// read or set them.
    /// </summary>
    public abstract class TreeTask
    {
        #region 属性
        private long parentMaterialId { get; set; }
        private long materialId { get; set; }
        private string materialNumber { get; set; }
        private string materialName { get; set; }
        private int unitId { get; set; }
        private string unitNumber { get; set; }
        private string unitName { get; set; }
        private decimal unitQty { get; set; }
        #endregion
    }
}
