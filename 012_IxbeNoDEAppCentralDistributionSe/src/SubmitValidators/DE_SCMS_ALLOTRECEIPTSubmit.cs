/*
 * Adds a submit-time check to the store receipt bill. DE_SCMS_ALLOTRECEIPTSubmit registers
 * DE_SCMS_ALLOTRECEIPT_AbstractValidator on the header and requests the fields it uses. For each
 * bill, the validator reads the stock organization's FCDValidateControl mode and FIsShowIfAmount0
 * text. Unless the mode is "2" or the text lacks the form id, it reports every InStockEntry row
 * with a nonzero REALQTY, a zero RealAmount and GiveAway false. Unlike the out-stock and return
 * checks, no receivable/payable flag is consulted.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.List;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.SubmitValidators
{
    [Description("门店收货单")]
    public class DE_SCMS_ALLOTRECEIPTSubmit : AbstractOperationServicePlugIn
    {
        #region 插件扫描到该插件之后，会自动调用
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            DE_SCMS_ALLOTRECEIPT_AbstractValidator DE_SCMS_ALLOTRECEIPT_AbstractValidator = new DE_SCMS_ALLOTRECEIPT_AbstractValidator();
            DE_SCMS_ALLOTRECEIPT_AbstractValidator.AlwaysValidate = true;
            DE_SCMS_ALLOTRECEIPT_AbstractValidator.EntityKey = "FBillHead";
            e.Validators.Add(DE_SCMS_ALLOTRECEIPT_AbstractValidator);
        }

        /// <summary>
        /// 获取需要查询的字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These are the stock organization, quantity, amount and give-away keys that the
            // validator reads from each entry.
            e.FieldKeys.Add("FStockOrgId");
            e.FieldKeys.Add("FREALQTY");
            e.FieldKeys.Add("FRealAmount");
            e.FieldKeys.Add("FGiveAway");
        }

        #endregion
    }

    #region 控制校验：当系统配置中有选择某一个功能时候才会对配送的单据进行校验，否则不进行校验，功能名称可以在数据中查询
    public class DE_SCMS_ALLOTRECEIPT_AbstractValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            //定义服务
            ICommonService bailSaleOrderService = ServiceFactory.GetLocalService<ICommonService>();
            //把当前所要提交的单据取出来，遍历配送业务
            foreach (var dataEntity in dataEntities)
            {
                //获取单据的主数据
                long orgId =0;
                // This unboxing cast needs a long value, and a null or other type throws.
                orgId = (long)dataEntity.DataEntity["StockOrgId_Id"];
                string IsShowIfAmount0 = bailSaleOrderService.GetSystemProfile(Context, orgId, "DE_SCMS_SystemParameter", "FIsShowIfAmount0", false).ToString();//判断是否校验的功能名称
                // The mode defaults to 1. Per the inline note, "2" skips, "4" warns, and anything
                // else reports errors.
                string SystemProfileMode = bailSaleOrderService.GetSystemProfile(Context, orgId, "DE_SCMS_SystemParameter", "FCDValidateControl", 1).ToString();//1：严格，2：不校验，4：预警

                // A bill in mode "2" is passed over before the entries are read.
                if (SystemProfileMode != "2")
                {

                    ErrorLevel errLevel = ErrorLevel.Error;
                    if (SystemProfileMode == "4")
                    {
                        errLevel = ErrorLevel.Warning;//控制预警
                        
                    }

                    // Contains is a substring test, so DE_SCMS_ALLOTRECEIPT only has to appear
                    // somewhere in the parameter's text.
                    if (IsShowIfAmount0.Contains("DE_SCMS_ALLOTRECEIPT"))
                    {
                        /*把单据的关键信息带出来*/
                        //获取收货单明细数据
                        DynamicObjectCollection inStockEntry = (DynamicObjectCollection)dataEntity["InStockEntry"];
                       
                        decimal qty = new decimal(0);
                        decimal amount = new decimal(0);
                        // Example: REALQTY 4, RealAmount 0 and GiveAway false gives Math.Abs(4) !=
                        // 0 and Math.Abs(0) == 0, so the row is reported with its Seq at the
                        // chosen level. Setting GiveAway or a nonzero RealAmount lets the row
                        // pass.
                        foreach (var item in inStockEntry)
                        {
                            //赠品标识
                            var isFree = (bool)item["GiveAway"];
                            //数量
                            qty = Convert.ToDecimal(item["REALQTY"]);
                            //金额
                            amount = Convert.ToDecimal(item["RealAmount"]);
                            //数量不为0，要求单据中金额行金额不为0且该行不是赠品，则报错
                            if (Math.Abs(qty) != new decimal(0) && Math.Abs(amount) == new decimal(0) &&  !isFree)
                            {
                                //添加校验
                                validateContext.AddError(dataEntity.DataEntity, new ValidationErrorInfo(
                                           "",
                                           dataEntity.DataEntity["Id"].ToString(),
                                           dataEntity.DataEntityIndex,
                                           0,
                                           "001",
                                           "单据编号为" + dataEntity["BillNO"] + ",第" + item["Seq"] + "行数量不为0,金额为0！",
                                           "提交时检验",
                                           errLevel));
                            }
                        }
                    }
                }                  
            }          
        }
    }
    #endregion
}
