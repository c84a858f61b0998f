/*
 * Dynamic form that links the print templates chosen in the list to POS workstations. OnLoad reads
 * the ptlist map of template id to template type, and AfterBindData fills FEntity with
 * workstations and their organization names. On tbAllocate, the checked workstations' existing
 * links are loaded and a batch of INSERT and DELETE statements is built. Each selected template is
 * linked, and any other template of the same type is replaced. The batch then runs in one
 * DBUtils.Execute call.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 门店打印模板工作台
    /// </summary>
    [Description("门店模板设置工作站插件")]
    public class PrintTemplateSetStation : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 在列表选择的打印模板
        /// </summary>
        private Dictionary<int, int> selectPTList;

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Falls back to an empty map when no ptlist parameter was passed; allocation then
            // builds no statements and returns false without a message.
            this.selectPTList = IxbeNo.Core.MFG.Utils.MFGBillUtil.GetParam<Dictionary<int, int>>(this.View, "ptlist", new Dictionary<int, int>());
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Both workstation and organization are filtered on FDOCUMENTSTATUS 'C' and
            // FFORBIDSTATUS 'A'. Names come from inner joins on the user's locale, so a
            // workstation or organization without a name row in that locale is left out.
            var sql = $@"SELECT orgl.FNAME AS orgname, a.FNUMBER, l.FNAME, A.FID FROM POS_STATIONMACIP a
INNER JOIN POS_STATIONMACIP_L l ON a.fid = l.FID AND l.FLOCALEID={Context.UserLocale.LCID}
INNER JOIN T_ORG_ORGANIZATIONS org ON org.FORGID = a.FUSEORGID AND org.FDOCUMENTSTATUS= 'C' AND org.FFORBIDSTATUS='A'
INNER JOIN T_ORG_ORGANIZATIONS_L orgl ON org.FORGID = orgl.FORGID AND orgl.FLOCALEID = {Context.UserLocale.LCID}
WHERE a.FDOCUMENTSTATUS = 'C'
AND a.FFORBIDSTATUS = 'A'";
            var reader = DBUtils.ExecuteEnumerable(this.Context, sql);
            // Existing rows are cleared first so rebinding does not duplicate workstations; index
            // tracks the row just created so each SetValue targets it.
            View.Model.DeleteEntryData("FEntity");
            var index = 0;
            foreach (var row in reader)
            {
                View.Model.CreateNewEntryRow("FEntity");
                View.Model.SetValue("FOrgName", row.GetString(0), index);
                View.Model.SetValue("FStationNo", row.GetString(1), index);
                View.Model.SetValue("FStationName", row.GetString(2), index);
                // The workstation FID stored here is what AllocateStation reads back for the
                // checked rows.
                View.Model.SetValue("FStationFId", row.GetInt32(3), index);
                index++;
            }
            View.UpdateView("FEntity");
        }

        public override void BarItemClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey)
            {
                case "tbAllocate":
                    this.AllocateStation();
                    break;
            }
        }

        /// <summary>
        /// 获取分录行.
        /// </summary>
        /// <param name="entryKey">表格Key</param>
        /// <returns>分录行</returns>
        private DynamicObjectCollection GetEntryItems(string entryKey)
        {
            var item = this.View.Model.BillBusinessInfo.GetEntity(entryKey);
            var itemRows = this.View.Model.GetEntityDataObject(item);
            return itemRows;
        }

        /// <summary>
        /// 分配打印模板
        /// </summary>
        private bool AllocateStation()
        {
            var itemRows = this.GetEntryItems("FEntity");
            var selectStationIds = new List<int>();
            foreach (var row in itemRows)
            {
                if (Convert.ToBoolean(row["FSelect"]))
                {
                    // Only rows whose FSelect converts to true contribute their workstation id.
                    selectStationIds.Add(Convert.ToInt32(row["FStationFId"]));
                }
            }
            if (!selectStationIds.Any())
            {
                this.View.ShowWarnningMessage("请勾选工作站");
                return false;
            }
            // A workstation with no linked templates comes back with an empty SPTList and takes
            // the plain insert loop below.
            var stationList = this.GetStationPTList(selectStationIds);
            var sb = new StringBuilder();
            foreach (var s in stationList)
            {
                if (s.SPTList.Any())
                {
                    foreach (var pt in this.selectPTList)
                    {
                        // For each selected template, an existing link to the same template id
                        // means nothing is done. If another template of the same type is linked,
                        // the new link is inserted and the old entry deleted; otherwise the link
                        // is only inserted. For example, with selected {7→1} and template 5 of
                        // type 1 already linked, template 7 is inserted and the entry for 5 is
                        // deleted.
                        var exsitSP = s.SPTList.FirstOrDefault(x => x.PTFId == pt.Key);
                        //找到相同打印模板
                        if (exsitSP == null)
                        {
                            //找到相同类型打印模板
                            var sameType = s.SPTList.FirstOrDefault(x => x.PTType == pt.Value);
                            if (sameType != null)
                            {
                                this.InsertStationPT(sb, s.StationFID, pt.Key);
                                this.DeleteStationPT(sb, sameType.FEntryId);
                            }
                            else
                            {
                                this.InsertStationPT(sb, s.StationFID, pt.Key);
                            }
                        }
                    }
                    continue;
                }
                // With no existing links, every selected template is inserted without checks.
                foreach (var pt in this.selectPTList)
                {
                    this.InsertStationPT(sb, s.StationFID, pt.Key);
                }
            }
            // When every selected template is already linked, no statements are built and false is
            // returned without any message.
            if (sb.Length > 0)
            {
                try
                {
                    // All statements are sent as one batch; on an exception its message is shown
                    // and false is returned.
                    DBUtils.Execute(this.Context, sb.ToString());
                    this.View.ShowMessage("打印模板设置成功！");
                    return true;
                }
                catch (Exception ex)
                {
                    this.View.ShowErrMessage(ex.Message, "设置失败!");
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取工作站列表
        /// </summary>
        /// <returns></returns>
        private List<POS_Station> GetStationPTList(List<int> selectStationIds)
        {
            // LEFT JOINs keep a workstation without links as one row whose ISNULL values are zero;
            // FEntryID 0 marks that placeholder. The template type is read as a string and
            // converted to int below.
            var sql = $@"SELECT s.fid AS stationfid, ISNULL(spt.FEntryID, 0) AS FEntryID, ISNULL(pt.fid,0) AS ptfid, ISNULL(pt.FTEMPLATETYPE, '0') AS FTEMPLATETYPE
FROM POS_STATIONMACIP s
left JOIN T_JALMEREN_StationPT spt ON s.fid = spt.FID
left JOIN T_JALMEREN_PrintTemplate pt ON pt.fid = spt.FPRINTTMPLID
WHERE s.fid IN ({ string.Join<int>(",", selectStationIds)})";
            var reader = DBUtils.ExecuteEnumerable(this.Context, sql);
            // Rows are grouped by workstation id into one POS_Station each. The fentryId > 0
            // filter drops the placeholder row, so a workstation without links gets an empty list
            // rather than a fake template.
            return reader.Select(x => new
            {
                stationFId = x.GetInt32(0),
                fentryId = x.GetInt32(1),
                ptFId = x.GetInt32(2),
                templtype = x.GetString(3)
            })
            .GroupBy(g => g.stationFId)
            .Select(g => new POS_Station()
            {
                StationFID = g.Key,
                SPTList = g.Where(x => x.fentryId > 0).Select(x => new StationPrintTempl()
                {
                    FEntryId = x.fentryId,
                    PTFId = x.ptFId
                    ,
                    PTType = Convert.ToInt32(x.templtype)
                }).ToList()
            }).ToList();
        }

        private void InsertStationPT(StringBuilder sb, int fid, int prnttemplid)
        {
            var intx = ServiceFactory.GetService<IDBService>(this.Context);
            // One new id is drawn from the T_JALMEREN_StationPT sequence per insert, so every link
            // in a batch gets its own FEntryID; ids are drawn while building, before the batch
            // runs.
            var newId = intx.GetSequenceInt64(this.Context, "T_JALMEREN_StationPT", 1).First();
            sb.AppendLine($"INSERT INTO T_JALMEREN_StationPT( FID, FEntryID, FPRINTTMPLID ) values({fid}, {newId}, {prnttemplid});");
        }

        private void DeleteStationPT(StringBuilder sb, int entryId)
        {
            // Removes a single link by entry id; it is used right after inserting the replacement
            // of the same type.
            sb.AppendLine($"delete from T_JALMEREN_StationPT where fentryid = {entryId};");
        }
    }

    /// <summary>
    /// One workstation with its current template links, as read by GetStationPTList.
    /// </summary>
    public class POS_Station
    {
        /// <summary>
        /// 工作站内码
        /// </summary>
        public int StationFID { get; set; }

        /// <summary>
        /// 工作站打印模板列表
        /// </summary>
        public List<StationPrintTempl> SPTList { get; set; }
    }

    /// <summary>
    /// One existing link row, holding its entry id, the linked template id and that template's
    /// type, used to match selected templates by id or by type.
    /// </summary>
    public class StationPrintTempl
    {
        /// <summary>
        /// 工作站打印模板分录内码
        /// </summary>
        public int FEntryId { get; set; }

        /// <summary>
        ///打印模板内码
        /// </summary>
        public int PTFId { get; set; }

        /// <summary>
        /// 模板类型： 小票，结账单， 预结账单。。。
        /// </summary>
        public int PTType { get; set; }
    }
}
