using System;

namespace IxbeNo.DE.Common.BusinessEntity.SCMS
{
	/// <summary>
	/// 市场费用售量控制参数类
	/// </summary>
	public class EstimateSalesItem
	{
		/// <summary>
		/// 门店ID
		/// </summary>
		public long Store { get; set; }

		/// <summary>
		/// 预计销售日期
		/// </summary>
		public DateTime Date { get; set; }

		/// <summary>
		/// 预估销售额
		/// </summary>
		public Decimal Amount { get; set; }
	}

	/// <summary>
	/// Empty internal class with no members.
	/// </summary>
	internal class MarketSaleQtyControlEntity
	{
	}

	/// <summary>
	/// 市场费用售量控制入参实体
	/// </summary>
	public class MarketSaleQtyControlArg
	{
		/// <summary>
		/// 组织Id
		/// </summary>
		public int FOrgId { get; set; }

		/// <summary>
		/// 部门Id
		/// </summary>
		public int FDeptId { get; set; }

		/// <summary>
		/// 方案Id
		/// </summary>
		public int FBusiSchemeId { get; set; }
		/// <summary>
		/// 分录Id
		/// </summary>
		public int FBusiSchemeEntryId { get; set; }
		/// <summary>
		/// 类型方案Id
		/// </summary>
		public int FBusiSchemeTypeId { get; set; }
		/// <summary>
		/// 物料ID
		/// </summary>
		public int FMaterialId { get; set; }
		/// <summary>
		/// 物料主数据
		/// </summary>
		public int FMasterId { get; set; }
		/// <summary>
		/// 单位Id
		/// </summary>
		public int FUnitId { get; set; }
		/// <summary>
		/// 申请量
		/// </summary>
		public decimal FQty { get; set; }
	}
	/// <summary>
	/// 市场费用售量控制返回结果
	/// </summary>
	public class MarketSaleQtyControlResult
	{
		/// <summary>
		/// 组织Id
		/// </summary>
		public int FOrgId { get; set; }

		/// <summary>
		/// 部门Id
		/// </summary>
		public int FDeptId { get; set; }

		/// <summary>
		/// 方案Id
		/// </summary>
		public int FBusiSchemeId { get; set; }
		/// <summary>
		/// 分录Id
		/// </summary>
		public int FBusiSchemeEntryId { get; set; }
		/// <summary>
		/// 类型方案Id
		/// </summary>
		public int FBusiSchemeTypeId { get; set; }
		/// <summary>
		/// 物料ID
		/// </summary>
		public int FMaterialId { get; set; }
		/// <summary>
		/// 物料主数据
		/// </summary>
		public int FMasterId { get; set; }
		/// <summary>
		/// 单位Id
		/// </summary>
		public int FUnitId { get; set; }
		/// <summary>
		/// 申请量
		/// </summary>
		public decimal FQty { get; set; }
		/// <summary>
		/// 是否超量，若否，不允许保存
		/// </summary>
		public bool FIsAllow { get; set; }
		/// <summary>
		/// 不允许原因
		/// </summary>
		public string FForbidReason { get; set; }
		/// <summary>
		/// 方案总量
		/// </summary>
		public decimal FTotalQty { get; set; }
		/// <summary>
		/// 当前组织已经申请数量
		/// </summary>
		public decimal FStoreQty { get; set; }
	}

	/// <summary>
	/// Request body for the analytics model service; Data is typed as object, so any serializable
	/// payload can be sent.
	/// </summary>
	public class QureyBigDataModelBodyEntity
	{
		public Int64 AppId { get; set; }

		public string CustomerId { get; set; }

		public string StoreId { get; set; }

		public string ModelId { get; set; }

		public DateTime AcqTime { get; set; }

		public object Data { get; set; }

		/// <summary>
		/// Number of days the request applies to; nothing here checks the range, so zero or
		/// negative values pass through unchanged.
		/// </summary>
		public int ApplyDays { get; set; }
	}
}
