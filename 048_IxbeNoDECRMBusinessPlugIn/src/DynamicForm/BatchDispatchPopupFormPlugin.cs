/*
 * Lets a user issue guest cards from one or more opening organisations to one or more target
 * organisations. The opener passes the allowed organisation ids as "orgList". OnLoad and
 * UpdateDestOrgValue derive the target picker's filter from that list, so opening and target
 * organisations stay disjoint. Query lists cards that still lack an issue record for at least one
 * target, fills the grid and enables dispatch. Any change to a filter field disables dispatch
 * again, so Dispatch runs with the filters of the last query. It then inserts the missing issue
 * rows in one SQL statement and reports the count.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CRM.Business.PlugIn.DynamicForm
{
    /// <summary>
    /// 会员卡批量分发
    /// </summary>
    [Description("会员卡批量分发")]
    public class BatchDispatchPopupFormPlugin : AbstractDynamicFormPlugIn
    {
        //开卡组织
        List<long> createOrgFilter = new List<long>();

        //目标组织
        List<long> destOrgFilter = new List<long>();

        /// <summary>
        /// Expects the opener to pass "orgList" as a List&lt;long&gt;. The first target list is
        /// every allowed org except the current one: orgList {1,2,3} with current org 1 gives
        /// {2,3}. The current org is also preselected as opening org.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            //获取开卡组织
            createOrgFilter = View.OpenParameter.GetCustomParameter("orgList") as List<long>;
            //开卡组织排除当前组织就是目标组织
            destOrgFilter = createOrgFilter.Except(new List<long>() { Context.CurrentOrganizationInfo.ID }).ToList();

            View.Model.SetValue("FCreateOrgId", Context.CurrentOrganizationInfo.ID);
            View.UpdateView("FCreateOrgId");
        }

        /// <summary>
        /// Dispatch starts disabled after binding; only a completed Query enables it.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            SetDiapatchButtonEnable(false);
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // Keys are compared in lower case, so the casing of the button keys in the form
            // metadata does not matter.
            switch (e.Key.ToLower())
            {
                case "fbtnquery":
                    Query();
                    break;
                case "fbtndispatch":
                    Dispatch();
                    break;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            switch (e.FieldKey.ToLower())
            {
                case "fcreateorgid":
                    // The opening org picker is limited to the orgs passed in on open. An empty
                    // list offers no org.
                    e.ListFilterParameter.Filter = createOrgFilter.Count == 0 ? "1 = 0" : string.Format(" FOrgId in ({0})", string.Join<long>(",", createOrgFilter));
                    break;
                // The target list is the cached destOrgFilter, which UpdateDestOrgValue rebuilds
                // whenever the opening orgs change.
                case "fdestorgid":
                    //目标组织不可以选当前组织
                    if (destOrgFilter.Count > 0)
                        e.ListFilterParameter.Filter = string.Format(" FOrgId in ({0})", string.Join<long>(",", destOrgFilter));
                    else
                        e.ListFilterParameter.Filter = "1 = 0";
                    break;
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            // Changing any filter field makes the grid from the last Query stale, so dispatch
            // stays disabled until the user queries again.
            switch (e.Key.ToLower())
            {
                case "fdestorgid":
                case "fcardtypeid":
                    SetDiapatchButtonEnable(false);
                    break;
                case "fcreateorgid":
                    SetDiapatchButtonEnable(false);
                    // Changing the opening orgs also rebuilds the target filter and clears the
                    // current target selection.
                    UpdateDestOrgValue();
                    break;
            }
        }

        /// <summary>
        /// Targets become every allowed org not chosen as opening org: allowed {1,2,3} with opening
        /// {1,3} gives {2}. Clearing FDestOrgId drops any target that is now also an opening org.
        /// </summary>
        private void UpdateDestOrgValue()
        {
            var createOrgList = GetOrgId<long>("FCreateOrgId");

            this.destOrgFilter = createOrgFilter.Except(createOrgList).ToList();
            View.Model.SetValue("FDestOrgId", null);
            View.UpdateView("FDestOrgId");
        }

        /// <summary>
        /// Validates the selection, replaces the grid rows with the cards GetFilterCard returns,
        /// and stores their number in FCount. Dispatch later uses FCount to work out how many pairs
        /// needed no work.
        /// </summary>
        private void Query()
        {
            var sourceOrgList = GetOrgId<long>("FCreateOrgId");
            var destOrgList = GetOrgId<long>("FDestOrgId");
            var cardTypeList = GetOrgId<string>("FCardTypeId");

            // Both org selections are required. Card types are optional; an empty list applies no
            // type filter.
            if (sourceOrgList.Count <= 0 || destOrgList.Count <= 0)
            {
                View.ShowErrMessage("请选择开卡组织、目标组织。");
                return;
            }

            // An org present in both lists is rejected before any SQL runs.
            if (sourceOrgList.Intersect(destOrgList).Count() > 0)
            {
                View.ShowErrMessage("开卡组织与目标组织不得重复。");
                return;
            }

            //清空旧的因筛选创建而展开的原始行
            View.Model.DeleteEntryData("FBatchDispatchEntity");

            var entity = View.Model.BillBusinessInfo.GetEntryEntity("FBatchDispatchEntity");

            var dt = GetFilterCard(sourceOrgList, cardTypeList, destOrgList);
            int rowIndex = 0;
            foreach (DynamicObject row in dt)
            {
                var dynObjType = entity.DynamicObjectType;
                var entryRow = new DynamicObject(dynObjType);
                // Each grid row is a display copy: sequence, org name, card number, name and card
                // type, all as strings. The card FID itself is not kept in the grid.
                entryRow["FSeq"] = row["FSeq"].ToString();
                entryRow["FOrgName"] = row["FOrgName"].ToString();
                entryRow["FGuestCardNo"] = row["FGuestCardNo"].ToString();
                entryRow["FSerialNo"] = row["FSerialNo"].ToString();
                entryRow["FCardType"] = row["FCardType"].ToString();
                View.Model.CreateNewEntryRow(entity, rowIndex, entryRow);
                rowIndex++;
            }

            // The success count resets to zero for the new result set.
            View.Model.SetValue("FSuccCount", 0);
            View.UpdateView("FSuccCount");
            View.Model.SetValue("FCount", dt.Count);
            View.UpdateView("FCount");
            View.UpdateView("FBatchDispatchEntity");

            SetDiapatchButtonEnable(true);
        }

        private void Dispatch()
        {
            // Reads the same three fields Query used; any change to them disables the button, so
            // they match the listed cards.
            var sourceOrgList = GetOrgId<long>("FCreateOrgId");
            var destOrgList = GetOrgId<long>("FDestOrgId");
            var cardTypeList = GetOrgId<string>("FCardTypeId");

            DoDispatch(sourceOrgList, cardTypeList, destOrgList);
        }

        /// <summary>
        /// 将开卡组织中尚未分发的会员卡分发到目标组织
        /// </summary>
        /// <param name="sourceOrgList"></param>
        /// <param name="cardTypeList"></param>
        /// <param name="destOrgFilter"></param>
        private void DoDispatch(List<long> sourceOrgList, List<string> cardTypeList, List<long> destOrgFilter)
        {
            // The destOrgFilter parameter shadows the field; here it holds the orgs chosen in
            // FDestOrgId. With no opening or target org, nothing is inserted and no message is
            // shown.
            if (sourceOrgList.Count <= 0 || destOrgFilter.Count <= 0)
            {
                return;
            }

            //准备过滤字符串
            string soids = string.Join<long>(",", sourceOrgList);
            string oids = string.Join<long>(",", destOrgFilter);

            string topOrgFilter = string.Empty;

            if (cardTypeList.Count > 0)
            {
                //准备开卡类型过滤
                foreach (var ctid in cardTypeList)
                {
                    // Each card type id is wrapped in single quotes with inner quotes doubled: ids
                    // A and B'C build ",'A','B''C'". Substring(1) then drops the leading comma.
                    topOrgFilter += string.Format(",'{0}'", ctid == null ? ctid : ctid.Replace("'", "''"));
                }
                topOrgFilter = string.Format(" and gc.FCARDTYPEID in ({0}) ", topOrgFilter.Substring(1));
            }

            //准备目标组织范围
            StringBuilder sbToOrgRange = new StringBuilder();
            // destOrgFilter[0] exists because the count was checked above. For targets 101 and 102
            // the text is "select 101 FDestOrgId", "union all", "select 102 FDestOrgId", which
            // becomes the body of the cte of target ids.
            sbToOrgRange.AppendLine(string.Format("select {0} FDestOrgId", destOrgFilter[0]));
            for (int i = 1; i < destOrgFilter.Count; i++)
            {
                sbToOrgRange.AppendLine(string.Format("union all"));
                sbToOrgRange.AppendLine(string.Format("select {0} FDestOrgId", destOrgFilter[i]));
            }

            // Cross-joins each qualifying card of the opening orgs with every target in the cte
            // and inserts one issue row per pair. Each row gets a new GUID key, the current user
            // as issuer and the server time. The not exists clause skips pairs that already have
            // an issue row, so a rerun inserts nothing new. Placeholders: {0} opening orgs, {1}
            // card type clause, {2} target orgs, {3} cte body, {4} user id.
            string strSql = string
                .Format(@"/*dialect*/with cte(FDestOrgId)
									as (
										{3}
									)
									insert into T_CRM_GUESTCARD_ISSUE(FISSUEPKID, FID, FISSUEORGID, FISSUEMAN, FISSUEDATE)
									select newid(),
									gc.FID, c.FDestOrgId , {4}, GETDATE()
									from T_CRM_GUESTCARD gc , cte c
									where gc.FCREATEORGID in ({0})
									and gc.FDOCUMENTSTATUS='C' and gc.FFORBIDSTATUS='A' and gc.FRPTLOSTSTATUS='A' and gc.FFREEZESTATUS='A'
									{1}
									and not exists (select 1 from--已经分发的门店的卡
									(
										select gci.* from 
											(select FID,FISSUEORGID from T_CRM_GUESTCARD_ISSUE where FISSUEORGID in ({2})) gci
										inner join 
										(select FID from  T_CRM_GUESTCARD where FCREATEORGID in ({0}) and FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' and FRPTLOSTSTATUS='A' and FFREEZESTATUS='A' {1}) gc 
											on gci.FID=gc.FID
									)t
									 where FID=gc.FID and FISSUEORGID = c.FDestOrgId)", soids, topOrgFilter, oids, sbToOrgRange.ToString(), Context.UserId);

            try
            {
                // Execute returns the number of inserted rows, that is, the card-target pairs
                // newly issued.
                int eff = DBUtils.Execute(Context, strSql);
                // The skipped count assumes every listed card was paired with each target. With
                // FCount 10 and 2 targets there are 20 pairs, so 15 inserted reports 5 that needed
                // no dispatch.
                int orgCount = View.Model.GetValue("FCount") == null ? 0 : Convert.ToInt32(View.Model.GetValue("FCount"));
                View.Model.SetValue("FSuccCount", eff);
                View.UpdateView("FSuccCount");
                //给提示
                string msg = string.Format("成功分发{0}条记录,无需分发{1}条", eff, orgCount * destOrgFilter.Count - eff);
                //清除分发的列表
                View.Model.DeleteEntryData("FBatchDispatchEntity");
                // After dispatching, the grid is emptied and the button disabled, so a second
                // dispatch needs a new query.
                SetDiapatchButtonEnable(false);
                View.ShowMessage(msg
                    , MessageBoxOptions.OK
                    , (r) =>
                    {
                        // FCount is reset only after the user closes the message.
                        View.Model.SetValue("FCount", 0);
                        View.UpdateView("FCount");
                    });
            }
            catch (Exception ex)
            {
                // Failures are only logged: no message is shown, and the grid and button keep
                // their state.
                Kingdee.BOS.Log.Logger.Error("CY_BatchDispatch", "DoDispatch", ex);
            }
        }

        /// <summary>
        /// Reads a multi-select field as a DynamicObjectCollection and converts each item's
        /// "&lt;field&gt;_Id" value to T. For example, FCreateOrgId items yield their
        /// FCreateOrgId_Id values as long. It is also used for the card type field with T as
        /// string.
        /// </summary>
        private List<T> GetOrgId<T>(string field)
        {
            List<T> retList = new List<T>();
            var orgInfoArray = View.Model.GetValue(field) as DynamicObjectCollection;
            foreach (var item in orgInfoArray)
            {
                var elementId = string.Format("{0}_Id", field);
                retList.Add((T)Convert.ChangeType(item[elementId], typeof(T)));
            }
            return retList;
        }

        /// <summary>
        /// Lists cards of the opening orgs that pass the same status and type filters as DoDispatch
        /// and still lack an issue record for at least one target. Returns null when either org
        /// list is empty.
        /// </summary>
        private DynamicObjectCollection GetFilterCard(List<long> sourceOrgList, List<string> cardTypeList, List<long> destOrgFilter)
        {
            if (sourceOrgList.Count <= 0 || destOrgFilter.Count <= 0)
            {
                return null;
            }

            //准备过滤字符串
            string soids = string.Join<long>(",", sourceOrgList);
            string oids = string.Join<long>(",", destOrgFilter);

            string topOrgFilter = string.Empty;

            if (cardTypeList.Count > 0)
            {
                //准备开卡类型过滤
                foreach (var ctid in cardTypeList)
                {
                    topOrgFilter += string.Format(",'{0}'", ctid == null ? ctid : ctid.Replace("'", "''"));
                }
                topOrgFilter = string.Format(" and gc.FCARDTYPEID in ({0}) ", topOrgFilter.Substring(1));
            }

            // The right join keeps cards that have no issue rows, and COUNT(gci.FID) counts only
            // matching issue rows. A card is listed when that count is below the number of
            // targets: with 3 targets, a card issued to 2 of them appears and one issued to all 3
            // does not. Names are read for locale 2052, Simplified Chinese.
            string strSql = string.Format(
                    @"/*dialect*/ 
					select row_number() over(order by gc.FID) FSeq,
					gc.FID,gc.FCREATEORGID FOrgId, orgl.FNAME FOrgName, gc.FNUMBER FGuestCardNo
					, ISNULL(gcl.FNAME,'') FSerialNo,ad.FDATAVALUE FCardType
					from T_CRM_GUESTCARD gc
					left join T_ORG_ORGANIZATIONS_L orgl on orgl.FORGID = gc.FCREATEORGID and orgl.FLOCALEID=2052
					left join T_CRM_GUESTCARD_L gcl on gcl.FID = gc.FID and gcl.FLOCALEID=2052
					LEFT JOIN T_BAS_ASSISTANTDATAENTRY_L ad on ad.FENTRYID=gc.FCARDTYPEID AND ad.FLOCALEID=2052
					where gc.FCREATEORGID in ({0})
					and gc.FDOCUMENTSTATUS='C' and gc.FFORBIDSTATUS='A' and gc.FRPTLOSTSTATUS='A' and gc.FFREEZESTATUS='A'
					{1}
					and exists
					(
						select 1 from 
						(
							select  gc.FID  from --在开卡组织存在的卡，但是目标组织不是全部都已经分发的会员卡
							(select FID,FISSUEORGID from T_CRM_GUESTCARD_ISSUE where FISSUEORGID in ({2})) gci
							right join 
							(select FID from  T_CRM_GUESTCARD where FCREATEORGID in ({0}) and FDOCUMENTSTATUS='C' and FFORBIDSTATUS='A' and FRPTLOSTSTATUS='A' and FFREEZESTATUS='A' {1}) gc 
							on gci.FID=gc.FID group by gc.FID having(COUNT(gci.FID))<{3}
						)t where t.FID=gc.FID
					)", soids, topOrgFilter, oids, destOrgFilter.Count);


            return DBUtils.ExecuteDynamicObject(Context, strSql);
        }

        private void SetDiapatchButtonEnable(bool enable)
        {
            // FBtnDispatch is the same button whose click key is matched as "fbtndispatch" above.
            View.GetControl("FBtnDispatch").Enabled = enable;
        }
    }
}
