using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Core.TALNOVEL
{
    /// <summary>
    /// 批量替代设置选项
    /// </summary>
    public class FCCBatchSubStitueOption
    {
        /// <summary>
        /// 替代设置行
        /// </summary>
        public DynamicObjectCollection MainReplaceMaterialRows { get; set; }
        /// <summary>
        /// 替代标识
        /// </summary>
        public string ReplaceID { get; set; }
        /// <summary>
        /// 计算来源标识
        /// </summary>
        public string ComputeId { get; set; }
        /// <summary>
        /// 生产组织
        /// </summary>
        public long UseOrgId { get; set; }
        /// <summary>
        /// 物料范围 - 物料ID分类
        /// </summary>
        public List<long> mainMaterialIdList { get; set; }
        /// <summary>
        /// 物料范围 - BOMID
        /// </summary>
        public List<long> BomIds { get; set; }
        /// <summary>
        /// 物料ID - 起
        /// </summary>
        public string FoodIdFrom { get; set; }
        /// <summary>
        /// 物料ID - 终
        /// </summary>
        public string FoodIdTo { get; set; }
        /// <summary>
        /// bom创建时间 - 起
        /// </summary>
        public DateTime BeginCreateDate { get; set; }
        /// <summary>
        /// bom创建时间 - 终
        /// </summary>
        public DateTime EndCreateDate { get; set; }

        /// <summary>
        /// BOM创建人
        /// </summary>
        public List<long> CreatorIds { get; set; }
        /// <summary>
        /// BOM审核人
        /// </summary>
        public List<long> ApproverIds { get; set; }
        /// <summary>
        /// 替代性质
        /// </summary>
        public FCCSubType SubType { get; set; }
    }
}
