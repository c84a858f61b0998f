using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Core.Args
{
    /// <summary>
    /// 加价公式入参实体
    /// </summary>
    [Serializable]
    public class AddtionArgs
    {
        private List<AddtionDetailArg> _addtionDetailArg;
        /// <summary>
        /// 加价表内码
        /// </summary>
        public long AddtionListId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 库存组织内码；
        /// </summary>
        public long StockOrgID { get; set; }
        /// <summary>
        /// Lazily created on first read, so callers can Add without a null check.
        /// </summary>
        public List<AddtionDetailArg> AddtionDetailArg
        {
            get
            {
                if (_addtionDetailArg == null)
                {
                    _addtionDetailArg = new List<AddtionDetailArg>();
                }
                return _addtionDetailArg;
            }
            set { _addtionDetailArg = value; }
        }
    }

    /// <summary>
    /// 加价详细信息
    /// </summary>
    [Serializable]
    public class AddtionDetailArg
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// 物料内码；
        /// </summary>
        public long MaterialId { get; set; }

        /// <summary>
        /// 物料主键ipk
        /// </summary>
        public long MaterialMasterId { get; set; }

        /// <summary>
        /// 数量；用于计算
        /// </summary>
        public decimal BaseQty { get; set; }

        /// <summary>
        /// 申请组织内码；
        /// </summary>
        public long ApplyOrgID { get; set; }

        /// <summary>
        /// 库存组织内码；
        /// </summary>
        public long StockOrgID { get; set; }

        /// <summary>
        /// 辅助属性信息，传动态对象
        /// </summary>
        public DynamicObject AuxProp { get; set; }

        /// <summary>
        /// 辅助属性id
        /// </summary>
        public long AuxPropId { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public string LotNo { get; set; }
    }

    /// <summary>
    /// Row links back to the matching AddtionDetailArg.Row.
    /// </summary>
    [Serializable]
    public class AddtionResult
    {
        public int Row { get; set; }

        // 加价率
        public decimal AddtionRate { get; set; }

        // 加价金额
        public decimal AddtionPrice { get; set; }
    }
}
