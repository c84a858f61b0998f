// Stand-in for the platform maker's standard modules: what an upstream/downstream track reads a
// bill's entries by: the entry key field and, where the entry has a key of its own, its table.
namespace IxbeNo.Core.SCM.Args
{
    public class TrackArgs
    {
        public string EntryIdFieldName { get; set; }
        public string TableName { get; set; }
    }
}
