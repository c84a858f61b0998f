using IxbeNo.DE.CentralKitchen.Common.Core;
using System.Collections.Generic;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcWorkShop
{
    /// <summary>
    /// One bill-of-material component row for material issue, linked to its parent by
    /// parentMaterialId and holding its own child rows.
    /// </summary>
    public class TreeThrow : ITreeRoute
    {
        #region 基础数据
        /// <summary>
        /// 唯一标识 
        /// </summary>
        public long key { get; set; }
        
        /// <summary>
        /// BOM子项明细ID字段
        /// </summary>
        public int bomChildEntryID { get; set; }
        
        /// <summary>
        /// 父件，物料内码值
        /// </summary>
        public long parentMaterialId { get; set; }
        
        /// <summary>
        /// 子件，物料内码值
        /// </summary>
        public long materialId { get; set; }
        
        /// <summary>
        /// 子件，物料编码
        /// </summary>
        public string materialNumber { get; set; }
        
        /// <summary>
        /// 子件，物料名称
        /// </summary>
        public string materialName { get; set; }
        
        /// <summary>
        /// 子件，单位内码值
        /// </summary>
        public int unitId { get; set; }
        
        /// <summary>
        /// 子件，单位编码
        /// </summary>
        public string unitNumber { get; set; }
        
        /// <summary>
        /// 子件，单位名称
        /// </summary>
        public string unitName { get; set; }
        
        /// <summary>
        /// 子件数量
        /// </summary>
        public decimal unitQty { get; set; }
        
        /// <summary>
        /// 子
        /// </summary>
        public List<TreeThrow> child { get; set; }
        #endregion

        /// <summary>
        /// Filled by nothing in this class and separate for each node instance, so every node gets
        /// its own empty dictionary.
        /// </summary>
        public Dictionary<long, List<TreeThrow>> hash = new Dictionary<long, List<TreeThrow>>();

        /// <summary>
        /// Creates the child list on first use, so a leaf keeps a null child list until a node is
        /// added. Duplicates are not checked and keep their insertion order.
        /// </summary>
        public void AddChildNode(TreeThrow node)
        {
            if (child == null)
            {
                child = new List<TreeThrow>();
            }
            child.Add(node);
        }
    }

    /// <summary>
    /// One bill-of-material component row for output, shaped like TreeThrow but without the BOM
    /// entry ID and with bomType and nextSeq.
    /// </summary>
    public class TreeOutput : ITreeRoute
    {
        #region 基础数据

        public long key { get; set; }

        /// <summary>
        /// 父件，物料内码值
        /// </summary>
        public long parentMaterialId { get; set; }

        /// <summary>
        /// 子件，物料内码值
        /// </summary>
        public long materialId { get; set; }

        /// <summary>
        /// 子件，物料编码
        /// </summary>
        public string materialNumber { get; set; }

        /// <summary>
        /// 子件，物料名称
        /// </summary>
        public string materialName { get; set; }

        public string bomType { get; set; }

        /// <summary>
        /// 子件，单位内码值
        /// </summary>
        public int unitId { get; set; }

        /// <summary>
        /// 子件，单位编码
        /// </summary>
        public string unitNumber { get; set; }

        /// <summary>
        /// 子件，单位名称
        /// </summary>
        public string unitName { get; set; }

        /// <summary>
        /// 子件数量
        /// </summary>
        public decimal unitQty { get; set; }

        public int nextSeq { get; set; }

        /// <summary>
        /// 孩子节点
        /// </summary>
        public List<TreeOutput> child { get; set; }
        #endregion
        /// <summary>
        /// As in TreeThrow, child stays null until the first node is added, so readers must allow
        /// for null.
        /// </summary>
        public void AddChildNode(TreeOutput node)
        {
            if (child == null)
            {
                child = new List<TreeOutput>();
            }
            child.Add(node);
        }
    }
}
