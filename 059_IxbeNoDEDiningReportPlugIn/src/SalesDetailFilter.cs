/*
 * Runs the filter dialog for the staff sales-detail report. It fills the settlement-type and
 * bill-type combos from lazily loaded, cached lists and selects the first item of each. The
 * multi-organisation selection is copied into FOrgId as a comma-separated id string. The lookups
 * and number entry for floors, foods, rooms, departments and periods read that selection. These
 * pickers are limited to the chosen organisations through GetOrgFilter, and they are blocked with
 * a prompt while no organisation is chosen.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Report.PlugIn
{
        /// <summary>
        /// 员工销售明细帐表—查询窗体插件
        /// </summary>
         [Description("员工销售明细帐表—查询窗体插件")]
        public class SalesDetailFilter : AbstractCommonFilterPlugIn
        {
            //结算类型
            private List<EnumItem> blncTypeList = new List<EnumItem>();
            //账单列表
            private List<EnumItem> billTypeList = new List<EnumItem>();

            public override void TreeNodeClick(TreeNodeArgs e)
            {
                base.TreeNodeClick(e);
                //多组织（所有引入组织）
                this.InitMulOrgId("FOrgIdMul");
            }

            public override void AfterBindData(EventArgs e)
            {
                base.AfterBindData(e);

                // Each combo is filled only when the form's metadata contains that field key, so
                // the same plug-in works on forms that lack either field.
                if (this.View.BusinessInfo.GetFieldList().Select(f => f.Key).Contains("FMulBlncType"))
                {
                    this.View.GetFieldEditor<ComboFieldEditor>("FMulBlncType", -1).SetComboItems(BlncTypeList);
                    // The order matters here: reading BlncTypeList on the line above loads the
                    // cache, so this count on the field sees the loaded items. Checking the count
                    // first would find zero.
                    if (blncTypeList.Count() > 0)
                    {
                        this.View.Model.SetValue("FMulBlncType", BlncTypeList.FirstOrDefault().Value);
                    }
                }
                if (this.View.BusinessInfo.GetFieldList().Select(f => f.Key).Contains("FMulBillType"))
                {
                    this.View.GetFieldEditor<ComboFieldEditor>("FMulBillType", -1).SetComboItems(BillTypeList);
                    if (billTypeList.Count() > 0)
                    {
                        // For bill types, the first item is always the "全部" entry with value
                        // -99999.
                        this.View.Model.SetValue("FMulBillType", BillTypeList.FirstOrDefault().Value);
                    }
                }
            }

            /// <summary>
            /// Loaded once and cached for the life of the plug-in; the query runs only while the
            /// list is empty. The LCID passed to Format selects the names in the user's locale.
            /// </summary>
            protected List<EnumItem> BillTypeList
            {
                get
                {
                    //获得账单列表
                    if (billTypeList.Count() == 0)
                    {
                        string strSql = string.Format(@"select a.FID as BILLTYPE,b.FNAME from T_TALNOVEL_POSBillType a
									INNER JOIN T_TALNOVEL_POSBillType_L b
									on a.FID = b.FID AND b.FLOCALEID={0} where a.FDOCUMENTSTATUS = 'C' AND a.FFORBIDSTATUS = 'A' order by a.FNUMBER ", this.Context.UserLocale.LCID);
                        DataTable dt = DBServiceHelper.ExecuteDataSet(this.Context, strSql).Tables[0];
                        int i = 0;
                        //初值 
                        EnumItem enumItem = new EnumItem();
                        // This synthetic first entry has Seq 0 and value -99999. Database rows
                        // follow it with Seq 1, 2, and so on, in FNUMBER order.
                        enumItem.Caption = new LocaleValue(string.Format("{0}", "全部"), this.Context.UserLocale.LCID);
                        enumItem.EnumId = string.Format("{0}", "-99999");
                        enumItem.Value = string.Format("{0}", "-99999");
                        enumItem.Seq = i;
                        billTypeList.Add(enumItem);
                        i++;

                        foreach (DataRow row in dt.Rows)
                        {
                            enumItem = new EnumItem();
                            enumItem.Caption = new LocaleValue(string.Format("{0}", row["FName"]), this.Context.UserLocale.LCID);
                            enumItem.EnumId = string.Format("{0}", row["BILLTYPE"]);
                            enumItem.Value = string.Format("{0}", row["BILLTYPE"]);
                            enumItem.Seq = i;
                            billTypeList.Add(enumItem);
                            i++;
                        }
                    }
                    return billTypeList;
                }
            }

            //获得结算类型列表
            protected List<EnumItem> BlncTypeList
            {
                get
                {
                    if (blncTypeList.Count() == 0)
                    {
                        // Only settlement types that appear in POS_BILLBALANCE are listed, and
                        // 'BAMT' is excluded. ISNULL falls back to the type number when no name
                        // exists in the user's locale.
                        String sql = string.Format(@"SELECT A.FNUMBER BLNCTYPE,ISNULL(Al.FNAME,A.FNUMBER) FName,FSETTLECATEGORY 
                        FROM T_BD_SETTLETYPE A LEFT JOIN T_BD_SETTLETYPE_L AL ON A.FID=AL.FID AND AL.FLocaleID={0}
                        WHERE EXISTS (SELECT 1 FROM POS_BILLBALANCE WHERE BLNCTYPE=A.FNUMBER AND BLNCTYPE<>'BAMT')  order by A.FNUMBER ", this.Context.UserLocale.LCID);
                        // If the query returns no rows, the cache stays empty, so the query runs
                        // again on each later access.
                        DataTable dt = DBServiceHelper.ExecuteDataSet(this.Context, sql).Tables[0];
                        int i = 0;
                        foreach (DataRow row in dt.Rows)
                        {
                            EnumItem enumItem = new EnumItem();
                            enumItem.Caption = new LocaleValue(string.Format("{0}", row["FName"]), this.Context.UserLocale.LCID);
                            enumItem.EnumId = string.Format("{0}", row["BLNCTYPE"]);
                            enumItem.Value = string.Format("{0}", row["BLNCTYPE"]);
                            enumItem.Seq = i;
                            blncTypeList.Add(enumItem);
                            i++;
                        }
                    }
                    return blncTypeList;
                }
            }

            public override void DataChanged(DataChangedEventArgs e)
            {
                base.DataChanged(e);

                switch (((AbstractElement)e.Field).Key.ToUpperInvariant())
                {
                    case "FORGIDMUL":
                        //多组织（所有引入组织）
                        DynamicObjectCollection orgCol = (DynamicObjectCollection)this.View.Model.GetValue("FOrgIdMul");
                        // The selected organisation ids are joined into FOrgId. For example, ids
                        // 100 and 101 become "100,101"; an empty selection gives an empty string.
                        // The lookups below filter on this value.
                        this.View.Model.SetValue("FOrgId", string.Join(",", orgCol.Select(x => x["FOrgIdMul_Id"])));
                        break;
                }
            }

            public override void BeforeF7Select(BeforeF7SelectEventArgs e)
            {
                String filterStr = string.Empty;
                switch (e.FieldKey.ToUpperInvariant())
                {
                    // FORGIDMUL is the only key that breaks out of the switch; every other case
                    // returns, so the IN filter after the switch applies only to the organisation
                    // picker.
                    case "FORGIDMUL":
                        //多组织（所有引入组织）
                        break;
                    case "FBEGINFLOORID":
                    case "FBEGINFOODDEPTID":
                    case "FBEGINFOODID":
                    case "FBEGINFOODKINDID":
                    case "FBEGINPERIODID":
                    case "FBEGINROOMID":
                    case "FBEGINUSERDEPTID":
                    case "FENDFLOORID":
                    case "FENDFOODDEPTID":
                    case "FENDFOODID":
                    case "FENDFOODKINDID":
                    case "FENDPERIODID":
                    case "FENDROOMID":
                    case "FENDUSERDEPTID":
                        // The org filter is built from FOrgId against FUSEORGID. If it is empty,
                        // no organisation is chosen yet, so the lookup is cancelled with a prompt.
                        filterStr = this.GetOrgFilter(true, "FOrgId", "FUSEORGID");
                        if (string.IsNullOrEmpty(filterStr))
                        {
                            View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016036000000708", SubSystemType.HR));
                            e.Cancel = true;
                            return;
                        }
                        e.ListFilterParameter.Filter = AbstractCommonFilterPlugInExt.AppendFilter(e.ListFilterParameter.Filter, filterStr);
                        return;

                    default:
                        return;
                }

                //多组织过滤
                if (!string.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    // " AND " is added only when a filter already exists, so the IN clause never
                    // starts with a dangling AND.
                    e.ListFilterParameter.Filter += " AND ";
                }
                e.ListFilterParameter.Filter += string.Format(" FORGID IN ({0})", string.Join(",", this.GetOrganizationID()));
            }

            public override void BeforeFilterGridF7Select(BeforeFilterGridF7SelectEventArgs e)
            {
                String filterStr = string.Empty;
                switch (e.FieldKey.ToUpperInvariant())
                {
                    case "FUSERDEPTNO":
                    case "FUSERDEPTNAME":

                    case "FROOMNO":
                    case "FROOMNAME":

                    case "FOODNAME":
                    case "FOODID":

                    case "FKINDDEPTNO":
                    case "FKINDDEPTNAME":

                    case "FGRPNO":
                    case "FGRPNAME":

                    case "FFOODKINDNO":
                    case "FFOODKINDNAME":

                    case "FFLOORNO":
                    case "FFLOORNAME":
                        // All the paired number and name columns here need a chosen organisation
                        // before their grid lookup opens.
                        filterStr = this.GetOrgFilter(true, "FOrgId", "FUSEORGID");
                        if (string.IsNullOrEmpty(filterStr))
                        {
                            View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016036000000708", SubSystemType.HR));
                            e.Cancel = true;
                            return;
                        }
                        break;

                    default:
                        break;
                }

                // Keys not in the list reach this line with filterStr still empty.
                e.ListFilterParameter.Filter = AbstractCommonFilterPlugInExt.AppendFilter(e.ListFilterParameter.Filter, filterStr);
            }

            public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
            {
                base.BeforeSetItemValueByNumber(e);
                // Only base-data fields get the organisation restriction when a number is typed in
                // directly, which matches the F7 lookup rules for the same keys.
                if (e.BaseDataField is BaseDataField)
                {
                    String filterStr = string.Empty;
                    switch (e.BaseDataFieldKey.ToUpperInvariant())
                    {
                        case "FBEGINFLOORID":
                        case "FBEGINFOODDEPTID":
                        case "FBEGINFOODID":
                        case "FBEGINFOODKINDID":
                        case "FBEGINPERIODID":
                        case "FBEGINROOMID":
                        case "FBEGINUSERDEPTID":
                        case "FENDFLOORID":
                        case "FENDFOODDEPTID":
                        case "FENDFOODID":
                        case "FENDFOODKINDID":
                        case "FENDPERIODID":
                        case "FENDROOMID":
                        case "FENDUSERDEPTID":
                            filterStr = this.GetOrgFilter(true, "FOrgId", "FUSEORGID");
                            if (string.IsNullOrEmpty(filterStr))
                            {
                                View.ShowMessage(ResManager.LoadKDString("请先选择组织！", "016036000000708", SubSystemType.HR));
                                // As in the lookup handlers, this path shows the prompt, cancels and
                                // returns. No filter is appended.
                                e.Cancel = true;
                                return;
                            }
                            break;

                        default:
                            break;
                    }
                    // For keys outside the list, an empty filterStr is passed here.
                    e.Filter = AbstractCommonFilterPlugInExt.AppendFilter(e.Filter, filterStr);
                }
            }
        }
    }
