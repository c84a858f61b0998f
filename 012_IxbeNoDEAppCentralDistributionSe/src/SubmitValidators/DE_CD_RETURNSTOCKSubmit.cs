/*
 * Adds a submit-time check to the distribution return bill. DE_CD_RETURNSTOCKSubmit registers
 * DE_CD_RETURNSTOCK_AbstractValidator on the header and asks for the fields it reads. Per bill,
 * the validator takes the stock organization's FCDValidateControl mode and FIsShowIfAmount0 text.
 * If the mode is not "2" and the text contains the form id, it reports each entry row with nonzero
 * RealQty, zero Amount, no IsFree mark and the finance ISGENFORIOS flag unset.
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
    [Description("配送退货单")]
    public class DE_CD_RETURNSTOCKSubmit : AbstractOperationServicePlugIn
    {
        #region 插件扫描到该插件之后，会自动调用
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            DE_CD_RETURNSTOCK_AbstractValidator DE_CD_RETURNSTOCK_AbstractValidator = new DE_CD_RETURNSTOCK_AbstractValidator();
            DE_CD_RETURNSTOCK_AbstractValidator.AlwaysValidate = true;
            DE_CD_RETURNSTOCK_AbstractValidator.EntityKey = "FBillHead";
            e.Validators.Add(DE_CD_RETURNSTOCK_AbstractValidator);
        }

        /// <summary>
        /// 获取需要查询的字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Lists the stock organization, finance flag, quantity, amount and free-item keys so
            // that the validator finds them on the submitted entities.
            e.FieldKeys.Add("FStockOrgId");
            e.FieldKeys.Add("FISGENFORIOS");
            e.FieldKeys.Add("FRealQty");
            e.FieldKeys.Add("FAmount");
            e.FieldKeys.Add("FIsFree");
        }

        #endregion
    }

    #region 控制校验：当系统配置中有选择某一个功能时候才会对配送的单据进行校验，否则不进行校验，功能名称可以在数据中查询
    public class DE_CD_RETURNSTOCK_AbstractValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            //定义服务
            ICommonService bailSaleOrderService = ServiceFactory.GetLocalService<ICommonService>();
            //把当前所要提交的单据取出来，遍历配送业务
            foreach (var dataEntity in dataEntities)
            {
                //获取单据的主数据
                long orgId = 0;
                // The value must be boxed as a long, because a null or other type makes this cast
                // throw.
                orgId = (long)dataEntity.DataEntity["StockOrgId_Id"];
                // The parameters are read per bill for that bill's own stock organization, so
                // bills of different organizations in one batch can get different treatment, and
                // each bill costs two parameter reads.
                string IsShowIfAmount0 = bailSaleOrderService.GetSystemProfile(Context, orgId, "DE_SCMS_SystemParameter", "FIsShowIfAmount0", false).ToString();//判断是否校验的功能名称

                string SystemProfileMode = bailSaleOrderService.GetSystemProfile(Context, orgId, "DE_SCMS_SystemParameter", "FCDValidateControl", 1).ToString();//1：严格，2：不校验，4：预警

                // With mode "2" the bill is skipped before any entry is read. Mode "4" lowers
                // reports to warnings, and every other value keeps ErrorLevel.Error.
                if (SystemProfileMode != "2")
                {

                    ErrorLevel errLevel = ErrorLevel.Error;
                    if (SystemProfileMode == "4")
                    {
                        errLevel = ErrorLevel.Warning;//控制预警
                    }

                    // This is a substring match, so it only needs DE_CD_RETURNSTOCK to occur
                    // somewhere in the parameter's text.
                    if (IsShowIfAmount0.Contains("DE_CD_RETURNSTOCK"))
                    {
                        /*把单据的关键信息带出来*/
                        //获取退货单明细数据
                        DynamicObjectCollection rETURNSTOCKENTRY = (DynamicObjectCollection)dataEntity["SAL_RETURNSTOCKENTRY"];
                        //获取单据金额页签数据
                        DynamicObjectCollection RETURNSTOCKFINS = (dataEntity["SAL_RETURNSTOCKFIN"] as DynamicObjectCollection);
                        decimal qty = new decimal(0);
                        decimal amount = new decimal(0);
                        // RETURNSTOCKFINS[0] is read for each row, so the finance collection must
                        // hold a row, and its flag applies to the whole bill. Math.Abs makes a
                        // quantity of -5 count like 5, and a row with quantity -5, amount 0, not
                        // free and the flag unset is reported with its Seq.
                        foreach (var item in rETURNSTOCKENTRY)
                        {
                            //赠品标识
                            var isFree = (bool)item["IsFree"];
                            //生成应收/应付单
                            var isGenForIOS = (bool)RETURNSTOCKFINS[0]["ISGENFORIOS"];
                            //数量
                            qty = Convert.ToDecimal(item["RealQty"]);
                            //金额
                            amount = Convert.ToDecimal(item["Amount"]);
                            //数量不为0，金额为0，不生成应收/应付单且该行不是赠品，则报错
                            if (Math.Abs(qty) != new decimal(0) && Math.Abs(amount) == new decimal(0) && !isGenForIOS && !isFree)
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
