/*
 * Keeps a running per-shop balance of cash that should be deposited, stored as dated rows in
 * T_DepositInventory, each flagged as an initial row or a carried row. When new data is created,
 * the shops the user may initialize are looked up while IniOrgIdList is still null. That list then
 * limits the shop picker and every reload of the carry grid. Choosing shops in FOrgRange fills
 * orgIdList, which both toolbar actions require. Initialize replaces the chosen shops' rows with
 * one initial row each; carry runs one SQL batch that turns each shop's latest balance plus later
 * movements into a carried row for the carry date.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 门店应存现金结转插件
    /// </summary>
    /// <remarks>
    /// 结转：结转所选门店应存现金
    /// 初始化：设定初始应存金额
    /// </remarks>
    [Description("门店应存现金结转插件")]
    public class ShopShouldDepositCarry : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 门店ID列表
        /// </summary>
        private List<long> orgIdList;

        /// <summary>
        /// 具有初始化权限门店ID列表
        /// </summary>
        private List<long> IniOrgIdList;

        /// <summary>
        /// 拼接SQL
        /// </summary>
        private StringBuilder sbSql = new StringBuilder();

        /// <summary>
        /// 写入数据库SQL
        /// </summary>
        private List<SqlObject> lstSql = new List<SqlObject>();

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            View.GetControl<EntryGrid>("FEntityAction").SetFireDoubleClickEvent(true);      //设置单据双击事件可用
        }

        /// <summary>
        /// 数据变化后触发事件
        /// 根据所选门店获取结转记录
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Only FOrgRange is handled here; a null new value leaves orgIdList holding the
            // previous selection.
            if (e.Field.Key == "FOrgRange" && e.NewValue != null)
            {
                //获取选择的门店
                List<long> orgIdList = new List<long>();
                // The multi-select field hands its ids over as strings, and each one must parse as
                // a long or Convert.ToInt64 throws.
                var ids = (string[])e.NewValue;
                foreach (var item in ids)
                {
                    orgIdList.Add(Convert.ToInt64(item));
                }
                // Kept on the instance so that DoAction, InitData, GetNotCarryOrg and SaveInitData
                // all act on this selection.
                this.orgIdList= orgIdList;
                // The reload lists rows for every shop in IniOrgIdList, not only the shops just
                // selected.
                LoadEntityActionData();
            }
            base.DataChanged(e);
        }

        /// <summary>
        /// F7选单前
        /// 根据用户权限设置门店选单
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            //门店选单
            if (e.BaseDataField.Key.Equals("FOrgRange"))
            {
                // Limits the picker to shops in IniOrgIdList, which CreateNewData fills; for
                // example, ids 100 and 101 give the filter " FOrgId IN (100,101) ".
                var strWhere = string.Format(" FOrgId IN ({0}) ", string.Join(",", IniOrgIdList));
                e.ListFilterParameter.Filter = strWhere;
            }
        }

        /// <summary>
        /// 绑定数据后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        /// <summary>
        /// 菜单栏点击
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys not listed here are ignored.
            switch (e.BarItemKey)
            {
                //结转
                case "btCarry":
                    DoAction();
                    break;
                //初始化
                case "btInitialize":
                    InitData();
                    break;
                //刷新
                case "btRefresh":
                    //刷新数据
                    LoadEntityActionData();
                    break;
                //退出
                case "tbExit":
                    {
                        this.View.Close();
                        break;
                    }
            }
        }

        /// <summary>
        /// 创建新数据包对象
        /// </summary>
        /// <param name="e"></param>
        public override void CreateNewData(BizDataEventArgs e)
        {
            var bizInfo = this.Model.BillBusinessInfo;
            var dtype = bizInfo.GetDynamicObjectType();
            // The carry entry is taken by position, so it must stay the second entity in the
            // form's metadata; LoadEntityActionData reaches the same entity through the key
            // FEntityAction.
            var actionEntity = this.View.BusinessInfo.Entrys[1];    //结转分录
            var entryDtype = actionEntity.DynamicObjectType;
            var dobj = new DynamicObject(dtype);
            // New data starts with the carry date set to today, with the time of day removed.
            dobj["CarryDate"] = DateTime.Now.Date;
            // This is the entry collection inside dobj itself, so rows added to actIds end up in
            // the new data object.
            var actIds = actionEntity.DynamicProperty.GetValue<DynamicObjectCollection>(dobj);

            //获取用户权限中有初始化的门店
            var businessObj = GetBusinessObject();
            // The permission lookup runs only while the list is null, so later calls reuse
            // whatever list was stored.
            if (IniOrgIdList == null)
            {
                IniOrgIdList = PermissionServiceHelper.GetPermissionOrg(this.Context, businessObj, "6e44119a58cb4a8e86f6c385e14a17ad");     //查询初始化的门店权限
            }
            //如果用户没有门店初始化权限，则不载入数据
            if (IniOrgIdList == null || IniOrgIdList.Count < 1) 
            {
                // With no permitted shops the form still gets a data object, with its date set and
                // an empty carry grid.
                e.BizDataObject = dobj;
                return;
            }
            //获取需要结转的记录
            var dtActions = this.GetCarryData(IniOrgIdList);
            if (dtActions != null && dtActions.Rows.Count > 0)
            {
                var index = 0;
                foreach (DataRow drAction in dtActions.Rows)
                {
                    var dobjAction = new DynamicObject(entryDtype);
                    // Seq counts up from 0 in row order, matching the numbering in
                    // LoadEntityActionData.
                    dobjAction["Seq"] = index;
                    dobjAction["OrgNo"] = drAction["FORGNO"].ToString();
                    dobjAction["OrgName"] = drAction["FORGNAME"].ToString();
                    // FDate is converted through its string form, so that text must parse as a
                    // date in the current culture.
                    dobjAction["EndDate"] = Convert.ToDateTime(drAction["FDate"].ToString());
                    dobjAction["EndAmount"] = drAction["FEndAmount"];
                    dobjAction["IsInitialize"] = drAction["FIsInitialize"];
                    actIds.Add(dobjAction);
                    index++;
                }
            }

            e.BizDataObject = dobj;
        }

        /// <summary>
        /// 加载门店id列表
        /// </summary>
        /// <returns></returns>
        private List<long> LoadOrgIds()
        {
            // Builds the same permission object as GetBusinessObject, queries the same permission
            // item that CreateNewData uses, and returns the permitted shop ids directly.
            var bizInfo = this.View.ParentFormView.BillBusinessInfo;
            var businessObj = new BusinessObject
            {
                Id = bizInfo.GetForm().Id,
                PermissionControl = bizInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.OpenParameter.SubSystemId,
            };
            var ids = PermissionServiceHelper.GetPermissionOrg(this.Context, businessObj, "6e44119a58cb4a8e86f6c385e14a17ad");
            return ids;
        }

        /// <summary>
        /// 获取权限对象
        /// </summary>
        /// <returns></returns>
        private BusinessObject GetBusinessObject()
        {
            // Permission is checked against the parent form's id, its permission-control setting
            // and the subsystem it was opened with, so ParentFormView must be set.
            var bizInfo = this.View.ParentFormView.BillBusinessInfo;
            var businessObj = new BusinessObject
            {
                Id = bizInfo.GetForm().Id,
                PermissionControl = bizInfo.GetForm().SupportPermissionControl,
                SubSystemId = this.View.ParentFormView.OpenParameter.SubSystemId,
            };
            return businessObj;
        }

        /// <summary>
        /// 载入结转列表数据
        /// </summary>
        private void LoadEntityActionData()
        {
            //如果没有门店初始化权限，直接跳过
            if (IniOrgIdList == null || IniOrgIdList.Count < 1)
            {
                return;
            }
            //重新载入结转列表数据
            var colActions = this.View.Model.DataObject["EntityAction"] as DynamicObjectCollection;
            // Existing rows are cleared first, so refresh, carry and initialize each rebuild the
            // grid instead of appending to it.
            colActions.Clear();     //清空
            // Looked up by key here, while CreateNewData uses Entrys[1]; both must refer to the
            // same entity.
            var entity = this.View.BusinessInfo.GetEntity("FEntityAction");
            var entryDtype = entity.DynamicObjectType;
            var dtActions = this.GetCarryData(IniOrgIdList);
            var index = 0;
            foreach (DataRow drAction in dtActions.Rows)
            {
                var dobj = new DynamicObject(entryDtype);
                dobj["Seq"] = index;
                dobj["OrgNo"] = drAction["FORGNO"].ToString();
                dobj["OrgName"] = drAction["FORGNAME"].ToString();
                dobj["EndDate"] = Convert.ToDateTime(drAction["FDate"].ToString());
                dobj["EndAmount"] = drAction["FEndAmount"];
                dobj["IsInitialize"] = drAction["FIsInitialize"];
                colActions.Add(dobj);
                index++;
            }
            //更新视图
            this.View.UpdateView();
        }

        /// <summary>
        /// 获取要结转的数据
        /// </summary>
        /// <param name="orgIdList">门店列表</param>
        /// <returns>结转记录列表</returns>
        private DataTable GetCarryData(List<long> orgIdList)
        {
            // This local builder hides the sbSql field, so running the query never disturbs SQL
            // that DoAction or SaveInitData are building.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(" SELECT A.FORGID,C.FNUMBER FORGNO,D.FNAME FORGNAME,A.FDate,A.FEndAmount,A.FIsInitialize");
            sbSql.AppendLine(" FROM T_DepositInventory A");
            sbSql.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS C ON A.FORGID=C.FORGID");
            // Shop names come from the user's locale through {0}, and a shop with no name row in
            // that locale is dropped by the inner join.
            sbSql.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS_L D ON A.FORGID=D.FORGID AND D.FLOCALEID={0}");
            sbSql.AppendLine(" WHERE 1 = 1");
            sbSql.AppendLine(" AND {1}");
            sbSql.AppendLine(" ORDER BY C.FNUMBER,A.FDate");
            // {0} becomes the user's LCID and {1} becomes the filter from GetInFilter; ids 100 and
            // 101 give C.FORGID in (100,101).
            var datas = DBServiceHelper.ExecuteDataSet(base.Context, string.Format(sbSql.ToString(), this.Context.UserLocale.LCID, GetInFilter(" C.FORGID", orgIdList)));
            // Only the first table of the returned set is read.
            return datas.Tables[0];
        }

        /// <summary>
        /// Builds an IN condition from the id list; for example, key a.FOrgID with ids 5 and 7
        /// gives " a.FOrgID in (5,7)". A null or empty list gives " a.FOrgID = -1 ", which keeps
        /// the SQL valid.
        /// </summary>
        private string GetInFilter(string key, List<long> valList)
        {
            //当值列表为空或除null值长度小于1时，不能拼接IN,否则外面传入的SQL会报错
            if (valList != null && valList.Count >= 1)
            {
                return string.Format(" {0} in ({1})", key, string.Join(",", valList));
            }
            return string.Format(" {0} = -1 ", key);
        }

        /// <summary>
        /// 获取没有初始化的门店
        /// </summary>
        /// <returns></returns>
        private string GetNotCarryOrg()
        {
            // Runs one query per selected shop to look for an initial row (FIsInitialize=1), plus
            // one more query per missing shop to fetch its name.
            StringBuilder sbSql = new StringBuilder();
            List<string> lstOrg = new List<string>();
            string notOrgName = string.Empty;
            foreach (long k in orgIdList)
            {
                sbSql.Clear();
                sbSql.AppendLine(string.Format(" SELECT top 1 * FROM T_DepositInventory where FIsInitialize=1 and FORGID={0}",k));
                DataSet ds = DBServiceHelper.ExecuteDataSet(base.Context, sbSql.ToString());
                if (ds.Tables[0].Rows.Count == 0)
                {
                    lstOrg.Add(GetOrgName(k));
                }
            }
            // Returns the names of shops that have no initial row, joined by commas; DoAction
            // refuses to carry when any name is returned.
            notOrgName = String.Join(",",lstOrg);

            return notOrgName;
        }

        /// <summary>
        /// 根据门店号获取门店名称
        /// </summary>
        /// <returns></returns>
        private string GetOrgName(long orgID)
        {
            StringBuilder sbSql = new StringBuilder();
            // Rows[0] below requires the shop to exist with at least one joined name row.
            sbSql.AppendLine(string.Format(" SELECT b.fname FROM T_ORG_ORGANIZATIONS a inner join T_ORG_ORGANIZATIONS_L b on a.FOrgID=b.FOrgID where a.FORGID={0}",orgID));
            DataSet ds = DBServiceHelper.ExecuteDataSet(base.Context, sbSql.ToString());
            return ds.Tables[0].Rows[0]["fname"].ToString();
        }

        /// <summary>
        /// 结转
        /// </summary>
        private void DoAction()
        {
            // A carry needs a shop selection, and without one the focus goes back to FOrgRange.
            if (orgIdList == null || orgIdList.Count < 1)
            {
                View.ShowMessage("请选择门店！", MessageBoxType.Notice);
                this.View.GetControl("FOrgRange").SetFocus();
                return;
            }
            // Every selected shop needs an initial row first, because the opening balance is read
            // from T_DepositInventory.
            string notOrg = GetNotCarryOrg();
            if (notOrg != string.Empty)
            {
                View.ShowMessage($"如下门店【{notOrg}】未初始化，请先初始化！", MessageBoxType.Notice);
                return;
            }
            // Keeps only the day, as yyyy-MM-dd text, so it can be compared with FDate, SHOPDAY
            // and the receipt dates in the SQL below.
            string strCarryDate = string.Format("{0:yyyy-MM-dd}", Convert.ToDateTime(this.Model.GetValue("FCarryDate").ToString()));
            // sbSql and lstSql are instance fields shared with SaveInitData, so both are cleared
            // before the batch is built.
            sbSql.Clear();
            lstSql.Clear();
            // Marks the batch as native database SQL, which the temp tables, isnull and convert
            // below depend on.
            sbSql.AppendLine("/*dialect*/");
            // For each shop, these four temp tables hold the opening balance and three movement
            // totals counted since that balance's date; all four are dropped at the end of the
            // batch.
            sbSql.AppendLine(" create table #TableBegin (FOrgID int,FEndAmount decimal(23,10),FIsInitialize bit)");
            sbSql.AppendLine(" create table #TablePos (FOrgID int,FBusinessAmount decimal(23,10))");
            sbSql.AppendLine(" create table #TableStore (FOrgID int,FStoreAmount decimal(23,10))");
            sbSql.AppendLine(" create table #TableDeposit (FOrgID int,FDepositAmount decimal(23,10))");
            // #TableBegin holds one opening row per shop: the row on that shop's latest FDate,
            // leaving out a carried row on the carry date itself. If an initial row and a carried
            // row share that date, MIN picks FIsInitialize 0, so the carried balance wins.
            sbSql.AppendLine(" insert into #TableBegin select a.FOrgID,a.FEndAmount,a.FIsInitialize  from T_DepositInventory a  ");
            sbSql.AppendLine($" inner join (select FOrgID,FDate,MIN(cast(FIsInitialize as int)) FIsInitialize from T_DepositInventory where not (FDate='{strCarryDate}' and FIsInitialize=0) group by FOrgID,FDate) c ");
            sbSql.AppendLine(" on a.FOrgID=c.FOrgID and a.FDate=c.FDate and a.FIsInitialize=c.FIsInitialize ");
            sbSql.AppendLine($" inner join (select FOrgID,max(FDate) FDate from T_DepositInventory where not (FDate='{strCarryDate}' and FIsInitialize=0) group by FOrgID) b ");
            sbSql.AppendLine($" on a.FOrgID=b.FOrgID and a.FDate=b.FDate where {GetInFilter(" a.FORGID", orgIdList)} ");
            sbSql.AppendLine(" insert into #TablePos ");
            // The POS movement is the net Debit minus Credit over balance lines of one settle
            // category, taken from bills in state 49 that are not revoked.
            sbSql.AppendLine(" select bill.FSHOPID as FOrgID,sum(bal.Debit-bal.Credit) as FBusinessAmount ");
            sbSql.AppendLine(" from pos_billState bs ");
            sbSql.AppendLine(" inner join pos_bill bill on bs.billid = bill.BillID and bs.fshopid = bill.fshopid ");
            sbSql.AppendLine(" inner join pos_billbalance bal on bs.billid = bal.billid and bs.fshopid = bal.fshopid ");
            sbSql.AppendLine(" inner join T_BD_SETTLETYPE setype on setype.FNUMBER = bal.BlncType and setype.FSETTLECATEGORY = '1' ");
            // This is the same opening-date subquery as in #TableBegin. Because the carry date's
            // own carried row is excluded, repeating a carry for the same date starts again from
            // the same point instead of stacking.
            sbSql.AppendLine($" inner join (select FOrgID,max(FDate) FDate from T_DepositInventory where not (FDate='{strCarryDate}' and FIsInitialize=0) group by FOrgID) b on bill.FSHOPID=b.FOrgID ");
            // The range runs from after the shop's opening date up to and including the carry
            // date, so sales on the opening date are not counted again.
            sbSql.AppendLine($" where bs.BILLSTATE = 49 and bill.ISREVOKED = 0 and bill.SHOPDAY > b.FDate and bill.SHOPDAY <= '{strCarryDate}' ");
            sbSql.AppendLine($" and {GetInFilter(" bill.FSHOPID", orgIdList)}");
            sbSql.AppendLine(" group by bill.FSHOPID ");
            sbSql.AppendLine(" insert into #TableStore ");
            // The card movement sums FREALFILLINGAMOUNT over journal rows of one bill type.
            sbSql.AppendLine(" select a.FORGID,sum(a.FREALFILLINGAMOUNT) as FStoreAmount ");
            sbSql.AppendLine(" from T_CRM_CARDJOURNALACCOUNT a ");
            sbSql.AppendLine($" inner join (select FOrgID,max(FDate) FDate from T_DepositInventory where not (FDate='{strCarryDate}' and FIsInitialize=0) group by FOrgID) b on a.FOrgID=b.FOrgID ");
            // Style 120 cut to 10 characters turns the receipt time into yyyy-mm-dd text, so it
            // compares by day with the opening date and the carry date.
            sbSql.AppendLine($" where a.FBILLTYPEID = 'f3d3e2e688c441abb293c80a83666f76' and convert(char(10),a.FRECEIPTTIME,120) > b.FDate and convert(char(10),a.FRECEIPTTIME,120) <= '{strCarryDate}' ");
            sbSql.AppendLine($" and {GetInFilter(" a.FORGID", orgIdList)}");
            sbSql.AppendLine(" group by a.FORGID ");
            sbSql.AppendLine(" insert into #TableDeposit ");
            // The deposit movement sums receive-bill entry amounts where the paying unit is the
            // shop as an organization and the contact unit is one fixed customer number.
            sbSql.AppendLine(" select  a.FPAYUNIT as FOrgID,sum(c.fREALRECAMOUNTFOR) as FDepositAmount ");
            sbSql.AppendLine(" from T_AR_RECEIVEBILL a ");
            sbSql.AppendLine(" inner join T_AR_RECEIVEBILLENTRY c on a.fid= c.fid ");
            sbSql.AppendLine(" inner join t_bd_customer b on  a.FPAYUNITTYPE = 'ORG_Organizations' and a.FCONTACTUNIT = b.FCUSTID and b.FNumber = '098' ");
            sbSql.AppendLine($" inner join (select FOrgID,max(FDate) FDate from T_DepositInventory where not (FDate='{strCarryDate}' and FIsInitialize=0) group by FOrgID) d on a.FPAYUNIT=d.FOrgID ");
            // Only bills that are not cancelled are counted, dated after the opening date and up
            // to the carry date, the same window as the other movements.
            sbSql.AppendLine($" where  a.FCANCELSTATUS = 'A' and a.FDATE > d.FDate and a.FDATE <= '{strCarryDate}' ");
            sbSql.AppendLine($" and {GetInFilter(" a.FPAYUNIT", orgIdList)}");
            sbSql.AppendLine(" group by a.FPAYUNIT ");
            // Removes any carried row already written for this date before the insert, so a re-run
            // replaces it; initial rows are kept.
            sbSql.AppendLine(" delete a from T_DepositInventory a");
            sbSql.AppendLine(" left join #TablePos b on a.FOrgID=b.FOrgID ");
            sbSql.AppendLine(" left join #TableStore c on a.FOrgID=c.FOrgID ");
            sbSql.AppendLine(" left join #TableDeposit d on a.FOrgID=d.FOrgID ");
            sbSql.AppendLine($" where a.FDate='{strCarryDate}' and a.FIsInitialize=0 ");
            sbSql.AppendLine($" and {GetInFilter(" a.FOrgID", orgIdList)}");
            sbSql.AppendLine(" insert into T_DepositInventory");
            // Closing equals opening plus POS plus card minus deposits, with a missing movement
            // counted as 0; for example, 1000 + 500 + 200 - 1200 = 500. A shop with no #TableBegin
            // row gets no carried row.
            sbSql.AppendLine($" select a.FOrgID,'{strCarryDate}',a.FEndAmount+isnull(b.FBusinessAmount,0)+isnull(c.FStoreAmount,0)-isnull(d.FDepositAmount,0),0 from #TableBegin a ");
            sbSql.AppendLine(" left join #TablePos b on a.FOrgID=b.FOrgID ");
            sbSql.AppendLine(" left join #TableStore c on a.FOrgID=c.FOrgID ");
            sbSql.AppendLine(" left join #TableDeposit d on a.FOrgID=d.FOrgID ");
            sbSql.AppendLine($" where {GetInFilter(" a.FOrgID", orgIdList)}");
            sbSql.AppendLine(" drop table #TableBegin ");
            sbSql.AppendLine(" drop table #TablePos ");
            sbSql.AppendLine(" drop table #TableStore ");
            sbSql.AppendLine(" drop table #TableDeposit ");
            // The whole script goes in as one SqlObject with no parameters, since its values are
            // already written into the text.
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            if (lstSql.Count > 0)
            {
                DBUtils.ExecuteBatch(base.Context, lstSql);
            }
            // Reloads the grid so it shows the new carried rows.
            LoadEntityActionData();
            View.ShowMessage("结转成功！", MessageBoxType.Notice);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitData()
        {
            // Initialize also needs a shop selection, and sends the focus back to FOrgRange
            // without one.
            if (orgIdList == null || orgIdList.Count < 1)
            {
                View.ShowMessage("请选择门店！", MessageBoxType.Notice);
                this.View.GetControl("FOrgRange").SetFocus();
                return;
            }
            // Rejects the amount when its text is "0" or blank.
            if (this.Model.GetValue("FInitAmount").ToString() == "0" || string.IsNullOrWhiteSpace(this.Model.GetValue("FInitAmount").ToString()))
            {
                View.ShowMessage("请输入初始应存金额！", MessageBoxType.Notice);
                this.View.GetControl("FInitAmount").SetFocus();
                return;
            }

            // The deletion runs only from the Yes callback of this confirmation; any other answer
            // leaves the table unchanged.
            this.View.ShowMessage("初始化将删除所选门店所有结转数据，是否确定初始化？",
            MessageBoxOptions.YesNo, (result) =>
            {
                if (result == MessageBoxResult.Yes)
                {
                    SaveInitData();
                }
            }, string.Empty, MessageBoxType.Notice);
        }

        /// <summary>
        /// 保存初始化数据
        /// </summary>
        private void SaveInitData()
        {
            // FCarryDate also serves as the initial date, written into the SQL as the value's
            // string form.
            string strIniDate = this.Model.GetValue("FCarryDate").ToString();
            // The amount is parsed as a double and written into the SQL text.
            double strIniAmount = Convert.ToDouble(this.Model.GetValue("FInitAmount").ToString());
            sbSql.Clear();
            lstSql.Clear();

            // Deletes every row of the selected shops, both initial and carried, then inserts one
            // initial row per shop. For example, shops 5 and 7 with 800 end up with two rows, each
            // holding 800 with flag 1.
            sbSql.AppendLine(" delete from T_DepositInventory ");
            sbSql.AppendLine($"where {GetInFilter(" FORGID", orgIdList)} ");
            foreach (long k in orgIdList)
            {
                sbSql.AppendLine(" insert into T_DepositInventory ");
                sbSql.AppendLine($"values({k},'{strIniDate}',{strIniAmount},1)");
            }
            lstSql.Add(new SqlObject(sbSql.ToString(), new List<SqlParam>()));
            if (lstSql.Count > 0)
            {
                DBUtils.ExecuteBatch(base.Context, lstSql);
            }
            // Reloads the grid so it shows the new initial rows.
            LoadEntityActionData();
            View.ShowMessage("初始化成功！", MessageBoxType.Notice);

        }
    }
}
