/*
 * Plain data shapes: WechatCouponEntity holds a coupon's id, type, name, validity dates, discount
 * rate, amount and public id. OrgIdInfoPermit wraps a code, a message and a list of site id/name
 * pairs.
 */
using System;
using System.Collections.Generic;

using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.App;
using Kingdee.BOS.Orm.DataEntity;

using IxbeNo.DE.Core.Wechat.Entity;
namespace IxbeNo.DE.Core.Wechat.Entity
{
    public class WechatCouponEntity
    {
        public int FCouponId { get; set; }

        public int FCouponType { get; set; }

        public string FCouponName { get; set; }

        public DateTime FBeginDate { get; set; }

        public DateTime FEndDate { get; set; }

        public decimal FDiscRate { get; set; }

        public decimal FDiscAmt { get; set; }

        public string FPublicId { get; set; }
    }

    public class OrgIdInfoPermit
    {
        public OrgIdInfoPermit()
        {
            // The list is created here, so data is never null on a newly constructed object.
            data = new List<OrgIdLst>();
        }
        public string code { get; set; }
        public string msg { get; set; }
        public List<OrgIdLst> data { get; set; }
    }

    public class OrgIdLst
    {
        public string siteId { get; set; }
        public string siteName { get; set; }
    }
}
