/*
 * Generates lot numbers for goods on a mobile document through the platform's lot coding rules.
 * Execute checks and deserializes posData into LotNumberGenReqArgs and stores formId and the BOS
 * context in fields. It then lets a form-specific builder fill an in-memory view with one header
 * and one entry row per material. The builder hands back the form's BusinessInfo, its FLot
 * LotField and the entry rows. Those go to StockServiceHelper.GenerateLotMasterByCodeRule. The
 * builders read _formId and _bosContext, so they work only after Execute has set both.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.JSON;
using System.Web;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM.STK;
using Kingdee.BOS.Core;
using IxbeNo.SCM.ServiceHelper;
using IxbeNo.DE.App.Mobile.Core;
using IxbeNo.DE.Mobile.Web.API;

namespace IxbeNo.DE.Mobile.Web.API.Helper
{
    /// <summary>
    /// 批号自动生成
    /// </summary>
    public partial class LotNumberGenService : MobileApiServiceBase
    {
        
        /// <summary>
        /// Proxy view of the document that the builder creates and fills; the header DynamicObject
        /// and BusinessInfo are read back from it.
        /// </summary>
        private IxbeNo.DE.App.Mobile.Core.BosViewProxyService _bosViewProxyService;

        /// <summary>
        /// Set at the start of Execute and read by the builder when it creates the view and by the
        /// lot generation call.
        /// </summary>
        private Kingdee.BOS.Context _bosContext;

        /// <summary>
        /// Set at the start of Execute; the builder opens its view with this form id.
        /// </summary>
        private string _formId;

        public override JSONObject Execute(string formId, string posData, Kingdee.BOS.Context bosContext, System.Web.HttpContext context)
        {
            this._formId = formId;
            this._bosContext = bosContext;

            if (string.IsNullOrWhiteSpace(posData))
            {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format("参数posData不允许为空"));
            }

            var lotNumberGenReqArgs = KDObjectConverter.DeserializeObject<LotNumberGenReqArgs>(posData);
            // A missing or empty material list stops the request here with InvalidParam, an empty
            // JSONArray and a prompt to add goods first, before any view is built.
            if (lotNumberGenReqArgs.MaterialDetailList == null || lotNumberGenReqArgs.MaterialDetailList.Count == 0)
            {
                return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, new JSONArray(), "请先添加商品", "");
            }
            BusinessInfo businessInfo = null;
            LotField lotField = null;
            ExtendedDataEntity[] extendedDataEntities = null;
            // Only "STK_InStock" has a builder; any other formId returns InvalidParam naming that
            // form, and no view is created or lot generated.
            switch (formId)
            {
                
                case "STK_InStock":
                    this.BuildPurcaseStockInLotNumberParams(lotNumberGenReqArgs, ref businessInfo, ref lotField, ref extendedDataEntities);
                    break;
                default:
                    return BaseFunc.GetCommonResponse(ResponseCode.InvalidParam, null, ResponseMessage.InvalidParam, string.Format("暂未适配单据{0}的批号获取", formId));
            }

            // Receives the entry rows picked out by the builder together with the FLot field
            // definition; the generated numbers come back in CodeNumbers.
            var genLotResult = StockServiceHelper.GenerateLotMasterByCodeRule(_bosContext, businessInfo, lotField, extendedDataEntities);
            var msg = this.WrapperResponseMessage(lotNumberGenReqArgs, genLotResult);

            // The code is PartSuccess whether or not every row got a number; the detail is left to
            // the message from WrapperResponseMessage.
            return BaseFunc.GetCommonResponse(ResponseCode.PartSuccess, genLotResult.CodeNumbers, msg, "");
        }

        private void BuildPurcaseStockInLotNumberParams(LotNumberGenReqArgs lotNumberGenReqArgs,
            ref BusinessInfo businessInfo,
            ref LotField lotField,
            ref ExtendedDataEntity[] extendedDataEntities)
        {
            // The chain runs in order: it clears the entry rows the new view starts with, sets the
            // purchase organization and supplier on the header, then appends one row per material.
            // That leaves the entry with exactly N rows, so loop index i addresses
            // MaterialDetailList[i].
            this._bosViewProxyService = BosViewProxyService.CreateView(
                this._bosContext,
                this._formId)
                .DeleteAllEntryRows("FInStockEntry")
                .SetValueById("FPurchaseOrgId", lotNumberGenReqArgs.OrgId)
                .SetValueById("FSupplierId", lotNumberGenReqArgs.SupplierId)
                .NewEntryRows("FInStockEntry", lotNumberGenReqArgs.MaterialDetailList.Count);

            // Ids go in through SetValueById, the production date through SetValue as a raw
            // nullable DateTime; any lot number the client already has is written into FLot as
            // well.
            for (var index = 0; index < lotNumberGenReqArgs.MaterialDetailList.Count; index++)
            {
                this._bosViewProxyService.SetValueById("FMaterialId", lotNumberGenReqArgs.MaterialDetailList[index].MaterialId, index)
                    .SetValueById("FUnitID", lotNumberGenReqArgs.MaterialDetailList[index].UnitId, index)
                    .SetValueById("FStockId", lotNumberGenReqArgs.MaterialDetailList[index].StockId, index)
                    .SetValue("FProduceDate", lotNumberGenReqArgs.MaterialDetailList[index].ProduceDate, index)
                    .SetValueById("FLot", lotNumberGenReqArgs.MaterialDetailList[index].LotNumber, index);
            }

            businessInfo = this._bosViewProxyService.GetBusinessInfo();

            // The lot field's EntityKey names the entity that holds FLot, which is the entry whose
            // rows the generator must receive.
            lotField = businessInfo.GetField("FLot") as LotField;
            ExtendedDataEntitySet extendedDataEntitySet = new ExtendedDataEntitySet();
            // Parses the single header object against the form metadata, then FindByEntityKey
            // returns the wrapped rows of the lot field's entity, one per material row set above.
            extendedDataEntitySet.Parse(new DynamicObject[] { this._bosViewProxyService.GetDataEntity() }, businessInfo);
            extendedDataEntities = extendedDataEntitySet.FindByEntityKey(lotField.EntityKey);
        }

        private void BuildPurcaseStockOutLotNumberParams(LotNumberGenReqArgs lotNumberGenReqArgs,
            ref BusinessInfo businessInfo,
            ref LotField lotField,
            ref ExtendedDataEntity[] extendedDataEntities)
        {
            this._bosViewProxyService = BosViewProxyService.CreateView(
                this._bosContext,
                this._formId)
                .DeleteAllEntryRows("FPURMRBENTRY")
                .SetValueById("FPurchaseOrgId", lotNumberGenReqArgs.OrgId)
                .SetValueById("FSupplierId", lotNumberGenReqArgs.SupplierId)
                .NewEntryRows("FPURMRBENTRY", lotNumberGenReqArgs.MaterialDetailList.Count);

            for (var index = 0; index < lotNumberGenReqArgs.MaterialDetailList.Count; index++)
            {
                this._bosViewProxyService.SetValueById("FMATERIALID", lotNumberGenReqArgs.MaterialDetailList[index].MaterialId, index)
                    .SetValueById("FUnitID", lotNumberGenReqArgs.MaterialDetailList[index].UnitId, index)
                    .SetValueById("FSTOCKID", lotNumberGenReqArgs.MaterialDetailList[index].StockId, index)
                    .SetValue("FProduceDate", lotNumberGenReqArgs.MaterialDetailList[index].ProduceDate, index)
                    .SetValueById("FLot", lotNumberGenReqArgs.MaterialDetailList[index].LotNumber, index);
            }

            businessInfo = this._bosViewProxyService.GetBusinessInfo();

            lotField = businessInfo.GetField("FLot") as LotField;
            ExtendedDataEntitySet extendedDataEntitySet = new ExtendedDataEntitySet();
            extendedDataEntitySet.Parse(new DynamicObject[] { this._bosViewProxyService.GetDataEntity() }, businessInfo);
            extendedDataEntities = extendedDataEntitySet.FindByEntityKey(lotField.EntityKey);
        }
    }

    /// <summary>
    /// Request body shape: header organization and supplier ids as strings, plus one MaterialDetail
    /// per entry row to create.
    /// </summary>
    internal class LotNumberGenReqArgs
    {
        public string OrgId { get; set; }

        public string SupplierId { get; set; }

        public List<MaterialDetail> MaterialDetailList { get; set; }
    }

    internal class MaterialDetail
    {
        public string MaterialId { get; set; }

        public string StockId { get; set; }

        public string UnitId { get; set; }

        public string LotNumber { get; set; }

        /// <summary>
        /// Nullable, so a client may omit the production date; it is written to FProduceDate as
        /// given.
        /// </summary>
        public DateTime? ProduceDate { get; set; }
    }
}
