namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcWorkShop
{ 
    /// <summary>
    /// Base for task tree nodes. Its properties are public, so subclasses and other code can read
    /// and set them.
    /// </summary>
    public abstract class TreeTask
    {
        #region 属性
        public long parentMaterialId { get; set; }
        public long materialId { get; set; }
        public string materialNumber { get; set; }
        public string materialName { get; set; }
        public int unitId { get; set; }
        public string unitNumber { get; set; }
        public string unitName { get; set; }
        public decimal unitQty { get; set; }
        #endregion
    }
}
