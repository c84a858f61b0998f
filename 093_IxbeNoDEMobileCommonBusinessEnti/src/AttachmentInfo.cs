/*
 * Plain data carriers for attachment lookups and results, auxiliary property details with their
 * values and combinations, order settings per organization, and a generic response envelope. Most
 * members are auto-properties with no logic. AttachmentInfo's getters are the exception: they turn
 * unset values into fixed defaults, so readers never see null bill strings or a zero entry id. The
 * list-holding types create empty lists in their constructors, so new instances can be filled
 * straight away.
 */
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.Mobile.Common.BusinessEntity
{
  public  class AttachmentInfo
    {
          public string FormId { get; set; }

          public string BillId { get; set; }

          private string billNO;
          /// <summary>
          /// The getter turns a null backing field into string.Empty. The setter stores null as
          /// given, so assigning null and reading back also yields an empty string.
          /// </summary>
          public string BillNO
          {
              get
              {
                  if (billNO != null)
                  {
                      return billNO;
                  }

                  return string.Empty;
              }
             
              set { billNO = value; }
          }

          private string billEntryKey;
        
          /// <summary>
          /// Uses the same null-to-empty rule as BillNO.
          /// </summary>
          public string BillEntryKey
          {
              get
              {
                  if (billEntryKey != null)
                  {
                      return billEntryKey;
                  }

                  return string.Empty;
              }
              
              set { billEntryKey = value; }
          }

          private long billEntryId;
        
        /// <summary>
        /// A stored zero, including the default when the property is never set, reads back as -1.
        /// For example, setting 0 returns -1, while setting 0 or any other value stores it as
        /// given, so 25 or -7 read back unchanged.
        /// </summary>
        public long BillEntryId
          {
              get
              {
                  if (billEntryId!=0)
                  {
                      return billEntryId;
                  }
                  return -1;
              }
             
              set { billEntryId = value; }
          }

    }



    public class AttachmentResult
    {
              public string Id { get; set; }
             
              public int FileStorageType { get; set; }

             
              public string FileId { get; set; }


              public string FAttachment { get; set; }


              public string FExtName { get; set; }

    }


    public class MobAuxCombination
    {
        /// <summary>
        /// Starts with an empty list so items can be added without a null check. The public setter
        /// can still replace it with null.
        /// </summary>
        public MobAuxCombination()
        {
            this.MobAuxCombinationItem = new List<MobAuxCombinationItem>();
        }
        public List<MobAuxCombinationItem> MobAuxCombinationItem { get; set; }
    }

    public class MobAuxCombinationItem
    {
        public int AuxId { get; set; }

        public string AuxKey { get; set; }

        public MobAuxValue MobAuxValue { get; set; }
    }

    /// <summary>
    /// Of the types here, only this one is marked serializable.
    /// </summary>
    [Serializable]
    public class MobAuxDetail
    {
        /// <summary>
        /// Values begins empty rather than null, for the same reason as in MobAuxCombination.
        /// </summary>
        public MobAuxDetail()
        {
            this.Values = new List<MobAuxValue>();
        }

        public int Id { get; set; }

        public string Number { get; set; }

        public string AuxKey { get; set; }

        public string Name { get; set; }

        public bool IsEnableValue { get; set; }

        public string DefaultValue { get; set; }

        public bool IsEnableCombination { get; set; }

        public string F7Filter { get; set; }

        public Kingdee.BOS.Core.Enums.BOSEnums.Enu_FlexValueType ValueType { get; set; }

        public string ValueSource { get; set; }

        public Kingdee.BOS.SqlParam[] SqlParams { get; set; }

        public int DataStrMaxLen { get; set; }

        /// <summary>
        /// 维度值列表
        /// </summary>
        public List<MobAuxValue> Values { get; set; }
    }

    public class MobAuxValue
    {
        public string Id { get; set; }

        public string Number { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Switch-like settings are held as strings and ids as longs, with no parsing or checks done
    /// here.
    /// </summary>
    public class OrderParamEntity
    {
        public long OrgId { get; set; }

        public string ShowImage { get; set; }

        public string ShowPrice { get; set; }

        public string SellOut { get; set; }

        public string PayOnline { get; set; }

        public string WXPayment { get; set; }

        public string AliPayment { get; set; }

        public string FirstEnablePayOnlineDate { get; set; }

        public long WXPublicId { get; set; }

        public string OfflineTransfer { get; set; }

        public string PriceChanged { get; set; }

        public string ShowEntryNote { get; set; }

        public string AllowModifyUnit { get; set; }

        public long AccountDeductionOrgId { get; set; }

        public string DisallowRemoveEntryRow { get; set; }

        public string AllowNoPicWhenReturn { get; set; }

        public string ShowPriceBills { get; set; }

        public string AllowModifyUnitBills { get; set; }
    }

    public class ResponseInfo<T>
    {
        /// <summary>
        /// The only constructor takes the payload, code and message together, so every instance
        /// built through it has all three set.
        /// </summary>
        public ResponseInfo(T t, int code, string msg)
        {
            this.data = t;
            this.code = code;
            this.msg = msg;
        }
        public int code { get; set; }
        public string msg { get; set; }
        public T data { get; set; }
    }
}
