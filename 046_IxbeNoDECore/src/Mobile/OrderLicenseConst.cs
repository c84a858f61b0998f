using System;

namespace IxbeNo.DE.Core.Mobile
{
    /// <summary>
    /// Edition lookup tables: the Base* arrays belong to the basic edition and the Standard* arrays
    /// to the standard edition. The fields are readonly, but the array elements can still be
    /// overwritten by any caller.
    /// </summary>
    public class OrderLicenseConst
    {
        /// <summary>
        /// 商店直通车模板编码
        /// </summary>
        public static readonly String[] LicModuleCodes = { "", "CY_DHJC", "CY_DHJC_Plus" };
        /// <summary>
        /// 基础版试用版模板Id
        /// </summary>
        public static readonly String[] Base = { "10877" };
        /// <summary>
        /// 标准版试用Id
        /// </summary>
        public static readonly String[] Standard = { "10971" };

        /// <summary>
        /// 基础版模板模块
        /// </summary>
        public static readonly String[] BaseModules = {
            "SwitchShop"    //切换门店
            ,"Order"    ///订单列表
            , "ReceivingReport" //收货报表
            , "ReturnReport"    //退货报表
            , "TaskReminder"    //收货任务表
            , "Balance"    //结算账户
            , "Buy"     //进货管理
            , "Config"    //设置
            , "Feedback"    //意见反馈
            , "About"    //关于
            , "Notice"    //公告
        };

        /// <summary>
        /// 标准版模板模块
        /// </summary>
        public static readonly String[] StandardModules = {
            "PurchaseInStock"      //采购入库                          
            ,   "PurchaseOutStock"  //采购出库
            ,   "Inventory"         //即时库存
            ,   "InventoryWarn" //库存预警
            ,   "InventoryCheck" //车间配货
            ,   "InventoryCheckResult"//配货结果
            ,"Transfer"//仓库调拨
            ,"InventoryDamage"//报损出库
        };

        /// <summary>
        /// 基础版模板接口
        /// </summary>
        public static readonly String[] BaseApis = {
            "QUERYCONTEXT"  //获取基础资料
            ,"ISOFFICIALLICENSE" //是否正式授权
            ,"MODULEAUTHSERVICE"//模块权限
            ,"COMMONQUERY"  //通用查询
            ,"COMMONSAVE"   //通用保存
            ,"COMMONSUBMIT"   //通用提交
            ,"COMMONAUDIT"   //通用审核
            ,"COMMONUNAUDIT"   //通用反审核
            ,"COMMONDELETE"   //通用删除
            ,"COMMONPUSH"  //通用下推
            ,"INVENTORYSERVICE" //查询仓库
            , "PERMISSIONSERVICE" //查询仓库权限
            , "DELIVERYPRICESERVICE"//配送价
            ,"CONVERTSERVICE"       //单位换算
            ,"ORDERDATESERVICE"       //订货可选日期
            ,"TASKSERVICE"      //收货任务表 
            ,"BRIEFTASKSERVICE"      //收货任务表 
            , "ORDERPARAMSERVICE"      //订货参数
            ,"BALANCEACCOUNTSERVICE"     //我的账户  
            ,"BALANCEDETAILSERVICE"      //余额明细
            , "RECHARGESERVICE"      //充值
            , "RECHARGERESULTSERVICE"      //充值明细
            , "ONLINEPAYSERVICE"      //在线支付
            , "ONLINEPAYRESULTSERVICE"      //在线支付明细
            ,"DELIVERYORGSERVICE"//交货组织
            ,"SWITCHORGSERVICE"//切换组织
            ,"GETOPENID"//获取openid
            ,"GETJSSDKCONFIG"//获取jssdk配置信息
            ,"DELIVERYMETHODSERVICE"//配送方式
            ,"DELIVERYCALCRULE"//配送计算规则
            ,"CANSALEQTYSERVICE"
            ,"SELPOINTEXCHANGERULE"
            ,"POINTEXCHANGE"
            ,"SELACCOUNTTYPESORT"
            ,"UPDACCOUNTTYPESORT"
            ,"ISDRAWCASH"
            ,"GETMATERIAL"//获取商品信息
            ,"ATTACHMENTDELETE"
            ,"ATTACHMENTQUERY"//附件列表查询
            ,"ATTACHMENTUPLOAD" //附件上传
            ,"CANCELORDER"//取消订单
            ,"NOTICESERVICE"//公告
            ,"ADVERTISEIMGSERVICE"//广告图片
            ,"ISCANSALEQTYENOUGHSERVICE"//库存是否足够
            ,"MARKETSALEQTYCONTROL"//市场销售总量控制
            ,"COMMONVIEW"//通用详情
            ,"AUXPROPERTYQUERY"//辅助属性
            ,"COMMONQUERYAUXPROP"//辅助属性列表
            ,"COMMONBASEDATAQUERY"//通用基础数据查询
            ,"FINDWORKFLOW"//工作流查询
            , "COMMONATTACHUPLOAD" //通用附件上传
            , "TEMPPICTUREUPLOAD" //临时图片上传
            , "TEMPPICTUREDELETE" //临时图片删除
            , "TEMPPICTURELOAD" //临时图片加载
            , "GETEXPECTQTY" //期初欠货
            , "STOREORDERPAYMENTSERVICE" //门店订货-支付
            , "LOTNUMBERGENSERVICE" //批号生成
            , "SYSTEMPROFILEQUERY" //系统系列参数
            , "SYSTEMPARAMSERVICE" //系统系列参数
        };

        /// <summary>
        /// 标准版模板接口
        /// </summary>
        public static readonly String[] StandardApis = {
            "INVENTORYCHECKSERVICE"//即时库存
            , "PURCHASEPRICELISTSERVICE"//采购价目表
            , "PURCHASEPRICESERVICE" //采购价目
        }; 
    }
}
