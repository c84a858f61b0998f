/*
 * Holds three property bags: the access settings for a CRM call (url, client id and token), a
 * member and user record that also carries a result code, a success flag and a message, and a food
 * price scheme row. None of them holds logic or validation, so every value is whatever the code
 * that fills it sets.
 */
namespace IxbeNo.DE.Common.BusinessEntity.CRM
{
    public class CRMAccessParamInfo
    {
        public string Url { get; set; }

        public string ClientID { get; set; }

        public string Token { get; set; }
    }


    public class MemberAndUserInfo
    {
        public int FID { get; set; }

        public string UserName { get; set; }

        public string Phone { get; set; }

        public int AddressId { get; set; }

        public int Code { get; set; }

        /// <summary>
        /// Success, Code and Message sit beside the user fields, so one object carries both the
        /// user data and a result.
        /// </summary>
        public bool Success { get; set; }

        public string Message { get; set; }
        public string Password { get; set; }
    }

    public class FoodPriceSchemeInfo
    {
        public string FSCNO { get; set; }
        public string FoodPriceNo { get; set; }
        public string Date { get; set; }
        public string BeginTime { get; set; }
        public string EndTime { get; set; }
        public string FoodID { get; set; }
        public string FoodNo { get; set; }
        public string RoomTypeNo { get; set; }
        public int ShopID { get; set; }
        public string ShopNo { get; set; }
        public int FDelete { get; set; }
        public decimal FoodPrice { get; set; }
    }
}
