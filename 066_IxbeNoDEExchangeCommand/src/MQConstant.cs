/*
 * Builds the message-queue exchange and queue names used by the exchange service, prefixing each
 * with an optional mqPrefix setting that is read once when the type is first used. It also
 * supplies the exchange type names and an mqShare count.
 */
using System.Configuration;

namespace IxbeNo.DE.Exchange.Command
{
    /// <summary>
    /// 消息队列变量
    /// </summary>
    public class MQConstant
    {
        /// <summary>
        /// topic
        /// </summary>
        public static string Type_Topic = "topic";

        /// <summary>
        /// fanout
        /// </summary>
        public static string Type_Fanout = "fanout";

        /// <summary>
        /// direct
        /// </summary>
        public static string Type_Direct = "direct";
        /// <summary>
        /// headers
        /// </summary>
        public static string Type_Headers = "headers";

        private static string MQPrefix = "";
        private static int mqShare = 1;

        static MQConstant()
        {
            // The prefix lets several deployments share one broker, e.g. prefix "A." gives
            // exchange "A.IxbeNo.DE.Exchange".
            MQPrefix = ConfigurationManager.AppSettings["mqPrefix"] ?? "";
            // A missing key gives an empty string, which fails to parse, so mqShare falls back to
            // 1 in that case too, just as it does for text like "two".
            string tmpMqShare = ConfigurationManager.AppSettings["mqShare"] ?? "";
            if (!int.TryParse(tmpMqShare, out mqShare))
            {
                mqShare = 1; 
            }   
        }

        /// <summary>
        /// MQ Share
        /// </summary>
        public static int MQShare
        {
            get
            {
                return mqShare;
            }
        }
    

        /// <summary>
        /// These names are rebuilt on every read from MQPrefix, which does not change after the
        /// static constructor has run.
        /// </summary>
        public static string Exchange_ExchangeName
        {
            get
            {
                return MQPrefix + "IxbeNo.DE.Exchange";
            }
        }


        public static string Exchange_NoticeQueneName
        {
            get
            {
                return MQPrefix + "IxbeNo.DE.Exchange.NoticeQueneName";
            }
        }

        public static string Exchange_QueneName
        {
            get
            {
                return MQPrefix + "IxbeNo.DE.Exchange.Direct_QueneName";
            }
        }

        
        public static string Exchange_RoutingKey_UpLoad
        {
            get
            {
                return MQPrefix + "IxbeNo.DE.Exchange.Direct_Food_QueneName";
            }
        }

        /// <summary>
        /// Unlike the other names, the suffix carries no MQPrefix, so it stays the same whatever
        /// mqPrefix is configured.
        /// </summary>
        public static string Exchange_Suffix
        {
            get
            {
                return "IxbeNo.DE.Exchange";
            }
        }
    }
}
