// Stand-in for the platform maker's standard modules: the kind of a bill of materials' row
// (FMATERIALTYPE): a main item, or a substitute under one.
namespace IxbeNo.Core.MFG
{
    public enum MaterialType
    {
        Main = 1
    }
}
