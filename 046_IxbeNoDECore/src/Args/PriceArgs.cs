using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Core.Args
{
    /// <summary>
    /// Batch price lookup input; header organisation IDs sit beside per-row ones in PriceDetailArg.
    /// </summary>
    [Serializable]
    public class PriceArgs
    {
        private List<PriceDetailArg> _priceDetailArg;

        /// <summary>
        /// 价格表id
        /// </summary>
        public long PriceListId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }


        /// <summary>
        /// 主业务组织内码
        /// </summary>
        public long DispatchOrgID { get; set; }

        /// <summary>
        /// 库存组织内码
        /// </summary>
        public long StockOrgID { get; set; }

        /// <summary>
        /// Never returns null: the first read creates an empty list, so callers can Add without a
        /// check. Setting null resets it to a fresh list on the next read.
        /// </summary>
        public List<PriceDetailArg> PriceDetailArg
        {
            get
            {
                if (_priceDetailArg == null)
                {
                    _priceDetailArg = new List<PriceDetailArg>();
                }
                return _priceDetailArg;
            }
            set { _priceDetailArg = value; }
        }
    }

    /// <summary>
    /// Row ties each request line to the PriceResult with the same Row.
    /// </summary>
    [Serializable]
    public class PriceDetailArg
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
        /// 税率；
        /// </summary>
        public decimal TaxRate { get; set; }

        /// <summary>
        /// 基本数量；
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅助属性信息，传动态对象
        /// </summary>
        public DynamicObject AuxProp { get; set; }

        /// <summary>
        /// 辅助属性id
        /// </summary>
        public long AuxPropId { get; set; }

        /// <summary>
        /// 申请组织内码；
        /// </summary>
        public long ApplyOrgID { get; set; }

        /// <summary>
        /// 主业务组织内码；
        /// </summary>
        public long DispatchOrgID { get; set; }

        /// <summary>
        /// 库存组织内码；
        /// </summary>
        public long StockOrgID { get; set; }

        /// <summary>
        /// 基本币别内码
        /// </summary>
        public long CurrencyID { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public string LotNo { get; set; }

        /// <summary>
        /// 仓库库存过滤条件
        /// </summary>
        public string StockInventoryWhere { get; set; }
     

    }

    /// <summary>
    /// Row matches the PriceDetailArg.Row it answers; results are not positional.
    /// </summary>
    [Serializable]
    public class PriceResult
    {
        public int Row { get; set; }

        // 采购价格
        public decimal Price { get; set; }

        /// <summary>
        /// 行价税合计
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 价格系数
        /// </summary>
        public decimal PriceRatio { get; set; }

        /// <summary>
        /// 默认价格，当取不到其他价格时，用此价格
        /// </summary>
        public decimal DefaultPrice { get; set; }

        /// <summary>
        /// 报价上限
        /// </summary>
        public decimal UpperPrice { get; set; }

        /// <summary>
        /// 报价下限
        /// </summary>
        public decimal LowerPrice { get; set; }

        /// <summary>
        /// 核算字段的KEY
        /// </summary>
        public string CoreFieldKey { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal DiscountRate { get; set; }

        //应对上层插件调用的属性
        /// <summary>
        /// 税率
        /// </summary>
        public decimal TaxRate { get; set; }

        /// <summary>
        /// 价格单位
        /// </summary>
        public long PriceUnit { get; set; }
    }

    /// <summary>
    /// 折扣公式入参实体
    /// </summary>
    [Serializable]
    public class DiscountArgs
    {
        private List<DiscountDetailArg> _discountDetailArg;
        /// <summary>
        /// 折扣表内码
        /// </summary>
        public long DiscountListId { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate { get; set; }


        /// <summary>
        /// Lazily created like PriceDetailArg, so reads never yield null.
        /// </summary>
        public List<DiscountDetailArg> DiscountDetailArg
        {
            get
            {
                if (_discountDetailArg == null)
                {
                    _discountDetailArg = new List<DiscountDetailArg>();
                }
                return _discountDetailArg;
            }
            set { _discountDetailArg = value; }
        }
    }
    /// <summary>
    /// 折扣详细信息
    /// </summary>
    [Serializable]
    public class DiscountDetailArg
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
        /// 金额；用于计算折扣金额的
        /// </summary>
        public decimal AllAmount { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅助属性id
        /// </summary>
        public long AuxPropId { get; set; }
    }

    /// <summary>
    /// 折扣公式返回实体
    /// </summary>
    [Serializable]
    public class DiscountResult
    {
        private List<DiscountDetailResult> _discountDetail;

        /// <summary>
        /// 行号
        /// </summary>
        public int Row { get; set; }

        /// <summary>    
        /// 折扣合计
        /// </summary>
        public decimal TotalDiscount { get; set; }

        /// <summary>
        /// 折扣详细信息
        /// </summary>
        public List<DiscountDetailResult> DiscountDetail
        {
            // Lazily created on first read; assigning null gives a new empty list on the next
            // read.
            get
            {
                if (_discountDetail == null)
                {
                    _discountDetail = new List<DiscountDetailResult>();
                }
                return _discountDetail;
            }
            set { _discountDetail = value; }
        }

        /// <summary>
        /// 核算字段的KEY
        /// </summary>
        public string CoreFieldKey { get; set; }
    }

    [Serializable]
    public class DiscountDetailResult
    {
        /// <summary>
        /// 折扣项目
        /// </summary>
        public string DiscountItem { get; set; }

        /// <summary>
        /// 折扣类型
        /// </summary>
        public string DiscountType { get; set; }

        /// <summary>
        /// 根据
        /// </summary>
        public string DiscountAccording { get; set; }

        /// <summary>
        /// 计算方式
        /// </summary>
        public string ComputeMode { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal DiscountRate { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal AllAmount { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 折扣方向
        /// </summary>
        public string DiscountDirection { get; set; }
        /// <summary>
        /// 折后金额
        /// </summary>
        public decimal EndAmount { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 分录内码
        /// </summary>
        public long DiscountEntryId { get; set; }
    }

    /// <summary>
    /// 价格表结果
    /// </summary>
    [Serializable]
    public class PriceListResult
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// 价格表id
        /// </summary>
        public long PriceListId { get; set; }

        /// <summary>
        /// 核算字段的KEY
        /// </summary>
        public string CoreFieldKey { get; set; }
    }


    /// <summary>
    /// Plain field-backed properties; default values of 0 and false mean unset, since none are
    /// nullable.
    /// </summary>
    [Serializable]
    public class SalePriceFilterArgs
    {
        private long _orgId;
        private long _currencyId;
        private long _custId;
        private string _custTypeId;
        private long _deptId;
        private long _salegroupId;
        private long _salerId;
        private long _pricelistId;
        private bool _includetax;
        private DateTime _billdate;
        /// <summary>
        /// Stays 0 unless set.
        /// </summary>
        public long PriceListId
        {
            get { return _pricelistId; }
            set { _pricelistId = value; }
        }
        /// <summary>
        /// 销售组织
        /// </summary>
        public long OrgId
        {
            get { return _orgId; }
            set { _orgId = value; }
        }
        /// <summary>
        /// 币别
        /// </summary>
        public long CurrencyId
        {
            get { return _currencyId; }
            set { _currencyId = value; }
        }
        /// <summary>
        /// 客户
        /// </summary>
        public long CustId
        {
            get { return _custId; }
            set { _custId = value; }
        }
        /// <summary>
        /// 客户类型
        /// </summary>
        public string CustTypeId
        {
            get { return _custTypeId; }
            set { _custTypeId = value; }
        }
        /// <summary>
        /// 部门
        /// </summary>
        public long DeptId
        {
            get { return _deptId; }
            set { _deptId = value; }
        }
        /// <summary>
        /// 销售组
        /// </summary>
        public long SaleGroupId
        {
            get { return _salegroupId; }
            set { _salegroupId = value; }
        }
        /// <summary>
        /// 销售员
        /// </summary>
        public long SalerId
        {
            get { return _salerId; }
            set { _salerId = value; }
        }
        /// <summary>
        /// 是否含税
        /// </summary>
        public bool IncludeTax
        {
            get { return _includetax; }
            set { _includetax = value; }
        }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate
        {
            get { return _billdate; }
            set { _billdate = value; }
        }
    }
    /// <summary>
    /// 采购价格过过滤条件
    /// </summary>
    [Serializable]
    public class PurPriceFilterArgs
    {
        /// <summary>
        /// Unlike the sale filter, tax inclusion is a string here ("0" or "1" per its comment), not
        /// a bool.
        /// </summary>
        private long _orgId;
        private long _currencyId;
        private long _supplierId;
        private long _providerId;
        private long _pricelistId;
        private string _priceType;
        private DateTime _billdate;
        private string _isIncludedTax;

        public long PriceListId
        {
            get { return _pricelistId; }
            set { _pricelistId = value; }
        }
        /// <summary>
        /// 销售组织
        /// </summary>
        public long OrgId
        {
            get { return _orgId; }
            set { _orgId = value; }
        }
        /// <summary>
        /// 币别
        /// </summary>
        public long CurrencyId
        {
            get { return _currencyId; }
            set { _currencyId = value; }
        }
        /// <summary>
        /// 供应商
        /// </summary>
        public long SupplierId
        {
            get { return _supplierId; }
            set { _supplierId = value; }
        }
        /// <summary>
        /// 供货方
        /// </summary>
        public long ProviderId
        {
            get { return _providerId; }
            set { _providerId = value; }
        }
        /// <summary>
        /// 价格类型
        /// </summary>
        public string PriceType
        {
            get { return _priceType; }
            set { _priceType = value; }
        }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime BillDate
        {
            get { return _billdate; }
            set { _billdate = value; }
        }

        /// <summary>
        /// 是否含税（采购价格中使用：0：不含税；1：含税）
        /// </summary>
        public string IsIncludedTax
        {
            get { return _isIncludedTax; }
            set { _isIncludedTax = value; }
        }
    }
}
