/*
 * Holds a read-only copy of one price adjustment entry row. The constructor reads the adjusted
 * prices, tax rate, lower price, effective period, material, base quantity, base unit, auxiliary
 * property and lot from a DynamicObject. The properties have only getters, so the values cannot
 * change after construction.
 */
using Kingdee.BOS.Orm.DataEntity;
using System;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AdjustPriceList
{
    /// <summary>
    /// 调价行对象
    /// </summary>
    class MetaAdjustEntryData
    {
        /// <summary>
        /// Backing fields set once in the constructor; the getters below expose them without
        /// setters.
        /// </summary>
        decimal _AfterPrice;
        decimal _AfterTaxPrice;
        decimal _AfterTaxRate;
        decimal _DownPrice;
        DateTime _EffectiveDate;
        DateTime _ExpiryDate;
        long _MaterialId;
        DynamicObject _MaterialIdObj;
        decimal _ToQty;
        long _UnitId;
        DynamicObject _UnitIdObj;

        long _auxPropId;
        DynamicObject _auxPropIdObj;

        string _lotText;
        long _lotId;
        DynamicObject _lot;

        /// <summary>
        /// 调整后不含税单价
        /// </summary>
        public decimal AfterPrice { get { return this._AfterPrice; } }

        /// <summary>
        /// 调整后含税单价
        /// </summary>
        public decimal AfterTaxPrice { get { return this._AfterTaxPrice; } }

        /// <summary>
        /// 调整后税率
        /// </summary>
        public decimal AfterTaxRate { get { return this._AfterTaxRate; } }

        /// <summary>
        /// 调整后下限价
        /// </summary>
        public decimal DownPrice { get { return this._DownPrice; } }

        /// <summary>
        /// 生效日期
        /// </summary>
        public DateTime EffectiveDate { get { return this._EffectiveDate; } }

        /// <summary>
        /// 失效日期
        /// </summary>
        public DateTime ExpiryDate { get { return this._ExpiryDate; } }


        /// <summary>
        /// 物料ID
        /// </summary>
        public long MaterialId { get { return this._MaterialId; } }

        /// <summary>
        /// 物料对象
        /// </summary>
        public DynamicObject MaterialIdObj { get { return this._MaterialIdObj; } }

        /// <summary>
        /// 数量（基本）
        /// </summary>
        public decimal ToQty { get { return this._ToQty; } }

        /// <summary>
        /// 单位（基本）
        /// </summary>
        public long UnitId { get { return this._UnitId; } }

        /// <summary>
        /// 单位（基本）
        /// </summary>
        public DynamicObject UnitIdObj { get { return this._UnitIdObj; } }


        /// <summary>
        /// 辅助属性ID
        /// </summary>
        public long AuxPropId { get { return _auxPropId; } }

        /// <summary>
        /// 辅助属性对象
        /// </summary>
        public DynamicObject AuxPropIdObj { get { return _auxPropIdObj; } }



        /// <summary>
        /// 批号文本
        /// </summary>
        public string LotText { get { return _lotText; } }

        /// <summary>
        /// 批号Id
        /// </summary>
        public long LotId { get { return _lotId; } }

        /// <summary>
        /// 批号对象
        /// </summary>
        public DynamicObject Lot { get { return _lot; } }

        /// <summary>
        /// Reads each value by its entity property key, and some keys differ from the property
        /// names: AfterTaxRate comes from TaxRate, DownPrice from AfterDownPrice, and UnitId from
        /// MatUnitId_Id. Convert turns a null value into 0, DateTime.MinValue or an empty string
        /// instead of failing.
        /// </summary>
        public MetaAdjustEntryData(DynamicObject entry)
        {
            this._AfterPrice = Convert.ToDecimal(entry["AfterPrice"]);
            this._AfterTaxPrice = Convert.ToDecimal(entry["AfterTaxPrice"]);
            this._AfterTaxRate = Convert.ToDecimal(entry["TaxRate"]);
            this._DownPrice = Convert.ToDecimal(entry["AfterDownPrice"]);
            this._EffectiveDate = Convert.ToDateTime(entry["AfterEffDate"]);
            this._ExpiryDate = Convert.ToDateTime(entry["AfterUnEffDate"]);
            this._MaterialId = Convert.ToInt64(entry["MaterialId_Id"]);
            // The as casts leave the object fields null when the entry value is not a
            // DynamicObject.
            this._MaterialIdObj = entry["MaterialId"] as DynamicObject;
            this._ToQty = Convert.ToDecimal(entry["ToQty"]);
            // Id fields are read from the keys ending in _Id, and the matching object fields from
            // the keys without that suffix. Both the numeric id and the loaded object are kept for
            // each reference.
            this._auxPropId = Convert.ToInt64(entry["AuxPropId_Id"]); //辅助属性ID
            this._auxPropIdObj = entry["AuxPropId"] as DynamicObject;
            // The lot is kept in three forms: the text from Lot_Text, the id from Lot_Id and the
            // object from Lot.
            this._lotText = Convert.ToString(entry["Lot_Text"]); //批号
            this._lotId = Convert.ToInt64(entry["Lot_Id"]);
            this._lot = entry["Lot"] as DynamicObject;

            this._UnitId = Convert.ToInt64(entry["MatUnitId_Id"]);
            // Like the material, the base unit keeps both its id and its object, taken from the
            // MatUnitId keys.
            this._UnitIdObj = entry["MatUnitId"] as DynamicObject;
        }
    }
}
