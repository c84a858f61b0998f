/*
 * Runs the Enable operation on a food category through the test host with ForbidRelationDataPlugin
 * attached, then reads the forbid status of two departments from the database.
 */
using System;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Xunit;

namespace Dining.Tests
{
    /// <summary>058's ForbidRelationDataPlugin through BosHost's Host: enabling a food category enables
    /// again the department it belongs to.</summary>
    public class ForbidRelationDataTests
    {
        [Fact]
        public void EnablingAFoodCategoryEnablesItsOwnDepartment()
        {
            var host = TestHost.New("forbid_relation.sql");
            var kind = new DynamicObject(new DynamicObjectType("TALNOVEL_PosFoodKind"));
            kind["Id"] = 5L;

            // The operation receives the plug-in by its assembly-qualified name and receives the
            // category object directly, not loaded from the database.
            host.RunOperation("TALNOVEL_PosFoodKind", "Enable", new[] { TestHost.PlugIn("ForbidRelationDataPlugin") }, new[] { kind });

            var depts = DBUtils.ExecuteDynamicObject(host.Context, "SELECT FDEPTID, FFORBIDSTATUS FROM T_BD_DEPARTMENT WHERE FDEPTID IN (5, 11) ORDER BY FDEPTID");
            // Department 11 ends with status "A" and department 5 with "B". Department 5 only
            // shares the category's id, so a department is matched by the category's link, not by
            // that id.
            Assert.Equal(new[] { "B", "A" }, depts.Select(d => Convert.ToString(d["FFORBIDSTATUS"])).ToArray());
        }
    }
}
