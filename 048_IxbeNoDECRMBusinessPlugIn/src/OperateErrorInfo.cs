/*
 * Describes one error entry as four text values and an integer code, each stored and returned by a
 * plain property with no checks.
 */
namespace IxbeNo.DE.CRM.Business.PlugIn
{
    public class OperateErrorInfo
    {
        
        /// <summary>
        /// The string fields stay null until set, and the setters accept any value, including null
        /// or empty.
        /// </summary>
        private string errMsg;

        private string errObjKeyField;

        private string errObjKeyID;

        private string errObjType;

        /// <summary>
        /// Defaults to 0. No code here assigns meanings to the values.
        /// </summary>
        private int errType;

        public string ErrMsg
        {
            get
            {
                return this.errMsg;
            }
            set
            {
                this.errMsg = value;
            }
        }
     
        public string ErrObjKeyField
        {
            get
            {
                return this.errObjKeyField;
            }
            set
            {
                this.errObjKeyField = value;
            }
        }
      
        /// <summary>
        /// Kept as a string, so numeric keys must be converted by the caller.
        /// </summary>
        public string ErrObjKeyID
        {
            get
            {
                return this.errObjKeyID;
            }
            set
            {
                this.errObjKeyID = value;
            }
        }
      
        public string ErrObjType
        {
            get
            {
                return this.errObjType;
            }
            set
            {
                this.errObjType = value;
            }
        }
 
        public int ErrType
        {
            get
            {
                return this.errType;
            }
            set
            {
                this.errType = value;
            }
        }
    }
}
