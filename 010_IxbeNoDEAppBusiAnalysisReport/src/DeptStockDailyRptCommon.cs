/*
 * Supplies shared state and two helpers for a stock report service built on SysReportBaseService.
 * SetDecimalControl registers in ReportProperty which precision column governs each quantity and
 * amount column. This lets each column take its decimal places from its own row's unit or amount
 * precision. BuildRptTitle turns the row at the filter's current position, together with the
 * active custom filter, into header titles. When CacheDataList is empty, it first fills it from
 * pageDt. The remaining protected fields hold filter options, metadata and paging data for the
 * rest of this partial class; of them only pageDt is read here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    public partial class DeptStockDailyRptCommon : SysReportBaseService
    {
        /// <summary>
        /// Plug-in types keyed by string. It is created empty along with the instance, so code can
        /// add to it without a null check; each key holds one type.
        /// </summary>
        Dictionary<string, Type> _defaultPlugIns = new Dictionary<string, Type>();

        /// <summary>
        /// Row source for BuildRptTitle when CacheDataList is null or empty: its rows are copied
        /// into the cache keyed by row index. If it is null or has no rows at that point,
        /// BuildRptTitle returns null.
        /// </summary>
        protected DataTable pageDt;

        /// <summary>
        /// Start date held by the service; BuildRptTitle does not read it and takes BeginDate from
        /// the filter for the title instead.
        /// </summary>
        protected DateTime beginDate;

        protected bool isNoHappenNoShow;//无发生额不显示
        protected bool isNoQtyNoShow;//无数量无金额不显示
        protected bool isNoBalanceNoShow;//无余额不显示

        protected DynamicObject StkOrgAcctPeriod;//库存组织当前核算系统期间


        protected Dictionary<string, string> auxPropValues;//辅助属性的辅助值集合
        //弹性域元数据
        protected FormMetadata flexMetadata = null;
        /// <summary>
        /// Platform view service reference, null until assigned, like flexMetadata, which is
        /// explicitly initialised to null.
        /// </summary>
        protected IViewService iserver;

        /// <summary>
        /// Paging parameters for the report, null until assigned.
        /// </summary>
        protected DeptStockRptPager pagerParm;

        /// <summary>
        /// 设置控制小数点精度
        /// </summary>
        protected void SetDecimalControl()
        {
            // Entries are collected here and handed to ReportProperty in one assignment at the
            // end, so the report only sees the finished list.
            List<DecimalControlField> decimalControlList = new List<DecimalControlField>();
            DecimalControlField decimalControlField;
            // The same variable is reused, but each entry gets its own new DecimalControlField.
            // Changing the names without a new object would mutate the object already in the list,
            // leaving several slots pointing at one object with the last names written.
            decimalControlField = new DecimalControlField();
            // Each entry pairs the column to format (ByDecimalControlFieldName) with the column
            // whose value gives its decimal places (DecimalControlFieldName). Every movement code
            // gets four entries: FBASE<code>QTY with FBASEUNITPRE, FSTOCK<code>QTY with
            // FSTOCKUNITPRE, FSEC<code>QTY with FSECUNITPRE, and F<code>AMOUNT with FAMOUNTPRE.
            // Here the code is ZBRK, so FBASEZBRKQTY is formatted by FBASEUNITPRE.
            decimalControlField.ByDecimalControlFieldName = "FBASEZBRKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKZBRKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECZBRKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            // Amounts use one precision column, FAMOUNTPRE, shared by every movement code.
            // Quantities follow the precision of their own unit column.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FZBRKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // Same four-entry pattern for MDSH: FBASEMDSHQTY, FSTOCKMDSHQTY, FSECMDSHQTY and
            // FMDSHAMOUNT. Adding a new movement column means adding all four names; any name left
            // out gets no entry in this list.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEMDSHQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKMDSHQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECMDSHQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FMDSHAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // QTRK group. As in every group, the quantity prefix (FBASE, FSTOCK, FSEC) must match
            // the precision prefix, so FSTOCKQTRKQTY goes with FSTOCKUNITPRE and not FBASEUNITPRE.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEQTRKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKQTRKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECQTRKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FQTRKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // PYRK group: base, stock and secondary quantities first, then the amount.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEPYRKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKPYRKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECPYRKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FPYRKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);



            // The code here is ZZCXIN, with IN part of the code, giving FBASEZZCXINQTY through
            // FZZCXINAMOUNT. Its counterpart ZZCXOUT is registered later in the same way.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEZZCXINQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKZZCXINQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECZZCXINQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FZZCXINAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);

            
            // DBRK group; its counterpart DBCK appears further down with the same four precision
            // columns.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEDBRKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKDBRKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECDBRKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FDBRKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);

            // ZBTH group. The names are plain strings, so a misspelt column is not caught at
            // compile time and simply matches nothing in the result.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEZBTHQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKZBTHQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECZBTHQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FZBTHAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);







            // MDTH group, using the same precision columns as the MDSH group above.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEMDTHQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKMDTHQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECMDTHQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FMDTHAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // QTCK group, from FBASEQTCKQTY to FQTCKAMOUNT.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEQTCKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKQTCKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECQTCKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FQTCKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // PKSH group: three unit quantities mapped to their unit precision, then the amount to
            // FAMOUNTPRE.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEPKSHQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKPKSHQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECPKSHQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FPKSHAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);

            // ZZCXOUT group, the counterpart of ZZCXIN above. Both sets share FBASEUNITPRE,
            // FSTOCKUNITPRE and FSECUNITPRE, so a row's unit precision formats its inbound and
            // outbound columns alike.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEZZCXOUTQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKZZCXOUTQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECZZCXOUTQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FZZCXOUTAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // DBCK group, matching DBRK above.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEDBCKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKDBCKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECDBCKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FDBCKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);

            // BSCK group, same four-entry layout.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEBSCKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKBSCKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECBSCKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBSCKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);
            

            // CLHY group, same four-entry layout.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASECLHYQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKCLHYQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECCLHYQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FCLHYAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // JDSCRK group; the next group, JDSCTL, differs only in the code.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEJDSCRKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKJDSCRKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECJDSCRKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FJDSCRKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // JDSCTL group, from FBASEJDSCTLQTY to FJDSCTLAMOUNT.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEJDSCTLQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKJDSCTLQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECJDSCTLQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FJDSCTLAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);






            // ZJDB group, same four-entry layout.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEZJDBQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKZJDBQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECZJDBQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FZJDBAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // SCBL opens a run of codes beginning with SC: SCBL, SCRK, SCLL and SCTL, each
            // registered with the same four precision columns.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASESCBLQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKSCBLQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECSCBLQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSCBLAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);
            

            // SCRK group.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASESCRKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKSCRKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECSCRKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSCRKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // SCLL group.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASESCLLQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKSCLLQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECSCLLQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSCLLAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // SCTL group, the last of the SC codes.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASESCTLQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKSCTLQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECSCTLQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSCTLAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // SLD group, same four-entry layout.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASESLDQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKSLDQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECSLDQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSLDAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);

            // XSCK group, followed by XSTK. Both map each unit quantity to its unit precision and
            // the amount to FAMOUNTPRE.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEXSCKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKXSCKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECXSCKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FXSCKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // XSTK group.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEXSTKQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKXSTKQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECXSTKQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FXSTKAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // PHTZ group, same four-entry layout.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEPHTZQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKPHTZQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECPHTZQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FPHTZAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);

            // STJG group, same four-entry layout.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASESTJGQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKSTJGQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECSTJGQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTJGAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);


            // WWBL opens the WW codes WWBL, WWLL and WWTL. No blank lines separate these groups,
            // so each one starts at its FBASE quantity entry.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEWWBLQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKWWBLQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECWWBLQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FWWBLAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);
            // WWLL group, directly after the WWBL amount entry.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEWWLLQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKWWLLQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECWWLLQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FWWLLAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);
            // WWTL group, the last registered code.
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FBASEWWTLQTY";
            decimalControlField.DecimalControlFieldName = "FBASEUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSTOCKWWTLQTY";
            decimalControlField.DecimalControlFieldName = "FSTOCKUNITPRE";
            decimalControlList.Add(decimalControlField);
            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FSECWWTLQTY";
            decimalControlField.DecimalControlFieldName = "FSECUNITPRE";
            decimalControlList.Add(decimalControlField);

            decimalControlField = new DecimalControlField();
            decimalControlField.ByDecimalControlFieldName = "FWWTLAMOUNT";
            decimalControlField.DecimalControlFieldName = "FAMOUNTPRE";
            decimalControlList.Add(decimalControlField);

            // The assignment replaces any list the property held before instead of appending, so
            // every column that needs precision control must be listed in this method. Count: 29
            // codes times 4 entries gives 116 entries.
            ReportProperty.DecimalControlFieldList = decimalControlList;
        }

        /// <summary>
        /// 动态设置报表标题
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected ReportTitles BuildRptTitle(IRptParams filter)
        {
            // Titles are added only when the filter names a stock organisation. Otherwise this
            // empty instance is returned, which differs from the null returned when there are no
            // rows at all.
            ReportTitles reportTitle = new ReportTitles();
            // Declared outside the loop; it serves only as the row index while filling the cache.
            int sIndex = 0;
            // The row cache is rebuilt from pageDt only when it is missing or empty. An existing
            // cache is kept as it is, even if pageDt has changed since the cache was built.
            if (CacheDataList == null || CacheDataList.Count == 0)
            {
                if (pageDt == null || pageDt.Rows.Count == 0)
                {
                    // With no data rows the caller gets null rather than a ReportTitles, so it
                    // must handle a null result.
                    return null;
                }
                // Keys are 0-based row indexes, matching CurrentPosition below. For a pageDt of 3
                // rows the cache holds keys 0, 1 and 2, each referring to the same DataRow object
                // as pageDt.
                CacheDataList = new Dictionary<int, DataRow>();
                for (sIndex = 0; sIndex < pageDt.Rows.Count; sIndex++)
                {
                    CacheDataList[sIndex] = pageDt.Rows[sIndex];
                }
            }
            //联查,汇总明细传过来的参数
            DynamicObject filterParam = filter.FilterParameter.CustomFilter;
            // The parent report's filter is used only on a first open (IsRefresh false), when
            // CustomParams has more than one entry and one of them is ParentReportFilter. If
            // ParentReportFilter is the sole entry, Count is 1 and the report's own CustomFilter
            // is kept. A refresh always uses the report's own filter.
            if (!filter.IsRefresh && filter.CustomParams.Count > 1 && filter.CustomParams.ContainsKey("ParentReportFilter"))
            {
                // The entry is cast to FilterParameter; a value of any other type makes this cast
                // throw InvalidCastException.
                filterParam = ((FilterParameter)filter.CustomParams["ParentReportFilter"]).CustomFilter;
            }
            // CurrentPosition must be a key in CacheDataList, or the Dictionary indexer throws
            // KeyNotFoundException, e.g. position 3 when only keys 0 to 2 exist.
            DataRow row = CacheDataList[filter.CurrentPosition];
            // GetDataByKey returns a string here; titles are filled only when StockOrgId yields a
            // non-empty one.
            if (GetDataByKey(filterParam, "StockOrgId").Length > 0)
            {
                // Organisation and owner titles come from the current row, formatted as
                // number(name): a row with number 01 and name Main yields 01(Main). A DBNull
                // column becomes an empty string through ToString.
                reportTitle.AddTitle("FStockOrgName", string.Format("{0}({1})", row["FSTOCKORGNUMBER"].ToString(), row["FSTOCKORGNAME"].ToString()));
                reportTitle.AddTitle("FOwnerType", row["FOWNERTYPENAME"].ToString());
                reportTitle.AddTitle("FOwnerId", string.Format("{0}({1})", row["FOWNERNUMBER"].ToString(), row["FOWNERNAME"].ToString()));
                // Dates come from the filter, not the row. Convert.ToDateTime parses the string
                // using the current culture and ToShortDateString formats with it, so a string
                // that culture cannot parse throws FormatException.
                reportTitle.AddTitle("FBeginDate", Convert.ToDateTime(GetDataByKey(filterParam, "BeginDate")).ToShortDateString());
                reportTitle.AddTitle("FEndDate", Convert.ToDateTime(GetDataByKey(filterParam, "EndDate")).ToShortDateString());
                // The begin and end objects are passed straight from the filter. The cast accepts
                // null, so a blank bound reaches GetTitleScrope as null.
                reportTitle.AddTitle("FMaterialScope", GetTitleScrope((DynamicObject)filterParam["BeginMaterialId"], (DynamicObject)filterParam["EndMaterialId"]));
                reportTitle.AddTitle("FStockScope", GetTitleScrope((DynamicObject)filterParam["BeginStockId"], (DynamicObject)filterParam["EndStockId"]));
                // Price source settings are converted to int before being turned into text;
                // Convert.ToInt32 maps a null value to 0.
                reportTitle.AddTitle("FQCPriceSource", GetQCPriceSource(Convert.ToInt32(filterParam["QCPriceSource"])));
                reportTitle.AddTitle("FIOPriceSource", GetIOPriceSource(Convert.ToInt32(filterParam["IOPriceSource"])));
            }
            // The returned titles are keyed by the header field names FStockOrgName through
            // FIOPriceSource, or the set is empty when no stock organisation was given.
            return reportTitle;
        }


    }
}
