/*
 * Drives the feel info list form through the test host by clicking nodes of its group tree and
 * items on its tool bar. It checks which group tool bar items are enabled and which message the
 * form records last. Each test builds a fresh host from the same SQL seed file and opens the form
 * with the one plug-in.
 */
using System.Linq;
using Kingdee.BOS.Host;
using Xunit;

namespace Dining.Tests
{
    /// <summary>058's feel info list through BosHost's Host: its group tree's tool bar follows the node
    /// clicked, and a group is deleted only after the user confirms the group named.</summary>
    public class FeelInfoListTests
    {
        /// <summary>
        /// Reads the Enabled flags of the group tool bar's add, modify and delete items, in that
        /// order, so each assertion compares a three-flag array.
        /// </summary>
        private static bool[] GroupBar(HostFormView view)
        {
            return new[] { "tbAddNewGroup", "tbModify", "tbDelete" }.Select(k => view.GetBarItem("FGroupToolbar", k).Enabled).ToArray();
        }

        [Fact]
        public void DeletingALowerGroupAsksAboutThatGroup()
        {
            var host = TestHost.New("feel_info.sql");
            HostFormView view = host.OpenForm("DE_TALNOVEL_POSFeelInfo", new[] { TestHost.PlugIn("FeelInfoList") });
            host.ClickTreeNode(view, "FGroupTreeView", "12570");
            // A lower-level group such as 12570 may be changed or deleted but gets no new child.
            Assert.Equal(new[] { false, true, true }, GroupBar(view));

            host.ClickToolBarItem(view, "tbDelete");
            Assert.Equal("message: 您确认要删除分组(101)少辣吗？", view.Records.Last());
            // The row is still there: clicking delete only raises the confirmation, and nothing is
            // removed before an answer.
            Assert.Equal(1, Kingdee.BOS.App.Data.DBUtils.ExecuteScalar<int>(host.Context, "SELECT COUNT(*) FROM POS_FeelKind WHERE FID = 12570", 0));
        }

        [Fact]
        public void GroupBarFollowsTheNodeLevel()
        {
            var host = TestHost.New("feel_info.sql");
            HostFormView view = host.OpenForm("DE_TALNOVEL_POSFeelInfo", new[] { TestHost.PlugIn("FeelInfoList") });
            // With no node clicked yet, every group item starts disabled.
            Assert.Equal(new[] { false, false, false }, GroupBar(view));
            // The first-level groups (read from the group table on initialising) may only get children.
            host.ClickTreeNode(view, "FGroupTreeView", "12568");
            Assert.Equal(new[] { true, false, false }, GroupBar(view));
            host.ClickTreeNode(view, "FGroupTreeView", "0");
            Assert.Equal(new[] { false, false, false }, GroupBar(view));
        }

        [Fact]
        public void DeletingWithTheRootChosenAsksForAGroup()
        {
            var host = TestHost.New("feel_info.sql");
            HostFormView view = host.OpenForm("DE_TALNOVEL_POSFeelInfo", new[] { TestHost.PlugIn("FeelInfoList") });
            host.ClickTreeNode(view, "FGroupTreeView", "0");
            host.ClickToolBarItem(view, "tbDelete");
            Assert.Equal("message: 请选择有效的分组节点!", view.Records.Last());
        }
    }
}
