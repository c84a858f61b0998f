using Kingdee.BOS;
using Kingdee.BOS.JSON;
using Kingdee.BOS.App;
using Kingdee.BOS.Orm.DataEntity;

using IxbeNo.DE.Core.Wechat.Entity;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Core.Wechat
{
    /// <summary>
    /// 餐饮对接营销数据实体
    /// </summary>
    public class WechatTemplateMessage
    {
        /// <summary>
        /// The operator type enum is stored as its integer value because itype is sent as a number.
        /// </summary>
        public WechatTemplateMessage(int ntype, string incode, WechatOperatorType itype,
            int shopid, string shopname, string fposflowid, decimal value, decimal score,
            decimal curvalue, decimal cursocre, string message)
        {
            this.ntype = ntype;
            this.incode = incode;
            // The enum is cast to int so the message carries the numeric operation code.
            this.itype = (int)itype;
            this.shopid = shopid;
            this.shopname = shopname;
            this.fposflowid = fposflowid;
            this.value = value;
            this.score = score;
            this.curvalue = curvalue;
            this.curscore = cursocre;
            this.message = message;
            // Both constructors set msg_push, so every message is sent as that request type unless
            // changed afterwards.
            this.action_name = "msg_push";
        }

        public WechatTemplateMessage()
        {
            // A message built with this constructor has all amounts at zero and only the request
            // type set.
            this.action_name = "msg_push";
        }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int ntype { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string incode { get; set; }

        /// <summary>
        /// 操作类型;1:消费;2:会员充值;3:冲正操作;4:退卡;5:退会员费用;6:积分操作;7:金额+积分操作
        /// </summary>
        public int itype { get; set; }

        /// <summary>
        /// 微信订单返回的文档分录ID
        /// </summary>
        public long shopid { get; set; }

        /// <summary>
        /// 门店名称/操作人姓名
        /// </summary>
        public string shopname { get; set; }

        /// <summary>
        /// POS流水号
        /// </summary>
        public string fposflowid { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        public decimal value { get; set; }

        /// <summary>
        /// 积分(ntype等于2或6时必传)
        /// </summary>
        public decimal score { get; set; }

        /// <summary>
        /// 当前消费后会员卡余额(ntype等于2或7时必传)
        /// </summary>
        public decimal curvalue { get; set; }

        /// <summary>
        /// 当前消费后会员卡积分(ntype等于6或7时必传)
        /// </summary>
        public decimal curscore { get; set; }

        /// <summary>
        /// 扣减优惠券等消息(json字符串)
        /// </summary>
        public string message { get; set; }

        /// <summary>
        ///微信请求类型：msg_push pos会员新增，修改，充值，消费信息请求
        /// </summary>
        public string action_name { get; set; }

        /// <summary>
        ///事务Id
        /// </summary>
        public string event_tag { get; set; }

        /// <summary>
        /// 公共号
        /// </summary>
        public string publicid { get; set; }

        /// <summary>
        /// 操作之前卡余额
        /// </summary>
        public decimal beforevalue { get; set; }

        /// <summary>
        /// 操作之后卡余额
        /// </summary>
        public decimal presentvalue { get; set; }

        /// <summary>
        /// 冻结金额
        /// </summary>
        public decimal freezeamt { get; set; }
    }


    /// <summary>
    /// 微信推送消息返回实体
    /// </summary>
    public class ReturnMsgModel
    {
        /// <summary>
        /// 1正常支付，2消费冲正，3充值冲正，5退卡，7积分消费
        /// </summary>
        public int ntype { get; set; }

        /// <summary>
        /// 操作人编号
        /// </summary>
        public string incode { get; set; }

        /// <summary>
        /// 操作之后卡余额
        /// </summary>
        public decimal curvalue { get; set; }

        /// <summary>
        /// 当前金额
        /// </summary>
        public decimal value { get; set; }
    }
}
