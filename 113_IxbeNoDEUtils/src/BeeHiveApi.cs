/*
 * Plain data classes that JSON replies are read into. JsonInfo holds an error code with English
 * and Chinese descriptions and an array of UserInfo records in data. It also holds the same user
 * fields (is_exist, uid, email, name, phone) at top level, next to errorCode and errorMsg. A
 * name-based serializer can therefore fill it whether a reply nests the user under data or puts
 * the user fields beside the error fields.
 */
using System;






namespace IxbeNo.DE.Utils

{
    public class UserInfo

    {

        public string email { get; set; }

        public Int32 is_exist { get; set; }

        public string name { get; set; }

        public string phone { get; set; }

        public Int64 uid { get; set; }



    }

    public class JsonInfo

    {

        /// <summary>

        /// 错误码

        /// </summary>

        public Int32 errcode { get; set; }

        /// <summary>

        /// 错误码对应的英文描述

        /// </summary>

        public string description { get; set; }



        /// <summary>

        /// 错误码对应的中文描述

        /// </summary>

        public string description_cn { get; set; }

        /// <summary>

        /// 用户主体信息

        /// </summary>

        public UserInfo[] data { get; set; }



        public Int32 errorCode { get; set; }



        public string errorMsg { get; set; }

        public Int32 is_exist { get; set; }
        public  Int64 uid { get; set; }
        public string email { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        
        
        
    }
    
    
}
