/*
 * Request body that SyncO2OManager serializes to JSON for the sync and shelf endpoints, with
 * property names kept exactly as written. data_info is typed object, so any payload shape can be
 * sent.
 */
using System.Collections.Generic;

namespace IxbeNo.DE.Core.O2O
{
    public class SyncContract
    {
        public string data_Type { get; set; }

        public string data_Name { get; set; }

        public object data_info { get; set; }

        /// <summary>
        /// 菜品或类别状态
        /// </summary>
        /// <remarks>比如菜品变成"上架"或"下架"状态</remarks>
        public string isAvailable { get; set; }

        /// <summary>
        /// 包房菜品列表
        /// </summary>
        public List<FoodInfo> goods { get; set; }

        /// <summary>
        /// 包房菜品分类
        /// </summary>
        public List<FoodKindInfo> goodsCategory { get; set; }
    }
}
