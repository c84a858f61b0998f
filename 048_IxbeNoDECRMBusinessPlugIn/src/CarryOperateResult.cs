/*
 * Holds the outcome of a carry for one organization and one agreement: a success flag, a list of
 * error entries, identifying text and ids, a carry date and a balance. The class has no
 * constructor and no logic, and every property reads and writes its backing field directly, so
 * callers fill and read it field by field.
 */
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    public class CarryOperateResult
    {
        /// <summary>
        /// Starts as null because nothing creates the list, so a caller must assign a list before
        /// adding entries.
        /// </summary>
        private List<OperateErrorInfo> errInfo;

        /// <summary>
        /// Defaults to false until set, so a new instance reads as not successful.
        /// </summary>
        private bool operateSuccess;

        private string orgDesc;
        /// <summary>
        /// Defaults to 0 when never assigned, like agreeId below.
        /// </summary>
        private Int64 orgID;
        private string orgName;
        private string orgNumber;

        private Int64  agreeId;
        private string agreeNo;
        private string agreeName;

        /// <summary>
        /// Nullable, so an unset date stays null instead of becoming DateTime.MinValue.
        /// </summary>
        private DateTime? carryDate;
        /// <summary>
        /// Defaults to 0m, so an unset balance cannot be told apart from a real zero.
        /// </summary>
        private decimal carryBalance;

        /// <summary>
        /// The getter hands out the stored list itself rather than a copy, so changes a caller
        /// makes to it show up here.
        /// </summary>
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

        public Int64 AgreeId
        {
            get
            {
                return this.agreeId;
            }
            set
            {
                this.agreeId = value;
            }
        }

        /// <summary>
        /// The property is named AreeNo, but it reads and writes the agreeNo field.
        /// </summary>
        public string AreeNo
        {
            get
            {
                return this.agreeNo;
            }
            set
            {
                this.agreeNo = value;
            }
        }
         
        public string AgreeName
        {
            get
            {
                return this.agreeName;
            }
            set
            {
                this.agreeName = value;
            }
        }

        /// <summary>
        /// Callers must check HasValue before using the date, because it is null until assigned.
        /// </summary>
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
   

    }
}
