/*
 * Pairs an organization's numeric id with its name, both set by the constructor and writable
 * afterwards.
 */
using System;


namespace IxbeNo.DE.Mobile.Business.PlugIn.Shop
{
     class Org
    {


        public string OrgName { get; set; }
        public int OrgId { get; set; }
        public Org(int OrgId, String OrgName)
        {
            this.OrgName = OrgName;
            this.OrgId = OrgId;
        }



    }
}
