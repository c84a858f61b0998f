/*
 * Carries one bill's organization details: the bill type, the bill and entry internal IDs, and the
 * organization's ID, number and name. Each property reads and writes its private field directly.
 * String fields start as empty strings rather than null, and IDs start at 0.
 */
namespace IxbeNo.DE.Core.STK
{
    public class BillOrgInfo
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        private string billType = "";

        public string BillType
        {
            get { return billType; }
            set { billType = value; }
        }

        /// <summary>
        /// 单据内码
        /// </summary>
        private long billId;

        public long BillId
        {
            get { return billId; }
            set { billId = value; }
        }

        /// <summary>
        /// 单据分录内码
        /// </summary>
        private long billEntryId;

        /// <summary>
        /// Stays 0 when the details describe the bill header rather than an entry.
        /// </summary>
        public long BillEntryId
        {
            get { return billEntryId; }
            set { billEntryId = value; }
        }

        /// <summary>
        /// 组织的ID
        /// </summary>
        private long orgId;

        public long OrgId
        {
            get { return orgId; }
            set { orgId = value; }
        }

        /// <summary>
        /// 组织编码
        /// </summary>
        private string orgNumber = "";

        public string OrgNumber
        {
            get { return orgNumber; }
            set { orgNumber = value; }
        }

        /// <summary>
        /// 组织名称
        /// </summary>
        private string orgCultureName = "";

        /// <summary>
        /// The public name OrgCurCultureName differs from its field orgCultureName, so any lookup
        /// by property name must use OrgCurCultureName.
        /// </summary>
        public string OrgCurCultureName
        {
            get { return orgCultureName; }
            set { orgCultureName = value; }
        }
    }
}
