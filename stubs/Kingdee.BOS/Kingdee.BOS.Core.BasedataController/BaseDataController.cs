// Stand-in for the host platform: what builds a base data field's lookup filters.
using System;
using Kingdee.BOS.Core.BasedataController.Args;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core.BasedataController
{
    public class BaseDataController
    {
        /// <summary>The filter finding the row of the number: the looked-up form's number column
        /// (LookUpObject.NumberFieldName, else FNUMBER) equal to it, quotes doubled.</summary>
        public string BuildCoreFilterWithNumber(BuildCoreFilterWithNumberArgs args)
        {
            string column = args.Field.LookUpObject.NumberFieldName ?? "FNUMBER";
            return string.Format("{0} = '{1}'", column, (args.Number ?? string.Empty).Replace("'", "''"));
        }

        /// <summary>The filter finding the row of the id: the looked-up form's key column
        /// (LookUpObject.PkFieldName, else FID) equal to it, quotes doubled.</summary>
        public string BuildCoreFilterWithId(BuildCoreFilterWithIdArgs args)
        {
            string column = args.Field.LookUpObject.PkFieldName ?? "FID";
            return string.Format("{0} = '{1}'", column, Convert.ToString(args.Id).Replace("'", "''"));
        }
    }
}
