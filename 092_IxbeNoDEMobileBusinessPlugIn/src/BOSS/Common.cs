/*
 * Builds an SQL filter for a mobile goods-price search from five text fields on the form, and
 * opens a mobile list with it when the search button is clicked. Each non-blank field adds one
 * IN-subquery condition that matches the typed text as a substring in a localized name table for
 * the current user's locale. Conditions are joined with AND in a fixed order: goods, customer,
 * customer type, salesman, department. The finished filter goes to one of two list forms. The
 * goods-only list is used when the goods text is the sole criterion, and the general goods-price
 * list in every other case.
 */
using System;

using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.Mobile.Business.PlugIn.BOSS
{
    public class Common
    {
    }
    /// <summary>
    /// Mobile form plug-in whose only handler reacts to the search button and hands the assembled
    /// filter to a list form.
    /// </summary>
    [System.ComponentModel.Description("商品价格搜索表单插件")]
    public class MobileGoodsPriceSearch : Kingdee.BOS.Mobile.PlugIn.AbstractMobilePlugin
    {
        /// <summary>
        /// Runs after any button on the form is clicked; only the search key is handled, and any
        /// other key falls through the switch without effect.
        /// </summary>
        public override void AfterButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.AfterButtonClickEventArgs e)
        {
            // Upper-casing with the invariant culture lets the key match however its letters are
            // cased, without culture-specific casing rules.
            switch (e.Key.ToUpperInvariant())
            {
                case "FSEARCHBUTTON": //查询按钮
                    {
                        // Convert.ToString turns a null field value into an empty string, so the
                        // Replace and the later blank checks never see null; doubling each single
                        // quote keeps an apostrophe inside the SQL string literal, e.g. O'Neil
                        // becomes O''Neil.
                        string materialName = Convert.ToString(View.Model.GetValue("FMaterialName")).Replace("'", "''");   //商品名称
                        string customerName = Convert.ToString(View.Model.GetValue("FCustomerName")).Replace("'", "''");   //客户名称
                        string customerType = Convert.ToString(View.Model.GetValue("FCustomerType")).Replace("'", "''");   //客户类型
                        string salerName = Convert.ToString(View.Model.GetValue("FSalerName")).Replace("'", "''");         //销售员
                        string saleDept = Convert.ToString(View.Model.GetValue("FSaleDept")).Replace("'", "''");           //销售部门

                        // Stays empty when every field is blank, and the list is then opened with
                        // an empty filter string.
                        string filter = string.Empty;
                        if (!string.IsNullOrWhiteSpace(materialName))
                        {
                            // The goods text matches if it occurs in the material's localized
                            // name, its localized specification or its mnemonic code; the three
                            // subqueries are ORed and wrapped in parentheses so that later AND
                            // conditions apply to the whole group.
                            filter = string.Format(@" (FMATERIALID IN (SELECT FMATERIALID FROM T_BD_MATERIAL_L WHERE FNAME LIKE '%{0}%' AND FLOCALEID = {1})
                                                   OR FMATERIALID IN (SELECT FMATERIALID FROM T_BD_MATERIAL_L WHERE FSPECIFICATION LIKE '%{0}%' AND FLOCALEID = {1})
                                                   OR FMATERIALID IN (SELECT FMATERIALID FROM T_BD_MATERIAL WHERE FMNEMONICCODE LIKE '%{0}%'))",
                                                   materialName, this.Context.UserLocale.LCID);
                        }
                        // Every later criterion follows the same pattern: if a condition already
                        // exists the new one is appended after AND, otherwise it becomes the whole
                        // filter, so the string never begins with AND.
                        if (!string.IsNullOrWhiteSpace(customerName))
                        {
                            if (!string.IsNullOrWhiteSpace(filter))
                            {
                                // The format text begins with a space, so the appended piece reads
                                // ' AND FCUSTID IN (...)' with both words separated.
                                filter += " AND" + string.Format(" FCUSTID IN (SELECT FCUSTID FROM T_BD_CUSTOMER_L WHERE FNAME LIKE '%{0}%' AND FLOCALEID = {1})",
                                                       customerName, this.Context.UserLocale.LCID);
                            }
                            else
                            {
                                filter = string.Format(" FCUSTID IN (SELECT FCUSTID FROM T_BD_CUSTOMER_L WHERE FNAME LIKE '%{0}%' AND FLOCALEID = {1})",
                                       customerName, this.Context.UserLocale.LCID);
                            }
                        }
                        // Customer type is matched against assistant-data entries that are limited
                        // to one list by its fixed FID and then compared by their localized
                        // FDATAVALUE.
                        if (!string.IsNullOrWhiteSpace(customerType))
                        {
                            if (!string.IsNullOrWhiteSpace(filter))
                            {
                                filter += " AND" + string.Format(@" FCUSTTYPEID IN (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FENTRYID IN (
                                                            SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID = '02679e312589445f858747479a238cc7'
                                                            ) AND FDATAVALUE LIKE '%{0}%' AND FLOCALEID = {1})",
                                                                customerType, this.Context.UserLocale.LCID);
                            }
                            else
                            {
                                filter = string.Format(@" FCUSTTYPEID IN (SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY_L WHERE FENTRYID IN (
                                                            SELECT FENTRYID FROM T_BAS_ASSISTANTDATAENTRY WHERE FID = '02679e312589445f858747479a238cc7'
                                                            ) AND FDATAVALUE LIKE '%{0}%' AND FLOCALEID = {1})",
                                             customerType, this.Context.UserLocale.LCID);
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(salerName))
                        {
                            if (!string.IsNullOrWhiteSpace(filter))
                            {
                                // Salesmen are looked up by localized name through the
                                // V_BD_SALESMAN_L view, whose FID is compared with the list's
                                // FSALERID.
                                filter += " AND" + string.Format(" FSALERID IN (SELECT FID FROM V_BD_SALESMAN_L WHERE FNAME LIKE '%{0}%' AND FLOCALEID = {1})",
                                                       salerName, this.Context.UserLocale.LCID);
                            }
                            else
                            {
                                filter = string.Format(" FSALERID IN (SELECT FID FROM V_BD_SALESMAN_L WHERE FNAME LIKE '%{0}%' AND FLOCALEID = {1})",
                                            salerName, this.Context.UserLocale.LCID);
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(saleDept))
                        {
                            if (!string.IsNullOrWhiteSpace(filter))
                            {
                                // Departments are matched by localized name, and the resulting ids
                                // are compared with the list's FDEPTID.
                                filter += " AND" + string.Format(" FDEPTID IN (SELECT FDEPTID FROM T_BD_DEPARTMENT_L WHERE FNAME LIKE '%{0}%' AND FLOCALEID = {1})",
                                                       saleDept, this.Context.UserLocale.LCID);
                            }
                            else
                            {
                                filter = string.Format(" FDEPTID IN (SELECT FDEPTID FROM T_BD_DEPARTMENT_L WHERE FNAME LIKE '%{0}%' AND FLOCALEID = {1})",
                                            saleDept, this.Context.UserLocale.LCID);
                            }
                        }

                        // Goods text is the only non-blank criterion: goods 'milk' with all other
                        // fields blank opens the goods-only list, while goods 'milk' plus customer
                        // 'A' opens the general list; all fields blank also takes the else branch,
                        // with an empty filter.
                        if (!string.IsNullOrWhiteSpace(materialName)
                            && string.IsNullOrWhiteSpace(customerName)
                            && string.IsNullOrWhiteSpace(customerType)
                            && string.IsNullOrWhiteSpace(salerName)
                            && string.IsNullOrWhiteSpace(saleDept))
                        {
                            Kingdee.BOS.Core.CommonFilter.ListRegularFilterParameter listRegularFilterParameter = new Kingdee.BOS.Core.CommonFilter.ListRegularFilterParameter();
                            listRegularFilterParameter.Filter = filter;
                            // ParentPageId makes the opened list a child of this page.
                            Kingdee.BOS.Mobile.MobileListShowParameter mobileListShowParameter = new Kingdee.BOS.Mobile.MobileListShowParameter();
                            mobileListShowParameter.FormId = "Sal_MobileGoodsPriceOnlyMat";
                            mobileListShowParameter.ParentPageId = View.PageId;
                            mobileListShowParameter.ListFilterParameter = listRegularFilterParameter;
                            View.ShowForm(mobileListShowParameter);
                        }
                        else
                        {
                            Kingdee.BOS.Core.CommonFilter.ListRegularFilterParameter listRegularFilterParameter = new Kingdee.BOS.Core.CommonFilter.ListRegularFilterParameter();
                            listRegularFilterParameter.Filter = filter;
                            Kingdee.BOS.Mobile.MobileListShowParameter mobileListShowParameter = new Kingdee.BOS.Mobile.MobileListShowParameter();
                            // Same setup as the goods-only branch, differing only in the target
                            // form id.
                            mobileListShowParameter.FormId = "Sal_MobileGoodsPrice";
                            mobileListShowParameter.ParentPageId = View.PageId;
                            mobileListShowParameter.ListFilterParameter = listRegularFilterParameter;
                            View.ShowForm(mobileListShowParameter);
                        }
                    }
                    break;
            }
        }
    }
}
