/*
 * Shows where one or more records have been published. On bind it reads FTYPE, a comma-separated
 * FID list and a title parameter. It loads each publication row for those ids joined to active,
 * approved organizations, then fills the FORGIDS combo with each distinct organization.
 * SELECTORGID writes the cached rows into the FEntity grid, limited to the organizations picked in
 * FORGIDS if any are picked, and looks up each row's title through titleDic. FBUTTON reruns
 * SELECTORGID, so changing the selection and clicking filters again without reloading the
 * publication rows.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("发布查询表单插件")]
    public class DistributionQuery : AbstractDynamicFormPlugIn
    {
        string FID = string.Empty;
        string FTYPE = string.Empty;
        string Ftitle = string.Empty;
        /// <summary>
        /// Publication rows cached by FORGIDS and reused by each SELECTORGID call, so FORGIDS must
        /// run first.
        /// </summary>
        DynamicObjectCollection obj;

            public override void AfterBindData(EventArgs e)
        {
            FTYPE = Convert.ToString(View.OpenParameter.GetCustomParameter("FTYPE"));
            FID = ToIdList(Convert.ToString(View.OpenParameter.GetCustomParameter("FID")));
            Ftitle = Convert.ToString(View.OpenParameter.GetCustomParameter("Ftitle"));
            FORGIDS();
            SELECTORGID();
        }

        public override void AfterButtonClick(AfterButtonClickEventArgs e)
        {
            base.AfterButtonClick(e);

            switch (e.Key.ToUpperInvariant())
            {
                case "FBUTTON":
                    SELECTORGID();
                    break;

            }
        }

        /// <summary>
        /// Keeps only the trimmed entries that parse as long and joins them again, so " 12, x,34,"
        /// gives "12,34" and null or empty input gives an empty string.
        /// </summary>
        private static string ToIdList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string id in (ids ?? string.Empty).Split(','))
            {
                long value;
                if (long.TryParse(id.Trim(), out value))
                    list.Add(value.ToString());
            }
            return string.Join(",", list);
        }
        
        private void FORGIDS()
        {
            // The old selection is cleared before the items are replaced, so the first SELECTORGID
            // run lists all rows.
            View.Model.SetValue("FORGIDS",null);
            ComboFieldEditor fleFile = View.GetControl<ComboFieldEditor>("FORGIDS");
            List<EnumItem> list = new List<EnumItem>();
            Dictionary<string, string> FORG = new Dictionary<string, string>();
            // Rows come sorted by FID, then newest FDistrDate first, for the ids cleaned by
            // ToIdList, with FTYPE passed as a parameter.
            string Sql = $@"select O.FORGID,O.FNUMBER,OL.FNAME,ts.FID,ts.FTYPE,ts.FDistrDate from T_ORG_ORGANIZATIONS O
            inner join  T_ORG_ORGANIZATIONS_L OL on O.FORGID = OL.FORGID and OL.FLOCALEID = {Context.UserLocale.LCID}
            inner join T_SCMS_AnnouncementEntity ts on O.FORGID = ts.FORGID 
             where ts.FID in ({FID}) and ts.FTYPE = @FTYPE and O.FFORBIDSTATUS = 'A' and O.FDOCUMENTSTATUS = 'C' 
                order by FID,ts.FDistrDate desc";
            obj = DBServiceHelper.ExecuteDynamicObject(Context, Sql, null, null, CommandType.Text, new SqlParam("@FTYPE", KDDbType.String, FTYPE));
            if (obj != null && obj.Count != 0)
            {   for (int i = 0; i < obj.Count; i++)
                {
                    // The dictionary serves only as a set of ids already seen, so an organization
                    // that holds several of the records appears once in the combo.
                    if (!FORG.Keys.Contains(Convert.ToString(obj[i]["FORGID"])))
                    {
                        list.Add(new EnumItem
                        {
                            EnumId = Convert.ToString(obj[i]["FORGID"]),
                            Value = Convert.ToString(obj[i]["FORGID"]),
                            Caption = new LocaleValue(Convert.ToString(obj[i]["FNAME"]))
                        });
                        FORG.Add(Convert.ToString(obj[i]["FORGID"]), "");
                    }
                    
                }
            }
            fleFile.SetComboItems(list);
        }

        public void SELECTORGID()
        {
            View.Model.BeginIniti();
            View.Model.DeleteEntryData("FEntity");

            Dictionary<long, string> title = titleDic();

            int k = 0;
           // An empty array means no filter; otherwise the combo value is split on commas into org
           // id strings.
           string[] ORGIDS = new string[0];
            if(View.Model.GetValue("FORGIDS")!=null&& !View.Model.GetValue("FORGIDS").ToString().Equals(""))
            {
                ORGIDS = View.Model.GetValue("FORGIDS").ToString().Split(',');
            }   

            //写入单据
            foreach (var distributionRow in obj)
            {
                // Ids are compared as text, so they must match the FORGID strings set as the
                // combo's EnumId and Value.
                if (ORGIDS.Count()>0&&ORGIDS.Contains(Convert.ToString(distributionRow["FORGID"])))
                {
                    View.Model.CreateNewEntryRow("FEntity");
                    View.Model.SetValue("FOrgNumber", distributionRow["FNUMBER"], k);
                    View.Model.SetValue("FOrgName", distributionRow["FNAME"], k);
                    View.Model.SetValue("FDistrDate", distributionRow["FDistrDate"], k);
                    // The int FID widens to the dictionary's long key; a FID that titleDic
                    // returned no row for makes this lookup throw KeyNotFoundException.
                    View.Model.SetValue("Ftitle", title[Convert.ToInt32(distributionRow["FID"])], k);
                    k++;
                }
                else if(ORGIDS.Count() == 0)
                {
                    // With nothing picked, each cached row is listed.
                    View.Model.CreateNewEntryRow("FEntity");
                    View.Model.SetValue("FOrgNumber", distributionRow["FNUMBER"], k);
                    View.Model.SetValue("FOrgName", distributionRow["FNAME"], k);
                    View.Model.SetValue("FDistrDate", distributionRow["FDistrDate"], k);
                    View.Model.SetValue("Ftitle", title[Convert.ToInt32(distributionRow["FID"])], k);
                    k++;
                }
            }
            View.Model.EndIniti();
            View.UpdateView("FEntity");
        }
        /// <summary>
        /// Maps each FID to display text: FTITLE from T_SCMS_Announcement_L for
        /// JALMEREN_Announcement, or FBILLNO from T_SCMS_Advertisingpicture for
        /// JALMEREN_SCMS_Advertisingpicture; both are aliased to FBILLNO so one loop reads either.
        /// </summary>
        public Dictionary<long, string> titleDic()
        {
            Dictionary<long, string> FTITLE = new Dictionary<long, string>();
            // Any other FTYPE falls back to this query filtered on FID 0.
            string Sql = $"select * from T_SCMS_Announcement where FID = 0 ";
           if(FTYPE.Equals("JALMEREN_Announcement"))
            {
                Sql = $@"select FID as FID,FTITLE as FBILLNO from T_SCMS_Announcement_L
                                    where FID in ({FID}) ";
            }
            else if (FTYPE.Equals("JALMEREN_SCMS_Advertisingpicture"))
            {
                Sql = $@"select FID as FID,FBILLNO as FBILLNO from T_SCMS_Advertisingpicture
                                    where FID in ({FID}) ";
            }
            DynamicObjectCollection returnObj = DBServiceHelper.ExecuteDynamicObject(Context, Sql);
            foreach (var titleRow in returnObj)
            {
                // When a FID returns several rows, as the _L query can because it has no locale
                // filter, the first one read is kept.
                if (!FTITLE.ContainsKey(Convert.ToInt32(titleRow["FID"])))
                    FTITLE.Add(Convert.ToInt32(titleRow["FID"]), Convert.ToString(titleRow["FBILLNO"]));
            }
            return FTITLE;
        }
    }
}
