/*
 * Blocks saving a requisition, sales outbound or purchase order bill when its entry rows link back
 * to a store goods-application bill whose FPAYSTATE is '2'. For each entity, the table names
 * chosen by its form type locate the entry collection and its link rows. The distinct source bill
 * ids from T_SCMS_ApplyGoolsEntry links go into one table-parameter query. The first entity with a
 * match gets an error, and validation of the remaining entities stops there.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata.EntityElement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
	/// <summary>
	/// 分销订单付款状态
	/// </summary>
	[HotUpdate]
	public class OrderPayStatusValidator : AbstractValidator
	{
		public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
		{
			if (dataEntities == null || dataEntities.Length <= 0)
			{
				return;
			}

			// Each tuple maps a form type name to its entry property and that entry's link
			// sub-collection. The lookup below ignores case, and each entity's type name must
			// match one of these entries.
			List<Tuple<string, string, string>> list = new List<Tuple<string, string, string>>();
			list.Add(new Tuple<string, string, string>("AskGoodsSum", "FEntity", "FEntity_Link")); // 零售门店门市要货单，下级索引到上级索引为“FEntity_Link”
			list.Add(new Tuple<string, string, string>("SAL_OUTSTOCK", "SAL_OUTSTOCKENTRY", "FEntity_Link")); // 销售出库单，下级索引到上级索引为“FEntity_Link”
			list.Add(new Tuple<string, string, string>("POOrder", "POOrderEntry", "FPOOrderEntry_Link")); // 采购订单，下级索引到上级索引为“FPOOrderEntry_Link”
			foreach (ExtendedDataEntity dataEntity in dataEntities)
			{
				var entryName = list.First(p => p.Item1.Equals(dataEntity.DataEntity.DynamicObjectType.Name, StringComparison.OrdinalIgnoreCase));
				var entryCollection = dataEntity[entryName.Item2] as DynamicObjectCollection; // 单据体
				// Flattens the link rows of every entry, keeps those whose source table is the
				// application entry table, and reduces them to distinct source bill ids; for
				// example, entries linked to bills 7, 7 and 9 yield {7, 9}.
				var sids = entryCollection.SelectMany(p => p[entryName.Item3] as DynamicObjectCollection) // 关联关系表体
					.Where(o => Convert.ToString(o["STableName"]).Equals("T_SCMS_ApplyGoolsEntry", StringComparison.OrdinalIgnoreCase))
					.Select(e => Convert.ToInt64(e["SBillId"]))
					.Distinct().ToArray();
				if (sids.Length == 0)
					//没有门店要货申请单关联，continue执行下一条数据
					continue;
				// The ids travel as one integer table parameter joined to T_SCMS_APPLYGOOLS, so
				// any number of ids needs a single query.
				string sql = string.Format(@"SELECT A.FID,A.FBILLNO FROM T_SCMS_APPLYGOOLS A INNER JOIN {0} B ON A.FID = B.FID Where A.FPAYSTATE='2' ",
						StringUtils.GetSqlWithCardinality(sids.Length, "@FID"));
				SqlParam param = new SqlParam("@FID", KDDbType.udt_inttable, sids);
				var ret = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text, param);
				if (ret != null && ret.Count > 0)
				{
					//表示该门店要货申请单已取消已退款，不允许保存
					var tips = string.Format("关联的门店要货申请单“{0}”已取消已退款，不允许保存。", Convert.ToString(ret[0]["FBILLNO"]));
					// The message names only the first matching bill number, even when several
					// linked applications match.
					var error = new ValidationErrorInfo("", dataEntity["Id"].ToString(), dataEntity.DataEntityIndex, dataEntity.RowIndex, "1", tips, "", ErrorLevel.Error);
					validateContext.AddError(dataEntity, error);
					return;//检查到有已有要货申请单生成单据时就终止，避免多个单同时转换时，提示信息混乱
				}
			}
		}
	}
}
