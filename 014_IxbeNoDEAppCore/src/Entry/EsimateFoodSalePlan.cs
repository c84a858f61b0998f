using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.App.Core.Entry
{
    /// <summary>
    /// T_EST_FOODSALEPLAN
    /// </summary>
    public class EsimateFoodSalePlan
    {
        /// <summary>
        /// TDBContext 中的 FID 与OrgId 这个门店ID是一样的
        /// FID
        /// </summary>
        public int OrgId { get; set; }
        /// <summary>
        /// TSYSContext 中的 userid
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// TDBContext 中的 FP_EST_FoodSalePlan
        /// </summary>
        public int FPosBillID { get; set; }
        /// <summary>
        /// TDBContext 中的 FieldValue FP_EST_FoodSalePlan
        /// </summary>
        public int DocumentType { get; set; }
        /// <summary>
        /// TSYSContext 中的UsersName
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// TDBContext 中的 FRemark
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// T_EST_FOODSALEPLANITEM
        /// </summary>
        public List< EsimateFoodSalePlanItem> Entity { get; set; }
        /// <summary>
        /// TDBContext 中的 「FexstDate」
        /// </summary>
        public DateTime FexstDate { get; set; }
    }

    /// <summary>
    ///  T_EST_FOODSALEPLANITEM
    /// </summary>
   public class EsimateFoodSalePlanItem
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public int EntityOrgId { get; set; }
        /// <summary>
        ///  部门ID
        /// </summary>
        public int EntityDEPARTMENTId { get; set; }
        /// <summary>
        /// TDBContext 中的FoodId
        /// </summary>
        public int FoodId { get; set; }
        /// <summary>
        /// TDBContext 中的FQty
        /// </summary>
        public decimal EstimateSaleQTY { get; set; }
        /// <summary>
        /// TDBContext 中的FAmt
        /// </summary>
        public decimal EstimateSaleAMT { get; set; }
    }
}
