/*
 * Provides a base report service whose protected fields hold shared report state: temp table
 * names, filter strings, show and hide flags, an amount-visibility flag and a dictionary from long
 * ids to dates. Its helpers set decimal precision bindings for the quantity and price columns and
 * build header titles from the custom filter. Others format KSQL timestamps, run a function
 * permission check, and create or release temp tables. GetDataByKey is the null-tolerant reader
 * that the title and scope helpers all go through. CreateTable runs its batch in a transaction of
 * its own, and DropTmpTbl releases only tmpRptTbl.
 */
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.App.BusiAnalysis.Report
{
  public class PUR_SupplyPriceAnalysisRptCommon : SysReportBaseService
  {
    protected List<AbstractBADetailGetData> lstRptBill = new List<AbstractBADetailGetData>();
    protected string tmpRptTbl = string.Empty;
    protected string tmpFullRptTbl = string.Empty;
    protected DataTable pageDt;
    protected DateTime beginDate;
    protected string moreFilter = string.Empty;
    protected string stockOrgId = string.Empty;
    protected string stkOrgIdCollect = string.Empty;
    protected bool isNoHappenNoShow;
    protected bool isNoQtyNoShow;
    protected bool isNoBalanceNoShow;
    /// <summary>
    /// Defaults to true so amounts show unless a caller sets it from IsCanViewAmount.
    /// </summary>
    protected bool canViewAmount = true;
    protected string parentFilter = string.Empty;
    protected DynamicObject StkOrgAcctPeriod;
    protected Dictionary<long, DateTime> dctOrgDate = new Dictionary<long, DateTime>();

    /// <summary>
    /// Quantity precision follows FQtyDecimal, and each of the four price columns follows
    /// FAmountDecimal. Assigning the list replaces any list already set on ReportProperty.
    /// </summary>
    protected void SetDecimalControl()
    {
      List<DecimalControlField> list = new List<DecimalControlField>();
      list.Add(new DecimalControlField()
      {
        DecimalControlFieldName = "FQtyDecimal",
        ByDecimalControlFieldName = "FREALQTY"
      });
      list.Add(new DecimalControlField()
      {
        DecimalControlFieldName = "FAmountDecimal",
        ByDecimalControlFieldName = "FMAXPRICE"
      });
      list.Add(new DecimalControlField()
      {
        DecimalControlFieldName = "FAmountDecimal",
        ByDecimalControlFieldName = "FAVPRICE"
      });
      list.Add(new DecimalControlField()
      {
        DecimalControlFieldName = "FAmountDecimal",
        ByDecimalControlFieldName = "FLOWESTPRICE"
      });
      list.Add(new DecimalControlField()
      {
        DecimalControlFieldName = "FAmountDecimal",
        ByDecimalControlFieldName = "FNEWESTPRICE"
      });
      this.ReportProperty.DecimalControlFieldList = list;
    }

    /// <summary>
    /// Titles are filled only when PurchaseOrgId has a value; otherwise the returned titles are
    /// empty. Blank dates become empty titles. A non-blank value that Convert.ToDateTime cannot
    /// parse throws.
    /// </summary>
    protected ReportTitles BuildRptTitle(IRptParams filter)
    {
      DynamicObject customFilter = filter.FilterParameter.CustomFilter;
      ReportTitles reportTitles = new ReportTitles();
      if (this.GetDataByKey(customFilter, "PurchaseOrgId").Length > 0)
      {
        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "BeginDate")))
          reportTitles.AddTitle("FBeginDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "BeginDate")).ToShortDateString());
        else
          reportTitles.AddTitle("FBeginDate", "");
        if (!string.IsNullOrWhiteSpace(this.GetDataByKey(customFilter, "EndDate")))
          reportTitles.AddTitle("FEndDate", Convert.ToDateTime(this.GetDataByKey(customFilter, "EndDate")).ToShortDateString());
        else
          reportTitles.AddTitle("FEndDate", "");
        // A missing range end can be null here; GetTitleScrope copes because GetDataByKey returns
        // empty for a null object.
        reportTitles.AddTitle("FMaterialScope", this.GetTitleScrope((DynamicObject) customFilter["BeginMaterialId"], (DynamicObject) customFilter["EndMaterialId"]));
        reportTitles.AddTitle("FPurchaserScope", this.GetTitleScrope((DynamicObject) customFilter["BeginPurchaser"], (DynamicObject) customFilter["EndPurchaser"]));
        reportTitles.AddTitle("FSupplierScope", this.GetTitleScrope((DynamicObject) customFilter["BeginSupplierId"], (DynamicObject) customFilter["EndSupplierId"]));
      }
      return reportTitles;
    }

    /// <summary>
    /// Wraps the time in the timestamp escape with a 24-hour clock, giving text of the form {ts
    /// 'yyyy-MM-dd HH:mm:ss'} for embedding in SQL.
    /// </summary>
    protected string GetKsqlDatetime(DateTime dateTime)
    {
      return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
    }

    /// <summary>
    /// Returns empty when the object is null, the value is null, or its text is whitespace. Callers
    /// therefore treat Length &gt; 0 as meaning the key is set.
    /// </summary>
    protected string GetDataByKey(DynamicObject dy, string key)
    {
      if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
        return dy[key].ToString();
      return string.Empty;
    }

    /// <summary>
    /// Reads BeginBillNumber and EndBillNumber from dy alone. For example, begin A1 with end A9
    /// gives "A1--A9", begin only gives "A1--", and end only gives "--A9".
    /// </summary>
    protected string GetBillTitleScrope(DynamicObject dy, string from, string to)
    {
      string str = string.Empty;
      if (this.GetDataByKey(dy, "BeginBillNumber").Length > 0 && this.GetDataByKey(dy, "EndBillNumber").Length > 0)
      {
        str = string.Format("{0}", this.GetDataByKey(dy, "BeginBillNumber"));
        str += "--";
        str += string.Format("{0}", this.GetDataByKey(dy, "EndBillNumber"));
      }
      else if (this.GetDataByKey(dy, "BeginBillNumber").Length > 0)
      {
        str = string.Format("{0}", this.GetDataByKey(dy, "BeginBillNumber"));
        str += "--";
      }
      else if (this.GetDataByKey(dy, "EndBillNumber").Length > 0)
      {
        str = "--";
        str += string.Format("{0}", this.GetDataByKey(dy, "EndBillNumber"));
      }
      else
        str = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BD, new object[0]);
      return str;
    }

    /// <summary>
    /// Each end renders as Number(Name), and an end counts as set only if its Number is set. For
    /// example, from Number M01 and Name Steel with no to gives "M01(Steel)--". An empty Name gives
    /// "M01()".
    /// </summary>
    protected string GetTitleScrope(DynamicObject from, DynamicObject to)
    {
      string str = string.Empty;
      if (this.GetDataByKey(from, "Number").Length > 0 && this.GetDataByKey(to, "Number").Length > 0)
      {
        str = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
        str += "--";
        str += string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
      }
      else if (this.GetDataByKey(from, "Number").Length > 0)
      {
        str = string.Format("{0}({1})", this.GetDataByKey(from, "Number"), this.GetDataByKey(from, "Name"));
        str += "--";
      }
      else if (this.GetDataByKey(to, "Number").Length > 0)
      {
        str = "--";
        str += string.Format("{0}({1})", this.GetDataByKey(to, "Number"), this.GetDataByKey(to, "Name"));
      }
      else
        str = ResManager.LoadKDString("全部", "016053000000042", SubSystemType.BD, new object[0]);
      return str;
    }

    /// <summary>
    /// Asks the DB service to release only the tmpRptTbl name.
    /// </summary>
    protected void DropTmpTbl()
    {
      Kingdee.BOS.Contracts.IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.IDBService>();
      service.DeleteTemporaryTableName(this.Context, new string[1]
      {
        this.tmpRptTbl
      });
    }

    /// <summary>
    /// Checks the fixed permission item against the business object whose id is fromId. The service
    /// is closed before the Passed flag is returned.
    /// </summary>
    protected bool IsCanViewAmount(string fromId)
    {
      Kingdee.BOS.Contracts.IPermissionService permissionService = Kingdee.BOS.Contracts.ServiceFactory.GetPermissionService(this.Context);
      Kingdee.BOS.Context context = this.Context;
      Kingdee.BOS.Core.Permission.BusinessObject businessObject = new Kingdee.BOS.Core.Permission.BusinessObject();
      businessObject.Id = fromId;
      PermissionAuthResult permissionAuthResult = permissionService.FuncPermissionAuth(context, businessObject, "1ff7fbd3148440809820b8f039a228a9");
      Kingdee.BOS.Contracts.ServiceFactory.CloseService(permissionService);
      return permissionAuthResult.Passed;
    }

    /// <summary>
    /// RequiresNew makes the batch commit apart from any ambient transaction. If ExecuteBatch
    /// throws, Complete is skipped and disposing the scope rolls the batch back.
    /// </summary>
    public void CreateTable(List<Kingdee.BOS.App.Data.SqlObject> tempTbl)
    {
      using (Kingdee.BOS.App.Data.KDTransactionScope transactionScope = new Kingdee.BOS.App.Data.KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
      {
        Kingdee.BOS.App.Data.DBUtils.ExecuteBatch(this.Context, tempTbl);
        transactionScope.Complete();
      }
    }
  }
}
