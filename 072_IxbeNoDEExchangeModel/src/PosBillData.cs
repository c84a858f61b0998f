/*
 * Models one POS bill as an ID, a sequence number, a BillMD5 string, a business day and a list of
 * detail entries, where each entry pairs a table name, action and info type with a DataTable.
 * Dispose is the only behaviour in this file: it walks the detail list and releases each entry's
 * DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.Exchange.Model
{
    public class PosBillData : IDisposable
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public long BillID { get; set; }

        public List<BillDetailInfo> BillInfo { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        public string SeqUID { get; set; }

        public string BillMD5 { get; set; }

        public void Dispose()
        {
            // A null BillInfo list is skipped. Entries are not removed from the list; only their
            // Data is released.
            if (BillInfo != null)
            {
                BillInfo.ForEach(p =>
                {
                    if (p.Data != null)
                    {
                        p.Data.Dispose();
                    }
                    // Data is set to null after it is disposed, so a second Dispose call finds
                    // null and does not dispose it again.
                    p.Data = null;
                });
            }
        }

        /// <summary>
        /// 营业日期
        /// </summary>
        public DateTime ShopDay { get; set; }
    }

    /// <summary>
    /// This class is marked Serializable, but PosBillData, which holds these entries, is not.
    /// </summary>
    [Serializable]
    public class BillDetailInfo
    {

        public string TableName
        {
            get;
            set;
        }

        public string Action
        {
            get;
            set;
        }

        public DataTable Data
        {
            get;
            set;
        }

        public string InfoType
        {
            get;
            set;
        }

    }
}
