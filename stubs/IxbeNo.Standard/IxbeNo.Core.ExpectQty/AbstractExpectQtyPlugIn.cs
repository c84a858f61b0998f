// Stand-in for the platform maker's standard modules: base of a bill's expected quantity plug-in.
// Each bill declares whether its rows are expected in ("IN") or out ("OUT") of stock, its form key,
// and the SQL that lists its rows in the common expected quantity column shape.
using System;

namespace IxbeNo.Core.ExpectQty
{
    public abstract class AbstractExpectQtyPlugIn
    {
        protected AbstractExpectQtyPlugIn(string expectType, string formId)
        {
            ExpectType = expectType;
            FormId = formId;
        }

        public string ExpectType { get; private set; }
        public string FormId { get; private set; }

        /// <summary>The SQL the expected quantity statistics run for this bill.</summary>
        public string GetExpectQtyQuerySql()
        {
            return PrepareExpectQtyQuerySql();
        }

        protected abstract string PrepareExpectQtyQuerySql();
    }
}
