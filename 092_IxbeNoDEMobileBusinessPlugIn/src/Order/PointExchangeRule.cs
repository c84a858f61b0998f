/*
 * Checks a point exchange rule before it is saved, and cancels the save when a check fails.
 * BeforeSave passes the event to Validate. Validate reads the header dates, the organization scope
 * entry and the rule detail entry from the view's model, and collects the problems in one buffer.
 * It then shows the whole text once and sets e.Cancel. The overlap check queries the database and
 * compares the scope organizations with other saved rules whose validity period meets this one.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Mobile.ServiceHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;

namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    [Description("积分兑换规则插件")]
    public class PointExchangeRule : AbstractBillPlugIn
    {
        /// <summary>
        /// These are the table names placed into the overlap query: the rule head, its
        /// localized-name table and the organization scope entry table.
        /// </summary>
        private static string ENTITYHEAD = "T_SCMS_POIEXCRULE";
        private static string ENTITYHEAD_L = "T_SCMS_POIEXCRULE_L";
        private static string ENTITYREG = "T_SCMS_POIEXCRULEREG";
        private static string ENTITYD = "T_SCMS_POIEXCRULED";
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            Validate(e);
        }

        public void Validate(BeforeSaveEventArgs e)
        {
            StringBuilder sbError = new StringBuilder();

            //验证：生效日期 不允许 大于 失效日期

            DateTime beginDate = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            DateTime endDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            // Compare > 0 means the begin date is later. Equal dates pass, so a one-day rule is
            // accepted. Empty date fields convert to DateTime.MinValue.
            if (DateTime.Compare(beginDate, endDate) > 0)
            {
                sbError.AppendLine(string.Format("基本信息中，[生效日期]不能大于[失效日期]，请重新输入。"));
            }

            //验证：体系
            EntryEntity reg = this.Model.BillBusinessInfo.GetEntryEntity("F_JALMEREN_POIEXCRULEREG_Entity");
            // If either entry entity is missing from the bill metadata, the method returns here,
            // before any message is shown or the save is cancelled.
            if (reg == null)
            {
                return;
            }
            DynamicObjectCollection regData = this.View.Model.GetEntityDataObject(reg);
            EntryEntity entry = this.Model.BillBusinessInfo.GetEntryEntity("F_JALMEREN_POIEXCRULED_Entity");
            if (entry == null)
            {
                return;
            }
            //验证：兑换金额、消耗积分 不能为空
            DynamicObjectCollection entryData = this.View.Model.GetEntityDataObject(entry);

            if (entryData == null || entryData.Count <= 0)
            {
                sbError.AppendLine(string.Format("规则不允许为空，请重新输入。"));
            }
            else
            {
                foreach (DynamicObject d in entryData)
                {
                    // Convert turns an empty cell into 0, so blank and zero values are caught
                    // alike. One message is added per failing row, so the same text can repeat.
                    if (Convert.ToInt32(d["FUSEPOINT"]) == 0 || Convert.ToDecimal(d["FEXCHANGEAMOUNT"]) == 0)
                    {
                        sbError.AppendLine(string.Format("规则中，[消耗积分]和[兑换金额]不允许为空，请重新输入。"));
                    }
                }
            }

            ArrayList orgidList = new ArrayList();
            StringBuilder checkOrgIds = new StringBuilder();
            // row counts only rows with a positive organization id, so duplicate positions are
            // numbered among those rows. Rows with no organization are skipped entirely.
            int row = 0;
            if (regData.Count <= 0)
            {
                sbError.AppendLine(string.Format("适用范围-组织信息 不允许为空，请重新输入。"));
            }
            else
            {
                foreach (DynamicObject d in regData)
                {
                    //验证：组织编码 不允许重复
                    int entityOrgId = Convert.ToInt32(d["FEntityOrgId_Id"]);
                    if (entityOrgId > 0)
                    {
                        if (orgidList.Contains(entityOrgId))
                        {
                            // Example: organizations 7, 9, 7 in the first three rows give IndexOf
                            // 0 and row 2, reported as rows 1 and 3. A further 7 would again name
                            // row 1 as the first occurrence.
                            sbError.AppendLine(string.Format("适用范围中，第{0}行与第{1}行记录，[组织编码]重复，请重新输入。", orgidList.IndexOf(entityOrgId) + 1, row + 1));
                        }
                        else
                        {
                            orgidList.Add(entityOrgId);
                        }

                        if (checkOrgIds.Length > 0)
                        {
                            checkOrgIds.Append(",");
                        }
                        // checkOrgIds becomes a comma list such as "7,9,7" that goes straight into
                        // the SQL IN clause. Repeated ids do not change what IN matches.
                        checkOrgIds.Append(entityOrgId);
                        row++;
                    }
                }

                //验证：适用范围，在生效期内规则是否有相同组织的适用范围
                if (checkOrgIds.Length > 0 && DateTime.Compare(beginDate, endDate) <= 0)
                {
                    string filterIDStr = string.Empty;
                    List<SqlParam> sqlParams = new List<SqlParam>();
                    sqlParams.Add(new SqlParam("@BeginDate", KDDbType.DateTime, beginDate));
                    sqlParams.Add(new SqlParam("@EndDate", KDDbType.DateTime, endDate));
                    // A saved bill excludes its own FID, so editing an existing rule does not
                    // match its own scope rows. A new bill has no key yet and is compared with
                    // every rule.
                    if (this.View.Model.GetPKValue() != null)
                    {
                        filterIDStr += " and DCRR.FID !=@FID ";
                        sqlParams.Add(new SqlParam("@FID", KDDbType.Int64, Convert.ToInt64(this.View.Model.GetPKValue())));
                    }
                    // The three UNION branches find rules whose period contains the new begin
                    // date, contains the new end date, or lies wholly inside the new range.
                    // Together they catch any overlap of closed ranges; for example, an existing
                    // period of days 5–20 and a new one of days 10–30 meet in the first branch.
                    // UNION drops repeated org/number/name rows, and the name join uses the user's
                    // locale.
                    string sql = string.Format(@"
SELECT DCRR.FENTITYORGID,DCR.FNumber,DCRL.FName FROM {0} DCRR
LEFT JOIN {1} DCRL ON DCRL.FID=DCRR.FID AND DCRL.FLOCALEID={3}
LEFT JOIN {2} DCR ON DCR.FID=DCRR.FID
WHERE DCRR.FENTITYORGID IN ({4}) {5} AND FBEGINDATE<=@BeginDate AND FENDDATE>=@BeginDate
UNION
SELECT DCRR.FENTITYORGID,DCR.FNumber,DCRL.FName FROM {0} DCRR
LEFT JOIN {1} DCRL ON DCRL.FID=DCRR.FID AND DCRL.FLOCALEID={3}
LEFT JOIN {2} DCR ON DCR.FID=DCRR.FID
WHERE DCRR.FENTITYORGID IN ({4}) {5} AND FBEGINDATE<=@EndDate AND FENDDATE>=@EndDate 
UNION
SELECT DCRR.FENTITYORGID,DCR.FNumber,DCRL.FName FROM {0} DCRR
LEFT JOIN {1} DCRL ON DCRL.FID=DCRR.FID AND DCRL.FLOCALEID={3}
LEFT JOIN {2} DCR ON DCR.FID=DCRR.FID
WHERE DCRR.FENTITYORGID IN ({4}) {5} AND FBEGINDATE>=@BeginDate AND FENDDATE<=@EndDate 
", ENTITYREG, ENTITYHEAD_L, ENTITYHEAD, this.Context.UserLocale.LCID, checkOrgIds.ToString(), filterIDStr);
                    var dataset = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, sqlParams.ToArray());
                    foreach (DynamicObject d in dataset)
                    {
                        int orgid = Convert.ToInt32(d["FENTITYORGID"]);
                        string schemeNumber = d["FNumber"].ToString();
                        string name = d["FName"].ToString();
                        // row is reset here and counts every scope row, so this message gives
                        // absolute row positions. Each matching row is reported once per
                        // conflicting rule returned.
                        row = 0;
                        foreach (DynamicObject regRow in regData)
                        {
                            int entityOrgId = Convert.ToInt32(regRow["FEntityOrgId_Id"]);
                            if (entityOrgId == orgid)
                            {
                                sbError.AppendLine(string.Format("适用范围中，第{0}行组织信息，在生效期内与方案[{1} - {2}]中适用范围的组织信息重复，请重新输入。", row + 1, schemeNumber, name));
                            }
                            row++;
                        }
                    }
                }
            }

            if (sbError.Length > 0)
            {
                this.View.ShowErrMessage(sbError.ToString());
                e.Cancel = true;
            }
        }

    }
}
