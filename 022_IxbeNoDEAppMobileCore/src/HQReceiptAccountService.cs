/*
 * Lists the FItemOrgId of every entry line under receipt account headers that have the given
 * settlement type, document status 'C' and forbid status 'A'.
 */
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;

namespace IxbeNo.DE.App.Mobile.Core
{
	public class HQReceiptAccountService : IxbeNo.DE.Mobile.Contracts.IHQReceiptAccountService
	{
		public DynamicObjectCollection GetSamePayWayOrg(Context ctx, int settleTypeId)
		{
			StringBuilder sql = new StringBuilder();
			sql.AppendLine("select he.FItemOrgId");
			sql.AppendLine("from T_MOB_HQReceiptAccount h");
			sql.AppendLine("inner join T_MOB_HQReceiptAccountEntry he on h.FID = he.FID");
			// No DISTINCT is applied, so an organisation that sits on several matching lines comes
			// back once for each line.
			sql.AppendLine(string.Format("where h.FSETTLETYPEID = {0} and h.FDocumentStatus = 'C' and h.FForbidStatus = 'A'", settleTypeId));
			return DBUtils.ExecuteDynamicObject(ctx, sql.ToString(), (IDataEntityType)null);
		}
	}
}
