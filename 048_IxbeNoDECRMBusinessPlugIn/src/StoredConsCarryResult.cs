/*
 * Holds the outcome of a stored-value carry for one organization: a success flag, a list of error
 * entries, the organization's identifying values, a carry date and three balances. There is no
 * constructor and no logic: each property reads and writes its backing field, so callers set every
 * value themselves.
 */
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    public class StoredConsCarryResult
    {
        /// <summary>
        /// Null until a caller assigns a list, and the getter returns that same list rather than a
        /// copy.
        /// </summary>
        private List<OperateErrorInfo> errInfo;

        /// <summary>
        /// Defaults to false, so an instance nobody has filled reads as failed.
        /// </summary>
        private bool operateSuccess;

        private string orgDesc;
        private Int64 orgID;
        private string orgName;
        private string orgNumber;

        /// <summary>
        /// Nullable, so a missing date stays null.
        /// </summary>
        private DateTime? carryDate;
        /// <summary>
        /// The decimal balances all start at 0m.
        /// </summary>
        private decimal carryBalance;
        /// <summary>
        /// The field is spelled presentcarryBalance and is exposed as PresentCarryBalance.
        /// </summary>
        private decimal presentcarryBalance;
        private decimal totalBalance;

        public List<OperateErrorInfo> ErrInfo
        {
            get
            {
                return this.errInfo;
            }
            set
            {
                this.errInfo = value;
            }
        }

        public bool OperateSuccess
        {
            get
            {
                return this.operateSuccess;
            }
            set
            {
                this.operateSuccess = value;
            }
        }

        public string OrgDesc
        {
            get
            {
                return this.orgDesc;
            }
            set
            {
                this.orgDesc = value;
            }
        }

        public Int64 OrgID
        {
            get
            {
                return this.orgID;
            }
            set
            {
                this.orgID = value;
            }
        }

        public string OrgName
        {
            get
            {
                return this.orgName;
            }
            set
            {
                this.orgName = value;
            }
        }

        public string OrgNumber
        {
            get
            {
                return this.orgNumber;
            }
            set
            {
                this.orgNumber = value;
            }
        }

        public DateTime? CarryDate
        {
            get
            {
                return this.carryDate;
            }
            set
            {
                this.carryDate = value;
            }
        }

        public decimal CarryBalance
        {
            get
            {
                return this.carryBalance;
            }
            set
            {
                this.carryBalance = value;
            }
        }

        public decimal PresentCarryBalance
        {
            get
            {
                return this.presentcarryBalance;
            }
            set
            {
                this.presentcarryBalance = value;
            }
        }

        /// <summary>
        /// Set on its own: nothing here keeps it equal to CarryBalance plus PresentCarryBalance.
        /// For example, 100 and 20 leave it at 0 until a caller assigns 120.
        /// </summary>
        public decimal TotalBalance
        {
            get
            {
                return this.totalBalance;
            }
            set
            {
                this.totalBalance = value;
            }
        }


    }
}
