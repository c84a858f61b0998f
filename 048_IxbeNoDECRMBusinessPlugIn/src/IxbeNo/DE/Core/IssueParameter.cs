/*
 * Bundles the business metadata with the primary keys of the records to send and the ids of the
 * target organizations, then turns them into a JSONObject. The setters are private, so only the
 * two constructors assign the properties, but the lists stay mutable, so callers can add keys or
 * organizations after construction. ToJSON reads the main organization field name from the
 * metadata.
 */
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.JSON;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 下发的参数
    /// </summary>
    public class IssueParameter
    {
        /// <summary>
        /// 业务元数据
        /// </summary>
        public virtual BusinessInfo BusinessInfo { get; private set; }
        /// <summary>
        /// 业务数据主键
        /// </summary>
        public virtual List<object> PkIds { get; private set; }

        /// <summary>
        /// 需要同步的组织
        /// </summary>
        public virtual List<string> DestOrgIds { get; private set; }

        /// <summary>
        /// Starts with empty lists, so ToJSON works before any key or organization is added.
        /// </summary>
        public IssueParameter(BusinessInfo businessInfo)
        {
            this.BusinessInfo = businessInfo;

            this.PkIds = new List<object>();
            this.DestOrgIds = new List<string>();
        }

        /// <param name="businessInfo">业务元数据，与下发中的保持一致</param>
        /// <param name="ids">业务数据主键，与下发中的保持一致</param>
        /// <param name="destOrgIds">需要同步的组织，与下发中的保持一致</param>
        public IssueParameter(BusinessInfo businessInfo, IEnumerable<object> ids, IEnumerable<string> destOrgIds)
        {
            this.BusinessInfo = businessInfo;
            // ToList builds new lists, so later changes to the source sequences do not reach this
            // object. A null sequence throws ArgumentNullException.
            this.PkIds = ids.ToList();
            this.DestOrgIds = destOrgIds.ToList();
        }
        /// <summary>
        /// 将下发参数转换成Json对象
        /// </summary>
        public virtual JSONObject ToJSON()
        {
            JSONObject jsonObject = new JSONObject();
            jsonObject.Add("BUSINESSINFO", this.BusinessInfo);
            jsonObject.Add("DESTORGIDS", this.DestOrgIds);
            // Keys go out as an array copied at this moment, while the organization ids go in as
            // the live list.
            jsonObject.Add("PKIDS", this.PkIds.ToArray());
            // This throws NullReferenceException when the metadata has no MainOrgField.
            jsonObject.Add("AuthorityOrgIdName", this.BusinessInfo.MainOrgField.FieldName);

            return jsonObject;
        }


    }
}
