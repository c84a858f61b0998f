/*
 * When store requisition bills are pushed to distribution outbound bills, each entry row whose
 * material is flagged CanOrderOnly is replaced by rows of the materials mapped to it. The row's
 * base-unit quantity is split over those materials in priority order, according to available
 * inventory. OnAfterCreateLink collects these materials per stock organization, loads the mapping
 * table per organization, queries inventory once for all mapped materials, rewrites the rows,
 * reloads their material objects and renumbers Seq. Mapped Material objects are shared across all
 * virtual materials of an organization, so their remaining stock is used up across rows in entry
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM.Args;
using IxbeNo.SCM.ServiceHelper;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDOutStock
{
	// 源实体标识：IxbeNo.DE.App.CentralDistribution.ServicePlugIn.CDOutStock.ConvertForVirtualMateriel
	/// <summary>
	/// 门店要货申请单、门店要货申请汇总单下推配送出库单虚拟物料转化为映射物料
	/// </summary>
	[Description("门店要货申请单、门店要货申请汇总单下推配送出库单虚拟物料转化为映射物料")]
	public class ConvertForVirtualMateriel : AbstractConvertPlugIn
	{
		/// <summary>
		/// 单据体标识
		/// </summary>
		private const string EntryEntityKey = "FEntity";
		/// <summary>
		/// 单据头标识
		/// </summary>
		private const string HeadEntityKey = "FBillHead";
		/// <summary>
		/// 序号字段标识
		/// </summary>
		private const string SeqFieldKey = "Seq";

		/// <summary>
		/// This override and the next two only call the base implementation.
		/// </summary>
		public override void OnBeforeFieldMapping(BeforeFieldMappingEventArgs e)
		{
			base.OnBeforeFieldMapping(e);
		}

		public override void OnFieldMapping(FieldMappingEventArgs e)
		{
			base.OnFieldMapping(e);
		}

		public override void OnQueryBuilderParemeter(QueryBuilderParemeterEventArgs e)
		{
			base.OnQueryBuilderParemeter(e);
		}

		public override void OnAfterCreateLink(CreateLinkEventArgs e)
		{
			base.OnAfterCreateLink(e);
			if (e.TargetExtendedDataEntities == null)
			{
				return;
			}
			var extendBillHeadDatas = e.TargetExtendedDataEntities.FindByEntityKey(HeadEntityKey);
			var extendBillEntryDatas = e.TargetExtendedDataEntities.FindByEntityKey(EntryEntityKey);
			if (extendBillHeadDatas == null || extendBillHeadDatas.Length <= 0)
			{
				return;
			}
			// needsMappingEntryRows keeps every matching row, while virtualMaterialList holds one
			// Material per material, master and stock organization. Two entry rows of one material
			// under one organization add two rows but only one Material.
			var needsMappingEntryRows = new List<ExtendedDataEntity>();
			var virtualMaterialList = new List<Material>();
			foreach (var item in extendBillEntryDatas)
			{
				var materialObj = item["MaterialID"] as DynamicObject;
				if (materialObj == null)
				{
					continue;
				}
				var materielDining = materialObj["DEBD_MaterialDining"] as DynamicObjectCollection;
				// Only the first element of the material's DEBD_MaterialDining collection is
				// checked.
				if (!Convert.ToBoolean(materielDining[0]["CanOrderOnly"]))
				{
					continue;
				}
				long materialId = Convert.ToInt64(materialObj["Id"]);
				long materialMasterId = Convert.ToInt64(materialObj["msterID"]);
				// The stock organization is read from the head row that owns this entry row.
				long stockOrgId = Convert.ToInt64((item.DataEntity.Parent as DynamicObject)["StockOrgId_Id"]);
				if (!virtualMaterialList.Exists(p => p.MaterialId == materialId && p.MaterialMasterId == materialMasterId && p.StockOrgId == stockOrgId))
				{
					var material = new Material
					{
						MaterialId = materialId,
						MaterialMasterId = materialMasterId,
						MaterialName = materialObj["Name"].ToString(),
						StockOrgId = stockOrgId,
					};
					virtualMaterialList.Add(material);
				}
				needsMappingEntryRows.Add(item);
			}
			if (virtualMaterialList.Count == 0)
			{
				return;
			}
			// Mapping data is read per stock organization of the virtual materials' heads.
			var actualMaterialList = new List<Material>();
			foreach (var stockOrgId in virtualMaterialList.Select(p => p.StockOrgId).Distinct().ToList())
			{
				var materielMappingDataEntry = GetMaterielMappingDataEntry(new List<long> { stockOrgId });
				// actualMaterialList is shared across this loop, so all mapped materials end up in
				// one list for the inventory query.
				SetMappingMaterialList(virtualMaterialList.Where(p => p.StockOrgId == stockOrgId).ToList(), actualMaterialList, materielMappingDataEntry);
			}
			// A single inventory call covers all mapped materials, and each result is matched back
			// by the row number that GetGetInvStock assigns.
			var InvStockResults = GetGetInvStock(actualMaterialList);
			SetActualMaterialBaseUnitQty(actualMaterialList, InvStockResults);
			var newExtendedDataEntitys = new List<ExtendedDataEntity> { };
			// Fills newExtendedDataEntitys with the rows it adds.
			ReplaceVirtualMaterial(extendBillEntryDatas, e, needsMappingEntryRows, virtualMaterialList, newExtendedDataEntitys);
			// When no row was added, for example because no mapped material had stock, the method
			// ends here without reloading materials or renumbering.
			if (newExtendedDataEntitys == null || newExtendedDataEntitys.Count <= 0)
			{
				return;
			}
			var materialField = e.TargetBusinessInfo.GetField("FMaterialID") as BaseDataField;
			var viewService = ServiceHelper.GetService<IViewService>();
			// New rows carry only MaterialId_Id, so the full material objects are loaded from
			// cache by distinct id, using the object type referenced by FMaterialID.
			var materielList = viewService.LoadFromCache(Context, newExtendedDataEntitys.Select(p => Convert.ToInt64(p["MaterialId_Id"])).Distinct().Cast<object>().ToArray(), materialField.RefFormDynamicObjectType);
			foreach (var item in newExtendedDataEntitys)
			{
				// Each new row gets the loaded object whose Id equals its MaterialId_Id.
				item.DataEntity["MaterialId"] = materielList.FirstOrDefault(p => Convert.ToInt64(p["Id"]) == Convert.ToInt64(item["MaterialId_Id"]));
			}
			ModifyRowIndexAndSeq(e);
		}

		/// <summary>
		/// Numbers the SAL_OUTSTOCKENTRY rows of every head from 1 in collection order, so that
		/// inserted and removed rows do not leave Seq values out of sequence.
		/// </summary>
		private void ModifyRowIndexAndSeq(CreateLinkEventArgs e)
		{
			var extendBillHeadDatas = e.TargetExtendedDataEntities.FindByEntityKey(HeadEntityKey);
			foreach (var item in extendBillHeadDatas){
				var billItem = (item.DataEntity["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection);
				int seq = 1;
				foreach (var entryItem in billItem)
				{
					entryItem[SeqFieldKey] = seq;
					seq++;
				}
			}
		}

		/// <summary>
		/// 替换虚拟物料
		/// </summary>
		/// <param name="extendBillEntryDatas"></param>
		/// <param name="e"></param>
		/// <param name="needsMappingEntryRows"></param>
		/// <param name="virtualMaterialList"></param>
		/// <param name="newExtendedDataEntitys"></param>
		private void ReplaceVirtualMaterial(ExtendedDataEntity[] extendBillEntryDatas, CreateLinkEventArgs e
			, List<ExtendedDataEntity> needsMappingEntryRows, List<Material> virtualMaterialList, List<ExtendedDataEntity> newExtendedDataEntitys)
		{
			// For each row to map, its BaseUnitQty is allocated over the mapped materials. One
			// cloned row per allocated material is appended after the head's existing entries, and
			// the original row is then removed from both the entry collection and the extended
			// set.
			DynamicObject materialObj;
			Material material;
			Dictionary<long, decimal> actualMaterialList;
			DynamicObject parentObj;
			DynamicObjectCollection parentBillEntryEntry;
			int newEntrySeq;
			foreach (var entryRow in needsMappingEntryRows)
			{
				materialObj = entryRow["MaterialID"] as DynamicObject;
				long materialId = Convert.ToInt64(materialObj["Id"]);
				long materialMasterId = Convert.ToInt64(materialObj["msterID"]);
				material = virtualMaterialList.FirstOrDefault(p => p.MaterialId == materialId && p.MaterialMasterId == materialMasterId && p.StockOrgId == Convert.ToInt64((entryRow.DataEntity.Parent as DynamicObject)["StockOrgId_Id"]));
				// Allocation reduces the shared remaining stock, so a later row of the same
				// material sees only what earlier rows left.
				actualMaterialList = material.NeedsActualMappingMaterial(Convert.ToDecimal(entryRow["BaseUnitQty"]));
				parentObj = entryRow.DataEntity.Parent as DynamicObject;
				parentBillEntryEntry = parentObj["SAL_OUTSTOCKENTRY"] as DynamicObjectCollection;
				// Starting at Count appends the new rows. For example, with three entries, a row
				// mapped to two materials adds rows at indexes 3 and 4, which become 2 and 3 once
				// the original is removed.
				newEntrySeq = (parentBillEntryEntry).Count;
				// An empty allocation adds no rows, and the original row is still removed below.
				if (actualMaterialList.Count >= 1)
				{
					foreach (var actualMaterialRow in actualMaterialList)
					{
						//基于克隆行 构建一行新数据
						var newRow = new ExtendedDataEntity((DynamicObject)Kingdee.BOS.Orm.OrmUtils.Clone(entryRow.DataEntity, false, true), entryRow.DataEntityIndex, newEntrySeq, entryRow.SubRowIndex, entryRow.BillNo);
						newRow.DataEntity["MaterialId_Id"] = actualMaterialRow.Key;
						newRow.DataEntity["BaseUnitQty"] = actualMaterialRow.Value;
						(parentBillEntryEntry).Insert(newEntrySeq, newRow.DataEntity);
						// Registering the row in the extended set lets the caller reload its
						// material afterwards.
						e.TargetExtendedDataEntities.AddExtendedDataEntities(EntryEntityKey, new ExtendedDataEntity[] { newRow });
						newExtendedDataEntitys.Add(newRow);
						newEntrySeq++;
					}
				}
				(parentBillEntryEntry).Remove(entryRow.DataEntity);
				e.TargetExtendedDataEntities.RemoveExtendedDataEntity(EntryEntityKey, entryRow);
			}
		}

		/// <summary>
		/// 设置实体物料的库存中基本单位即时库存
		/// </summary>
		/// <param name="actualMaterialList"></param>
		/// <param name="InvStockResults"></param>
		private void SetActualMaterialBaseUnitQty(List<Material> actualMaterialList, List<GetInvStockResult> InvStockResults)
		{
			// Finds each material's inventory result by its row number and sets both the stock
			// quantity and the remaining quantity to it, so allocation starts from the full
			// available stock.
			GetInvStockResult invStockResult;
			foreach (var material in actualMaterialList)
			{
				invStockResult = InvStockResults.FirstOrDefault(p => p.Row == material.row);
				material.RemainderStockBaseUnitQty = material.StockBaseUnitQty = invStockResult.StockBaseUnitQty;
			}
		}

		/// <summary>
		/// 调用库存查询服务
		/// </summary>
		/// <param name="actualMaterialList"></param>
		/// <returns></returns>
		private List<GetInvStockResult> GetGetInvStock(List<Material> actualMaterialList)
		{
			// Builds one inventory request row per material, numbering rows from 0 and storing
			// each number on its material so results can be matched later.
			var stockDetailArgs = new List<GetInvStockDetailArg>();
			int row = 0;
			GetInvStockDetailArg stockDetailArg;
			foreach (var material in actualMaterialList)
			{
				stockDetailArg = new GetInvStockDetailArg
				{
					MaterialId = material.MaterialId,
					MaterialMasterId = material.MaterialMasterId,
					StockOrgId = material.StockOrgId,
					Row = material.row = row
				};
				row++;
				stockDetailArgs.Add(stockDetailArg);
			}
			var invStockArgs = new GetInvStockArgs
			{
				BillFormId = "SAL_OUTSTOCK",
				StockDetailArg = stockDetailArgs
			};
			return StockServiceHelper.GetInvStock(Context, invStockArgs);
		}

		/// <summary>
		/// 设置物料映射
		/// </summary>
		/// <param name="virtualMaterialList"></param>
		/// <param name="actualMaterialList"></param>
		/// <param name="MaterielMappingDataEntry"></param>
		private void SetMappingMaterialList(List<Material> virtualMaterialList, List<Material> actualMaterialList, DynamicObjectCollection MaterielMappingDataEntry)
		{
			// For each virtual material, finds the mapping entry whose material is that virtual
			// material. The entries whose PARENTROWID equals its ROWID, ordered by ascending
			// Priority, become its mapped materials. Throws when either lookup finds nothing.
			DynamicObject mappingParentObj, MaterielMappingObj;
			List<DynamicObject> mappingMaterialObjs;
			List<Material> mappingMaterialList;
			foreach (var virtualMaterial in virtualMaterialList)
			{
				mappingParentObj = (from p in MaterielMappingDataEntry
									where Convert.ToInt64(p["MaterialId_Id"]) == virtualMaterial.MaterialId
									select p).FirstOrDefault();
				if (mappingParentObj == null)
				{
					throw new KDException("JALMEREN_MaterielMapping", string.Format("物料{0}未设置物料关系映射", virtualMaterial.MaterialName));
				}
				MaterielMappingObj = mappingParentObj["MaterialId"] as DynamicObject;
				var rowId = Convert.ToString(mappingParentObj["ROWID"]);
				mappingMaterialObjs = (from p in MaterielMappingDataEntry
									   where Convert.ToString(p["PARENTROWID"]) == rowId
									   orderby Convert.ToInt32(p["Priority"]) ascending
									   select p).ToList();
				if (mappingMaterialObjs == null || mappingMaterialObjs.Count == 0)
				{
					throw new KDException("JALMEREN_MaterielMapping", string.Format("物料{0}未设置物料关系映射", MaterielMappingObj["Name"].ToString()));
				}
				mappingMaterialList = new List<Material>();
				foreach (var materialObj in mappingMaterialObjs)
				{
					var mappingMaterialObj = materialObj["MaterialId"] as DynamicObject;
					long materialId = Convert.ToInt64(mappingMaterialObj["Id"]);
					long materialMasterId = Convert.ToInt64(mappingMaterialObj["msterID"]);
					var model = new Material
					{
						MaterialId = materialId,
						MaterialMasterId = materialMasterId,
						StockOrgId = virtualMaterial.StockOrgId,
					};
					// A material already mapped for this stock organization reuses the existing
					// object, so all virtual materials mapped to it draw on one stock balance.
					if (actualMaterialList.Exists(p => p.MaterialId == materialId && p.MaterialMasterId == materialMasterId && p.StockOrgId == virtualMaterial.StockOrgId))
					{
						mappingMaterialList.Add(actualMaterialList.FirstOrDefault(p => p.MaterialId == materialId && p.MaterialMasterId == materialMasterId && p.StockOrgId == virtualMaterial.StockOrgId));
						continue;
					}
					mappingMaterialList.Add(model);
					actualMaterialList.Add(model);
				}
				virtualMaterial.mappingMaterialList = mappingMaterialList;
			}
		}

		/// <summary>
		/// 获取物料映射表信息
		/// </summary>
		/// <param name="orgIds"></param>
		/// <returns></returns>
		private DynamicObjectCollection GetMaterielMappingDataEntry(List<long> orgIds)
		{//JALMEREN_MaterielMapping
			// Loads mapping bills with document status C, forbid status A and a use organization
			// in orgIds. Only the MappingEntry of the first returned bill is used, and finding no
			// bill throws.
			var oQLFilter = new OQLFilter();
			oQLFilter.Add(new OQLFilterHeadEntityItem() { EntityKey = HeadEntityKey, FilterString = string.Format("FDOCUMENTSTATUS='C' and FForbidStatus='A' and FUSEORGID in ({0}) ", string.Join(",", orgIds)) });

			var selectorItems = new List<SelectorItemInfo>();
			selectorItems.Add(new SelectorItemInfo("FUseOrgId"));
			selectorItems.Add(new SelectorItemInfo("FROWID"));
			selectorItems.Add(new SelectorItemInfo("FPARENTROWID"));
			selectorItems.Add(new SelectorItemInfo("FMaterialId"));
			selectorItems.Add(new SelectorItemInfo("FPriority"));

			var objs = BusinessDataServiceHelper.LoadFromCache(Context, "JALMEREN_MaterielMapping", selectorItems, oQLFilter);
			if (objs == null || objs.Length == 0)
			{
				throw new KDException("JALMEREN_MaterielMapping", "未设置物料关系映射表！");
			}
			var MaterielMappingDataEntry = objs[0]["MappingEntry"] as DynamicObjectCollection;
			return MaterielMappingDataEntry;
		}
	}

	/// <summary>
	/// Describes one material under a stock organization. Virtual materials use
	/// mappingMaterialList, while mapped materials carry row, StockBaseUnitQty and
	/// RemainderStockBaseUnitQty.
	/// </summary>
	class Material
	{
		/// <summary>
		/// 库存组织id
		/// </summary>
		public long StockOrgId { get; set; }
		/// <summary>
		/// 物料id
		/// </summary>
		public long MaterialId { get; set; }

		public long MaterialMasterId { get; set; }
		/// <summary>
		/// 物料名称
		/// </summary>
		public string MaterialName { get; set; }
		/// <summary>
		/// 序号
		/// </summary>
		public int row { get; set; }
		/// <summary>
		/// 已映射物料列表
		/// </summary>
		public List<Material> mappingMaterialList { get; set; }
		/// <summary>
		/// 基本单位
		/// </summary>
		public long BaseUnitId { get; set; }
		/// <summary>
		/// 库存基本单位数量
		/// </summary>
		public decimal StockBaseUnitQty { get; set; }
		/// <summary>
		/// 剩余的库存数量
		/// </summary>
		public decimal RemainderStockBaseUnitQty { get; set; }
		/// <summary>
		/// 获取需要映射的实体物料
		/// </summary>
		/// <param name="needsBaseUnitQty"></param>
		/// <returns></returns>
		public Dictionary<long, decimal> NeedsActualMappingMaterial(decimal needsBaseUnitQty)
		{
			// Walks mappingMaterialList in its priority order, skipping materials with no
			// remaining stock and taking from each until the need is covered. Example: a need of
			// 10 with remainders A 4, B 0 and C 20 gives A 4 and C 6, leaving C with 14. If total
			// remaining stock is below the need, the result sums to less than the need.
			Dictionary<long, decimal> actualMaterialList = new Dictionary<long, decimal>();
			var remainingNeedQty = needsBaseUnitQty;
			foreach (var mappingMaterial in this.mappingMaterialList)
			{
				if(mappingMaterial.RemainderStockBaseUnitQty <= 0)
				{
					continue;
				}
				// An exact match takes all remaining stock of this material and stops.
				if (remainingNeedQty <= mappingMaterial.RemainderStockBaseUnitQty)
				{
					actualMaterialList.Add(mappingMaterial.MaterialId, remainingNeedQty);
					mappingMaterial.RemainderStockBaseUnitQty = mappingMaterial.RemainderStockBaseUnitQty - remainingNeedQty;
					break;
				}
				else
				{
					actualMaterialList.Add(mappingMaterial.MaterialId, mappingMaterial.RemainderStockBaseUnitQty);
					remainingNeedQty = remainingNeedQty - mappingMaterial.RemainderStockBaseUnitQty;
					mappingMaterial.RemainderStockBaseUnitQty = 0;
				}
			}
			return actualMaterialList;
		}
	}
}
