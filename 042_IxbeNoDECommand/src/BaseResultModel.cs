/*
 * Defines the response envelope returned by the commands. BaseResultModel carries a numeric code,
 * a message, an optional payload and the server time. Each subclass fixes the code to one
 * ReturnCode value with a default message that its overloads can replace. ReturnCode holds the
 * numeric codes that these subclasses and other callers use.
 */
using System;

namespace IxbeNo.DE.Command
{
    public class BaseResultModel
    {
        /// <summary>
        /// Leaves Code at 0 and Msg, Result and ServerTime null, because it does not chain to the
        /// three-argument constructor.
        /// </summary>
        public BaseResultModel()
        {
        }
        public BaseResultModel(int code)
            : this(code, "", null)
        { }
        public BaseResultModel(int code,string msg,object result )
        {

            Code = code;
            Msg = msg;
            Result = result;
            // Stamped from the server's local clock when the object is constructed, not when it is
            // sent, with a 24-hour hour and second precision.
            ServerTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// 返回码
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// 返回信息 
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 服务器时间
        /// </summary>
        public string ServerTime { get; set; }
        /// <summary>
        /// 返回结果
        /// </summary>
        public object Result { get; set; }

    }
    public class BusinessErrorResultModel : BaseResultModel
    {
        public BusinessErrorResultModel()
            : base(ReturnCode.Error, "服务器内部错误", null)
        { }

        public BusinessErrorResultModel(string msg)
            : base(ReturnCode.Error, msg, null)
        { }

        public BusinessErrorResultModel(string msg, object result)
            : base(ReturnCode.Error, msg, result)
        { }

    }
    /// <summary>
    /// Uses ReturnCode.Empty; the overload with a result still lets a caller attach a payload
    /// alongside the empty status.
    /// </summary>
    public class EmptyResultModel : BaseResultModel
    {
        public EmptyResultModel()
            : base(ReturnCode.Empty, "数据为空", null)
        { }

        public EmptyResultModel(string msg)
            : base(ReturnCode.Empty, msg, null)
        { }

        public EmptyResultModel(string msg, object result)
            : base(ReturnCode.Empty, msg, result)
        { }
    }
    public class ParameterErrorResultModel : BaseResultModel
    {
        public ParameterErrorResultModel()
            : base(ReturnCode.Parameter_Error, "请求参数错误", null)
        { }

        public ParameterErrorResultModel(string msg)
            : base(ReturnCode.Parameter_Error, msg, null)
        { }

        public ParameterErrorResultModel(string msg, object result)
            : base(ReturnCode.Parameter_Error, msg, result)
        { }
    }
    /// <summary>
    /// Codes are static readonly fields rather than constants, so they are read at run time and
    /// cannot appear in switch case labels or attribute arguments.
    /// </summary>
    public class ReturnCode
    {
     
        public static readonly int OK= 10200;
        public static readonly int Username_Or_Password_Error = 10201;
        public static readonly int Account_Disabled_Or_Cancel = 10202;
        public static readonly int Guest_OK = 10210;
        public static readonly int Guest_Need_Login = 10211;
        public static readonly int Empty = 10400;
        public static readonly int Parameter_Error = 10401;
        public static readonly int Token_Error = 10402;
        public static readonly int RightLess = 10403;
        public static readonly int NotExist = 10404;
        public static readonly int OperBusy = 10405;
        public static readonly int Exist = 10406 ;
        public static readonly int DueCode = 10407;
        public static readonly int OtherWhereLogin  = 10410;
        public static readonly int Error = 10500;
        /// <summary> 
        /// 短信验证码发送频次限制
        /// </summary>
        public static readonly int Sms_To_Limit = 15010;
     
    }
    public class RightLessResultModel : BaseResultModel
    {
        public RightLessResultModel()
            : base(ReturnCode.RightLess, "没有权限", null)
        { }
        /// <summary>
        /// Keeps the default no-permission message. With no string-only overload, new
        /// RightLessResultModel("x") also binds here and puts "x" in Result, not Msg.
        /// </summary>
        public RightLessResultModel( object result )
            : base(ReturnCode.RightLess, "没有权限", result)
        { }

        public RightLessResultModel( string msg ,object result )
            : base(ReturnCode.RightLess, msg, result)
        { }
    }
    public class SuccessResultModel : BaseResultModel
    {
        public SuccessResultModel()
            : base(ReturnCode.OK, "操作成功", null)
        { }
       
        /// <summary>
        /// With no string-only overload, new SuccessResultModel("done") resolves to this
        /// constructor: "done" becomes Result and Msg stays the default success text.
        /// </summary>
        public SuccessResultModel( object result )
            : base(ReturnCode.OK, "操作成功", result)
        { }
        public SuccessResultModel( string msg , object result )
            : base(ReturnCode.OK, msg, result)
        { }
    }


}
