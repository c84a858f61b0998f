// Stand-in for the platform maker's standard modules: a bill's status as the finance bills store it
// (A created, B submitted, C audited, D audit withdrawn, Z temporary).
namespace IxbeNo.FIN.Core
{
    public enum DocumentStatus
    {
        A, B, C, D, Z
    }
}
