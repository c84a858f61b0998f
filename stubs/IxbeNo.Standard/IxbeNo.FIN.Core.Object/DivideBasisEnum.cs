// Stand-in for the platform maker's standard modules: what a cost accounting range divides by (its
// FDIVIDEBASIS): the organisation, the owner organisation, the warehouse, organisation and warehouse, or
// the owner.
namespace IxbeNo.FIN.Core.Object
{
    public enum DivideBasisEnum
    {
        OrgDimen = 1,
        OwnerOrg = 2,
        Storage = 3,
        OrgStorage = 4,
        Owner = 5
    }
}
