/*
 * Identifies one customer card by one of several keys and turns that key into a SQL WHERE fragment
 * for a caller-supplied table alias. The constructor records which key idType selects, and
 * GetWhereStr switches on that value. String values are quoted only after passing through
 * EscapeSql. The two-argument overload differs only in how it treats idType 4.
 */
using Kingdee.BOS.ServiceHelper;
using System;

namespace IxbeNo.DE.App.Core.CRM
{
    /// <summary>
    /// 唯一标识客户卡结构体
    /// </summary>
    public struct CardIdentify
    {
        /// <summary>
        /// Both GetWhereStr overloads branch on idType, and any value other than 1 to 4 returns
        /// string.Empty.
        /// </summary>
        public int idType; // 1:guestCardId 2:guestCardNo 3:thirdPartyId 4:三个都有
        public int guestCardId; // 客户卡ID
        public string guestCardNo; // 客户卡号
        public char thirdPartyType; // 三方类型
        public string thirdPartyId; // 三方ID
        /// <summary>
        /// No GetWhereStr branch reads thirdPartyNo.
        /// </summary>
        public string thirdPartyNo;// 三方卡号，不能作为唯一标识

        public CardIdentify(int idType, int guestCardId = 0, string guestCardNo = "", char thirdPartyType = '1', string thirdPartyId = "", string thirdPartyNo = "")
        {
            this.idType = idType;
            this.guestCardId = guestCardId;
            this.guestCardNo = guestCardNo;
            this.thirdPartyType = thirdPartyType;
            this.thirdPartyId = thirdPartyId;
            this.thirdPartyNo = thirdPartyNo;
        }

        /// <summary>
        /// 返回唯一性过滤语句
        /// </summary>
        /// <param name="alias"></param>
        /// <returns></returns>
        public string GetWhereStr(string alias)
        {
            string whereStr = string.Empty;

            switch (idType)
            {
                // guestCardId is an int, so it is written unquoted; for example, alias "t" with id
                // 5 gives " t.FID=5".
                case 1: whereStr = string.Format(" {0}.FID={1}", alias, guestCardId); break;
                case 2: whereStr = string.Format(" {0}.FNumber='{1}'", alias, EscapeSql(guestCardNo)); break;
                // thirdPartyType is a char, so it is turned into a one-character string before
                // quoting.
                case 3: whereStr = string.Format(" {0}.FTHIRDPARTYTYPE ='{1}'  and {0}.FTHIRDPARTYID='{2}'", alias, EscapeSql(thirdPartyType.ToString()), EscapeSql(thirdPartyId)); break;
                // Case 4 builds the same filter as case 3, on third-party type plus third-party
                // id.
                case 4: whereStr = string.Format(" {0}.FTHIRDPARTYTYPE ='{1}'  and {0}.FTHIRDPARTYID='{2}'", alias, EscapeSql(thirdPartyType.ToString()), EscapeSql(thirdPartyId)); break;//这个地方先不取综合判断，因为三方卡号不是唯一的，万一三方方卡号重了，会取到三方卡id正确的，但是三方卡号是其他人的
                default: break;
            }

            return whereStr;
        }

        /// <summary>
        /// 返回唯一性过滤语句，此重载方式是为了处理企业客户卡创建的，因为有客户卡号才能唯一标识
        /// </summary>
        /// <param name="alias"></param>
        /// <param name="customerType">3:企业客户</param>
        /// <returns></returns>
        public string GetWhereStr(string alias, int customerType)
        {
            string whereStr = string.Empty;

            switch (idType)
            {
                case 1: whereStr = string.Format(" {0}.FID={1}", alias, guestCardId); break;
                case 2: whereStr = string.Format(" {0}.FNumber='{1}'", alias, EscapeSql(guestCardNo)); break;
                case 3: whereStr = string.Format(" {0}.FTHIRDPARTYTYPE ='{1}'  and {0}.FTHIRDPARTYID='{2}'", alias, EscapeSql(thirdPartyType.ToString()), EscapeSql(thirdPartyId)); break;
                case 4:
                    // For enterprise customers in case 4 the card number is the key instead; for
                    // example, guestCardNo "A1" with alias "t" gives " t.FNumber='A1' ".
                    if (customerType == (int)MemberCardCusType.EnterpriseCustomer)
                    {
                        whereStr = string.Format(" {0}.FNumber='{1}' ", alias, EscapeSql(guestCardNo));
                    }
                    else
                    {
                        whereStr = string.Format(" {0}.FTHIRDPARTYTYPE ='{1}'  and {0}.FTHIRDPARTYID='{2}'", alias, EscapeSql(thirdPartyType.ToString()), EscapeSql(thirdPartyId));
                    }
                    break;//这个地方先不取综合判断，因为三方卡号不是唯一的，万一三方方卡号重了，会取到三方卡id正确的，但是三方卡号是其他人的
                default: break;
            }

            return whereStr;
        }

        private static string EscapeSql(string value)
        {
            // Doubling each single quote keeps a value such as a'b inside the literal as 'a''b'. A
            // null value stays null, and string.Format writes it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
