// Stand-in for the platform maker's standard modules: a customer's own code for a material.
using System;

namespace IxbeNo.Core.SCM.SAL
{
    [Serializable]
    public class CustomerMaterialResult
    {
        public string Fid { get; set; }
        public string FNumber { get; set; }
    }
}
