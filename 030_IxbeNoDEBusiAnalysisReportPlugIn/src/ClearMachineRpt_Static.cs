/*
 * Runs a static "clear machine" report form that has five sub-entry grids. When the form
 * initializes, it opens a filter form. The filter's callback stores the chosen conditions in
 * dctFilter and refreshes the view. On load, BindReportData passes dctFilter to
 * ClearMachine_StaticServiceHelper, which fills the header fields and rebuilds each grid from its
 * own query. AfterBindData records the model Id that the export uses and triggers one extra
 * refresh per accepted filter, guarded by Flag. Export copies the report into intermediate storage
 * under that Id, reads it back as a table, writes an xls file and opens a download page for it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.ExcelToolHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
	/// <summary>
	/// 清机报告(静态)－表单插件
	/// </summary>
	[Description("清机转更报表客户端插件(静态清机报告)")]
	public class ClearMachineRpt_Static : AbstractDynamicFormPlugIn
	{
		protected List<long> lstOrg = new List<long>();

		#region 变量
		/// <summary>
		/// 子单据体标识-清机信息
		/// </summary>
		private string sEntryBase = "FEntityBase";
		/// <summary>
		/// 子单据体标识-结算类型分析
		/// </summary>
		private string sEntrySettleSummary = "FEntitySettleSummary";
		/// <summary>
		/// 子单据体标识-部门出品分析-数量
		/// </summary>
		private string sEntryDeptSummary1 = "FEntityDeptSummary1";
		/// <summary>
		/// 子单据体标识-部门出品分析-金额
		/// </summary>
		private string sEntryDeptSummary2 = "FEntityDeptSummary2";
		/// <summary>
		/// 子单据体标识-客户资料
		/// </summary>
		private string sEntityGuestData = "FEntityGuestData";
		/// <summary>
		/// Latest rows from the service helper for the settle, department and guest grids. Each
		/// Bind method overwrites its field every time the report is rebuilt.
		/// </summary>
		private DynamicObjectCollection objSettle;
		private DynamicObjectCollection objDept;
		private DynamicObjectCollection objGuest;
		
		/// <summary>
		/// Only the first collection of this list is read, and only its first row, to produce the
		/// nine label/value rows of the base grid.
		/// </summary>
		private List<DynamicObjectCollection> objListBaseData = new List<DynamicObjectCollection>();
		/// <summary>
		/// Primary key of the view's data object, set in AfterBindData. Export writes and reads its
		/// intermediate rows under this key, and the next AfterBindData deletes them before Id is
		/// reassigned.
		/// </summary>
		private long Id;
		/// <summary>
		/// Set to 0 when a new filter is accepted. AfterBindData sets it to 1 and issues a single
		/// Refresh, so later binds do not refresh again until the filter returns anew.
		/// </summary>
		private long Flag;
		/// <summary>
		/// 定义过滤条件
		/// </summary>
		private Dictionary<string, object> dctFilter = new Dictionary<string, object>();
		/// <summary>
		/// Custom filter object returned by the filter form. BuildReportHeader and BindReportData
		/// index it directly, so they only run once dctFilter has been filled.
		/// </summary>
		private DynamicObject dyFilter;
		private string moreFilter;
		private string sortString;
		private List<ColumnField> columnFields;
		#endregion

		/// <summary>
		/// 加载
		/// </summary>
		/// <param name="e"></param>
		public override void OnLoad(EventArgs e)     
        {
			// Before any filter is accepted, dctFilter is empty and this does nothing, so the
			// grids stay blank.
			BindReportData();
		}

		/// <summary>
		/// 界面初始化时,打开过滤界面
		/// </summary>
		/// <param name="e"></param>
		public override void OnInitialize(InitializeEventArgs e)
		{
			// The filter form opens before the first bind. Until its callback receives a
			// FilterParameter, no report data is loaded.
			ShowFilter();
		}

		/// <summary>
		/// 按查询条件刷新报表
		/// </summary>
		protected void BindReportData()
		{
			if (dctFilter.Count > 0)
			{
				// Summary type "1" titles the two analysis grids by department. Any other value,
				// such as "2", titles them by food category.
				if (dyFilter["FProductSumTypeId"].ToString().ToUpper() == "1")
				{
					View.GetControl("FSummaryType").Text = ResManager.LoadKDString("－－部门出品数量分析－－", "016054000000440", SubSystemType.CLD);
					View.GetControl("FSummaryType1").Text = ResManager.LoadKDString("－－部门营业金额分析－－", "016054000000441", SubSystemType.CLD);
				}
				else
				{
					View.GetControl("FSummaryType").Text = ResManager.LoadKDString("－－食品类别出品数量分析－－", "016054000000442", SubSystemType.CLD);
					View.GetControl("FSummaryType1").Text = ResManager.LoadKDString("－－食品类别营业金额分析－－", "016054000000443", SubSystemType.CLD);
				}
				// The header is filled first. Then each of the four grid groups is fetched and
				// rebuilt on its own, each clearing its entry before adding rows.
				BuildReportHeader();
				BindBaseData();
				BindSettleSummaryData();
				BindDeptSummaryData();
				BindGuestData();
			}
			
		}

		#region 私有方法
		/// <summary>
		/// 生成报表抬头
		/// </summary>
		private void BuildReportHeader()
		{
            // The header is only written when the filter names an organisation. Otherwise the
            // dates, summary type and organisation list keep their previous values.
            if (GetDataByKey(dyFilter, "FOrgId").Length > 0) 
			{
				View.Model.SetValue("FBeginDate", Convert.ToDateTime(GetDataByKey(dyFilter, "FBeginDate")).ToShortDateString());
				View.Model.SetValue("FEndDate", Convert.ToDateTime(GetDataByKey(dyFilter, "FEndDate")).ToShortDateString());
				View.Model.SetValue("FProductSumType", GetTitleProductSumType(dyFilter["FProductSumTypeId"].ToString()));
				// The organisation filter value is read as a comma-separated id string and turned
				// into "[number]name" pairs by OrgNameList.
				View.Model.SetValue("FOrgList", OrgNameList(Convert.ToString(GetDataByKey(dyFilter, "FOrgId"))));
			}
		}

		/// <summary>
		/// 生成清机信息数据
		/// </summary>
		private void BindBaseData()
        {
			// The call expects at least one collection in the returned list, because the next
			// lines index objListBaseData[0] unconditionally.
			objListBaseData = ClearMachine_StaticServiceHelper.GetBaseData(Context, dctFilter);
            // The entry is cleared before rows are added, so repeated refreshes replace the rows
            // rather than append duplicates. BeginIniti/EndIniti bracket the whole rebuild.
            View.Model.BeginIniti();
			View.Model.DeleteEntryData(sEntryBase);
			if (objListBaseData[0].Count > 0)
            {
				int newRow;
				string sText;
				// The base grid is transposed: each metric becomes one row, with its localized
				// caption in FColumnName and its value from the first data row in FValue. The
				// order runs from checkout time to invoiced amount.
				newRow = AddNewRowToEntity(sEntryBase);
					sText = (string)new LocaleValue(ResManager.LoadKDString("结账时间", "016054000000442", SubSystemType.CLD),
											this.Context.UserLocale.LCID);
					View.Model.SetValue("FColumnName", sText, newRow);
					View.Model.SetValue("FValue", objListBaseData[0][0]["FCheckTime"], newRow);
				newRow = AddNewRowToEntity(sEntryBase);
				sText = (string)new LocaleValue(ResManager.LoadKDString("账单数", "016054000000444", SubSystemType.CLD),
											this.Context.UserLocale.LCID);
				View.Model.SetValue("FColumnName", sText, newRow);
				View.Model.SetValue("FValue", objListBaseData[0][0]["FBillNum"], newRow);
				newRow = AddNewRowToEntity(sEntryBase);
				sText = (string)new LocaleValue(ResManager.LoadKDString("消单数", "016054000000445", SubSystemType.CLD),
											this.Context.UserLocale.LCID);
				View.Model.SetValue("FColumnName", sText, newRow);
				View.Model.SetValue("FValue", objListBaseData[0][0]["FCancelQty"], newRow);
				newRow = AddNewRowToEntity(sEntryBase);
				sText = (string)new LocaleValue(ResManager.LoadKDString("人数", "016054000000447", SubSystemType.CLD),
											this.Context.UserLocale.LCID);
				View.Model.SetValue("FColumnName", sText, newRow);
				View.Model.SetValue("FValue", objListBaseData[0][0]["FPersonQty"], newRow);
				newRow = AddNewRowToEntity(sEntryBase);
				sText = (string)new LocaleValue(ResManager.LoadKDString("食品费", "016054000000448", SubSystemType.CLD),
											this.Context.UserLocale.LCID);
				View.Model.SetValue("FColumnName", sText, newRow);
				View.Model.SetValue("FValue", objListBaseData[0][0]["FFoodAmt"], newRow);
				newRow = AddNewRowToEntity(sEntryBase);
				sText = (string)new LocaleValue(ResManager.LoadKDString("服务费", "016054000000449", SubSystemType.CLD),
											this.Context.UserLocale.LCID);
				View.Model.SetValue("FColumnName", sText, newRow);
				View.Model.SetValue("FValue", objListBaseData[0][0]["FServAmt"], newRow);
				newRow = AddNewRowToEntity(sEntryBase);
				sText = (string)new LocaleValue(ResManager.LoadKDString("优惠金额", "016054000000451", SubSystemType.CLD),
											this.Context.UserLocale.LCID);
				View.Model.SetValue("FColumnName", sText, newRow);
				View.Model.SetValue("FValue", objListBaseData[0][0]["FDiscountsAmt"], newRow);
				newRow = AddNewRowToEntity(sEntryBase);
				sText = (string)new LocaleValue(ResManager.LoadKDString("收入金额", "016054000000453", SubSystemType.CLD),
											this.Context.UserLocale.LCID);
				View.Model.SetValue("FColumnName", sText, newRow);
				View.Model.SetValue("FValue", objListBaseData[0][0]["FBillAmt"], newRow);
				newRow = AddNewRowToEntity(sEntryBase);
				sText = (string)new LocaleValue(ResManager.LoadKDString("开票金额", "016054000000458", SubSystemType.CLD),
											this.Context.UserLocale.LCID);
				View.Model.SetValue("FColumnName", sText, newRow);
				View.Model.SetValue("FValue", objListBaseData[0][0]["FInvAmt"], newRow);
			}
			View.Model.EndIniti();
			// UpdateView pushes the rebuilt entry to the client once, after all rows are set.
			View.UpdateView(sEntryBase);

		}

		/// <summary>
		/// 生成结算方式汇总数据
		/// </summary>
		private void BindSettleSummaryData()
		{
			objSettle = ClearMachine_StaticServiceHelper.GetSettleSummaryData(Context, dctFilter);
			View.Model.BeginIniti();
			View.Model.DeleteEntryData(sEntrySettleSummary);
			if (objSettle.Count > 0)
			{
				int newRow;
				for (int rec = 0; rec < objSettle.Count; rec++)
				{
					newRow = AddNewRowToEntity(sEntrySettleSummary);
					// Null settle types and credits are stored as empty strings. SetForecolor
					// later calls ToString on FSettleType for every row of this grid.
					View.Model.SetValue("FSettleType", objSettle[rec]["FSettleType"] == null ? "" : objSettle[rec]["FSettleType"], newRow);
					View.Model.SetValue("FQty", objSettle[rec]["FQty"], newRow);
					View.Model.SetValue("FTotalAmt", objSettle[rec]["FTotalAmt"], newRow);
					View.Model.SetValue("FCredit", objSettle[rec]["FCredit"] == null ? "" : objSettle[rec]["FCredit"], newRow);
					View.Model.SetValue("FBusinessAmt", objSettle[rec]["FBusinessAmt"], newRow);
				}
			}
			View.Model.EndIniti();
			View.UpdateView(sEntrySettleSummary);

		}

		/// <summary>
		/// 生成部门汇总数据
		/// </summary>
		private void BindDeptSummaryData()
		{
			// One query feeds two grids: quantities go to DeptSummary1 and amounts to
			// DeptSummary2. Each grid is cleared and rebuilt in its own BeginIniti/EndIniti block.
			objDept = ClearMachine_StaticServiceHelper.GetDeptSummaryData(Context, dctFilter);
			View.Model.BeginIniti();
			View.Model.DeleteEntryData(sEntryDeptSummary1);
			if (objDept.Count > 0)
			{
				int newRow;
				for (int rec = 0; rec < objDept.Count; rec++)
				{
					newRow = AddNewRowToEntity(sEntryDeptSummary1);
					View.Model.SetValue("FNumber1", objDept[rec]["FNumber"], newRow);
					View.Model.SetValue("FName1", objDept[rec]["FName"], newRow);
					View.Model.SetValue("FOrderQty1", objDept[rec]["FOrderQty"], newRow);
					View.Model.SetValue("FCancelQty1", objDept[rec]["FCancelQty"], newRow);
					View.Model.SetValue("FFreeQty1", objDept[rec]["FFreeQty"], newRow);
					// The source column FQty is shown as the category total quantity.
					View.Model.SetValue("FCateTotalQty1", objDept[rec]["FQty"], newRow);
				}
			}
			View.Model.EndIniti();
			View.UpdateView(sEntryDeptSummary1);
			View.Model.BeginIniti();
			View.Model.DeleteEntryData(sEntryDeptSummary2);
			if (objDept.Count > 0)
			{
				int newRow;
				for (int rec = 0; rec < objDept.Count; rec++)
				{
					newRow = AddNewRowToEntity(sEntryDeptSummary2);
					View.Model.SetValue("FNumber2", objDept[rec]["FNumber"], newRow);
					View.Model.SetValue("FName2", objDept[rec]["FName"], newRow);
					View.Model.SetValue("FOrderAmt2", objDept[rec]["FOrderAmt"], newRow);
					View.Model.SetValue("FCancelAmt2", objDept[rec]["FCancelAmt"], newRow);
					View.Model.SetValue("FFreeAmt2", objDept[rec]["FFreeAmt"], newRow);
					// The source columns are renamed on the way in: FSchemeAmt fills the discount
					// column and FTotalAmt fills the income column.
					View.Model.SetValue("FDiscAmt2", objDept[rec]["FSchemeAmt"], newRow);
					View.Model.SetValue("FServAmt2", objDept[rec]["FServAmt"], newRow);
					View.Model.SetValue("FIncomeAmt2", objDept[rec]["FTotalAmt"], newRow);
				}
			}
			View.Model.EndIniti();
			View.UpdateView(sEntryDeptSummary2);
		}

		/// <summary>
		/// 生成客户资料数据
		/// </summary>
		private void BindGuestData()
		{
			// Guest rows are copied column for column, with no null substitution. An empty result
			// leaves the grid cleared.
			objGuest = ClearMachine_StaticServiceHelper.GetGuestData(Context, dctFilter);
			View.Model.BeginIniti();
			View.Model.DeleteEntryData(sEntityGuestData);
			if (objGuest.Count > 0)
			{
				int newRow;
				for (int rec = 0; rec < objGuest.Count; rec++)
				{
					newRow = AddNewRowToEntity(sEntityGuestData);
					View.Model.SetValue("FSETTLETYPENAME", objGuest[rec]["FSETTLETYPENAME"], newRow);
					View.Model.SetValue("FREALFILLINGAMOUNT", objGuest[rec]["FREALFILLINGAMOUNT"], newRow);
					View.Model.SetValue("FPRESENTAMOUNT", objGuest[rec]["FPRESENTAMOUNT"], newRow);
					View.Model.SetValue("FTOTALAMOUNT", objGuest[rec]["FTOTALAMOUNT"], newRow);
				}
			}
			View.Model.EndIniti();
			View.UpdateView(sEntityGuestData);
		}

		/// <summary>
		///  在报表子单据体上增加一行
		/// </summary>
		/// <param name="entryKey"></param>
		/// <returns></returns>
		protected int AddNewRowToEntity(string entryKey)
		{
			this.View.Model.CreateNewEntryRow(entryKey);
			// The returned index is zero-based and assumes the new row was appended last. For
			// example, after three existing rows the count becomes 4 and the method returns 3.
			return this.View.Model.GetEntryRowCount(entryKey) - 1;
		}
		#endregion 私有方法
		/// <summary>
		/// 数据绑定完成后事件
		/// </summary>
		/// <param name="e"></param>
		public override void AfterBindData(EventArgs e)
		{
			//删除对应 Id 的导出数据
			ClearMachine_StaticServiceHelper.DeleteData(Context,Id);
			// The delete call above uses Id from the previous bind, because Id is only reassigned
			// further down. After a new filter, Flag is 0, so one Refresh is invoked. Flag then
			// stays 1 and stops the binds that follow from invoking it again.
			if (dctFilter.Count > 0 && Flag == 0)
			{
				Flag = 1;
				//重新刷新界面的数据
				View.InvokeFormOperation(FormOperationEnum.Refresh);
			}
			DynamicObject dyModelDataObject = View.Model.DataObject;
			//获取Id，供导出使用
			this.Id = Convert.ToInt64(dyModelDataObject["Id"]);
			base.AfterBindData(e);

			// Row colours are applied after the base binding, each time data is bound.
			SetForecolor();

	
		}

		/// <summary>
		/// 设置明细表格行的背景颜色填充，以化合计，小计
		/// </summary>
		private void SetForecolor()
		{
		
			// Only the settle summary grid gets row colours, driven by its FSettleType values.
			EntryEntity entity = View.BusinessInfo.GetEntryEntity(sEntrySettleSummary); //子单据实体对象

			DynamicObjectCollection entitys = View.Model.GetEntityDataObject(entity);//子单据的动态集对象

			//明细表格的合计，都设置，以支持分组
			View.GetControl<EntryGrid>(sEntryBase).SimplizationAllColumns();
			View.GetControl<EntryGrid>(sEntrySettleSummary).SimplizationAllColumns();
			View.GetControl<EntryGrid>(sEntryDeptSummary1).SimplizationAllColumns();
			View.GetControl<EntryGrid>(sEntryDeptSummary2).SimplizationAllColumns();
			View.GetControl<EntryGrid>(sEntityGuestData).SimplizationAllColumns();
			// Every column of a row whose settle type is a marker label gets the same colour.
			// Revenue header rows get one shade, the "合计" total another, and "小计" subtotals white.
			// Any other row keeps its default colour. A grid with five fields therefore makes five
			// SetBackcolor calls for each matching row.
			for (int iRow = 0; iRow < entitys.Count; iRow++)
			{
				//循环每一行，实现该行状态的控制
				foreach (Field field in entity.Fields)//循环子单据的所有字段
				{
						string type = entitys[iRow]["FSettleType"].ToString();
						if (type == "***营业收入***" || type == "***非营业收入***")
						{
							View.GetControl<EntryGrid>(entity.Key).SetBackcolor(field.Key, "#A2B5CD", iRow);
						}
						else if (type == "合计")
						{
							View.GetControl<EntryGrid>(entity.Key).SetBackcolor(field.Key, "#6E8B3D", iRow);
						}
						else if (type == "小计")
						{
							View.GetControl<EntryGrid>(entity.Key).SetBackcolor(field.Key, "#FFFFFF", iRow);
						}
				}
			}
	

		}

			/// <summary>
			/// 菜单条的点击事件
			/// </summary>
			/// <param name="e"></param>
			public override void BarItemClick(BarItemClickEventArgs e)
		{
			// Keys are compared in upper case, so the casing used in the menu metadata does not
			// matter. Unknown keys are ignored.
			switch (e.BarItemKey.ToUpper())
			{
				case "TBFILTER":
					ShowFilter();
					break;
				case "TBEXPORT":
					ExportData();
					break;
				case "TBDESC":
					OpenFiledDesc(e);
					break;
			}
		}

		/// <summary>
		/// 弹出字段说明
		/// </summary>
		/// <param name="e"></param>
		private void OpenFiledDesc(BarItemClickEventArgs e)
		{
			DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
			// Opens the field description form as a floating window. The empty callback means
			// nothing is read back from it.
			showParameter.FormId = "JALMEREN_ClearMachineDesc"; //弹出字段说明界面
			showParameter.OpenStyle.ShowType = ShowType.Floating;
			View.ShowForm(showParameter, delegate (FormResult result)
			{
				;
			});
		}

		/// <summary>
		/// 操作执行后
		/// </summary>
		/// <param name="e"></param>
		public override void AfterDoOperation(AfterDoOperationEventArgs e)
		{
			// Only the save operation has its result message suppressed. Other operations keep
			// their messages.
			if (e.Operation.Id.ToUpper() == "SAVE")
			{
				//如果是保存数据时，不显示提示信息
				e.OperationResult.IsShowMessage = false;    
			}

			base.AfterDoOperation(e);
		}


		/// <summary>
		/// 关闭界面前事件
		/// </summary>
		/// <param name="e"></param>
		public override void BeforeClosed(BeforeClosedEventArgs e)
		{

			// Releases the cached base, settle and department results before the form closes.
			objListBaseData.Clear();
			objSettle = null;
			objDept = null;
			base.BeforeClosed(e);
		}


		/// <summary>
		/// 一表通：过滤
		/// </summary>
		/// <returns></returns>
		private bool ShowFilter()
		{
			//构建动态表单进行参数传递
			FilterShowParameter para = new FilterShowParameter();
			// Falls back to the common filter form when the report defines no filter object.
			string formId = this.View.BusinessInfo.GetForm().FilterObject;//字符串表达的过滤器ID
			if (string.IsNullOrWhiteSpace(formId))
			{
				formId = "BOS_CommonFilter";
			}
			para.BillFormId = this.View.BusinessInfo.GetForm().Id; //单据标识
			para.FormId = formId;//字符串表达的过滤器ID
			para.ParentPageId = View.PageId;//获得当前界面的页面ID
			// The filter page id is the parent page id plus "_Filter" and also serves as the cache
			// id. Reopening the filter therefore reuses the same page id.
			para.PageId = View.PageId + "_Filter";//构建动态表单的页面的ID
			para.OpenStyle.CacheId = para.PageId;
			// The callback runs synchronously, so the filter values are stored before the refresh
			// below rebinds the view.
			para.SyncCallBackAction = true; //同步回调
											//界面初始化时以模态打开过滤界面
			View.ShowForm(para, delegate (FormResult result)
			{
				object returnData = result.ReturnData;
				//如果返回数据判断是所需的
				if (returnData is FilterParameter)
				{
					// Clearing Flag lets the next AfterBindData issue its single extra refresh for
					// this new filter.
					Flag = 0;
				FilterParameter filter = (FilterParameter)returnData;
					dyFilter = filter.CustomFilter;         //自定义过滤条件
					moreFilter = filter.FilterString;       //更多条件
					sortString = filter.SortString;         //排序条件
					columnFields = filter.ColumnInfo;       //显示字段信息
															//将过滤参数传递下去
					dctFilter.Clear();
					dctFilter.Add("dyFilter", dyFilter);
					dctFilter.Add("moreFilter", moreFilter);
					dctFilter.Add("sortString", sortString);
					// The user's locale id travels with the filter so the service queries can
					// return localized text.
					dctFilter.Add("LCID", this.Context.UserLocale.LCID);
					HideFields(filter);
					//刷新界面控件的显示
					View.Refresh();//刷新界面控件
				}
			});
			// The result is always true, whatever the user does in the filter form.
			return true;//是否需要显示过滤界面
		}

		/// <summary>
		/// 导出清机信息-表·
		/// Excel是，按页导出
		/// 数据按子单据的各行存储，数据窗口中的各列，存储各子单据的各行
		/// 这种效果，无法通过插件重新生成，故导出，需要，有两张表存储数据中间表，先向中间表写数据，然后再从中间表取数
		/// </summary>
		protected void ExportData()
		{
			// Needs Id from a previous AfterBindData. The rows written here are deleted again by
			// the next AfterBindData.
			ClearMachine_StaticServiceHelper.SaveExportData(Context,Id);
			//设置导出列
			List<ExcelField> fields = new List<ExcelField>
			{
				new ExcelField { Caption = "", FieldName = "Col1" },
				new ExcelField { Caption = "", FieldName = "Col2"  },
				new ExcelField { Caption = "", FieldName = "Col3"  },
				new ExcelField { Caption = "", FieldName = "Col4"  },
				new ExcelField { Caption = "", FieldName = "Col5"  },
				new ExcelField { Caption = "", FieldName = "Col6"  },
				new ExcelField { Caption = "", FieldName = "Col7"  },
				new ExcelField { Caption = "", FieldName = "Col8"  },
				new ExcelField { Caption = "", FieldName = "Col9"  },
				new ExcelField { Caption = "", FieldName = "Col10" },
				new ExcelField { Caption = "", FieldName = "Col11" },
				new ExcelField { Caption = "", FieldName = "Col12" },
				new ExcelField { Caption = "", FieldName = "Col13" },
				new ExcelField { Caption = "", FieldName = "Col14" },
				new ExcelField { Caption = "", FieldName = "Col15" },
				new ExcelField { Caption = "", FieldName = "Col16" },
				new ExcelField { Caption = "", FieldName = "Col17" }
			};
			//导出数据到Excel,设置sheet页抬头
			IxbeNo.DE.ServiceHelper.ExcelOperation curExo = new
				IxbeNo.DE.ServiceHelper.ExcelOperation(this.View);

			// The export session starts before the data is read and ends only after the file path
			// is known.
			curExo.BeginExport();

			//数据验证
			string sErrMsg = "";

			if (sErrMsg.Length > 0)
			{
				this.View.ShowErrMessage(sErrMsg);
				return;
			}
			// When the intermediate table has no rows, for example because no filter was applied,
			// the method returns without writing a file or offering a download.
			DataTable tblExportData = ClearMachine_StaticServiceHelper.GetExportData(Context,Id);
			if (tblExportData.Rows.Count == 0)//导出数据为空，报表状态为未加载的，也直接返回
			{
				return;
			}

			// The table is mapped onto seventeen generic columns, Col1 to Col17, with blank
			// captions, so the sheet carries only the stored cell values.
			curExo.ExportToExcel(fields, tblExportData,true, null);
			string outServicePath = "";
			string filePath = "";
			// Both paths are built from the same file name: one for writing on the server, one for
			// the download URL.
			InitializePath(out filePath, out outServicePath);
			curExo.EndExport(filePath, ExcelSaveFileType.xls);		//指定导出格式为xls
			// The download page opens only when a server path was produced.
			if (outServicePath.Length > 0)
				DownLoadFile(outServicePath);

		}

		/// <summary>
		/// 下载文件
		/// </summary>
		/// <param name="url">文件服务器地址</param>
		protected void DownLoadFile(string url)
		{
			DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
			// Opens the platform's download form in a new main tab and passes the file URL as the
			// "url" parameter.
			showParameter.FormId = "BOS_FileDownLoad"; //弹出文件下载界面
			showParameter.OpenStyle.ShowType = ShowType.MainNewTabPage; //显示方式，在主界面新页签中打开
			showParameter.CustomParams.Add("url", url);
			View.ShowForm(showParameter);
		}


		protected void InitializePath(out string filePath, out string outServicePath)
		{
			// The name is the form name, an underscore, a 16-digit timestamp (year through
			// hundredths of a second) and ".xls". For a form named R this gives R_ followed by 16
			// digits and .xls.
			string fileName = string.Format("{0}_{1}", View.BillBusinessInfo.GetForm().Name, (DateTime.Now.ToString("yyyyMMddHHmmssff") + ".xls"));
			outServicePath = PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, fileName);
			filePath = PathUtils.GetPhysicalPath(KeyConst.TEMPFILEPATH, fileName);
		}

		/// <summary>
		/// 从过滤对象动态类型获得值
		/// </summary>
		/// <param name="dy">过滤对象动态类型</param>
		/// <param name="key">数据的key</param>
		/// <returns>获得字符串的值</returns>
		protected string GetDataByKey(DynamicObject dy, string key)
		{
			// Returns an empty string for a null object, a null value or a whitespace-only value,
			// so callers only need to test Length > 0.
			if (dy != null && dy[key] != null && !string.IsNullOrWhiteSpace(dy[key].ToString()))
			{
				return dy[key].ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds a range caption from two base-data objects. Both set gives
		/// "01(North)--09(South)". Only the start gives "01(North)--". Only the end gives
		/// "--09(South)". Neither gives the localized word for all.
		/// </summary>
		protected string GetTitleScrope(DynamicObject from, DynamicObject to)
		{
			string temp = string.Empty;
			if (GetDataByKey(from, "Number").Length > 0
				&& GetDataByKey(to, "Number").Length > 0)
			{
				temp = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
				temp += "--";
				temp += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
			}
			else if (GetDataByKey(from, "Number").Length > 0)
			{
				temp = string.Format("{0}({1})", GetDataByKey(from, "Number"), GetDataByKey(from, "Name"));
				temp += "--";
			}
			else if (GetDataByKey(to, "Number").Length > 0)
			{
				temp = "--";
				temp += string.Format("{0}({1})", GetDataByKey(to, "Number"), GetDataByKey(to, "Name"));
			}
			else
			{
				temp = ResManager.LoadKDString("全部", "016054000000459", SubSystemType.CLD);
			}

			return temp;
		}
		/// <summary>
		/// Same range formatting as GetTitleScrope but for plain strings. For example, ("A", "")
		/// gives "A--" and ("", "") gives the localized word for all.
		/// </summary>
		protected string GetTitleScropeStr(string from, string to)
		{
			string temp = string.Empty;
			if (from.ToString().Length > 0
				&& to.ToString().Length > 0)
			{
				temp = string.Format("{0}", from.ToString());
				temp += "--";
				temp += string.Format("{0}", to.ToString());
			}
			else if (from.ToString().Length > 0)
			{
				temp = string.Format("{0}", from.ToString());
				temp += "--";
			}
			else if (to.ToString().Length > 0)
			{
				temp = "--";
				temp += string.Format("{0}", to.ToString());
			}
			else
			{
				temp = ResManager.LoadKDString("全部", "016054000000459", SubSystemType.CLD);
			}

			return temp;
		}

		/// <summary>
		/// Parses a comma-separated id list and silently skips parts that are not numbers: "1, x,3"
		/// yields ids 1 and 3. It then looks up organisation numbers and names in the user's
		/// locale. The result is empty when no id parses or no organisation is found.
		/// </summary>
		private string OrgNameList(string idList)
		{
			StringBuilder sb = new StringBuilder();
			string result = string.Empty;
			List<long> orgIds = new List<long>();
			foreach (string part in idList.Split(','))
			{
				long orgId;
				if (long.TryParse(part.Trim(), out orgId))
				{
					orgIds.Add(orgId);
				}
			}
			if (orgIds.Count > 0)
			{
				IQueryService qService = ServiceFactory.GetService<IQueryService>(Context);
				QueryBuilderParemeter para = new QueryBuilderParemeter
				{
					FormId = "ORG_Organizations",
					SelectItems = SelectorItemInfo.CreateItems("FNAME,FNUMBER"),
					FilterClauseWihtKey = string.Format(" FORGID IN ({0}) AND FLOCALEID={1}", string.Join(",", orgIds), this.Context.UserLocale.LCID.ToString())
				};
				DynamicObjectCollection dyResult = qService.GetDynamicObjectCollection(this.Context, para);
				foreach (var item in dyResult)
				{
					sb.Append("[");
					sb.Append(item["FNUMBER"].ToString());
					sb.Append("]");
					sb.Append(item["FNAME"].ToString());
					sb.Append(";");
				}

				result = sb.ToString();
				if (result.Length > 0)
				{
					// Entries are written as "[number]name;", and the final semicolon is removed,
					// giving for example "[100]Head;[101]Branch".
					result = result.Substring(0, result.Length - 1); //去掉最后一个符号
				}
			}
			return result;
		}

		/// <summary>
		/// 根据过滤类型，重新设置报表的标题
		/// </summary>
		/// <param name="selItem"></param>
		/// <returns></returns>
		protected string GetTitleProductSumType(string selItem)
		{
			// "1" gives the localized "department" title, "2" gives "food category", and any other
			// value falls back to "department".
			string result = string.Empty;
			switch (selItem)
			{
				case "1"://部门
					result = (string)new LocaleValue(ResManager.LoadKDString("部门", "016054000000462", SubSystemType.CLD), this.Context.UserLocale.LCID);
					break;
				case "2"://食品类别
					result = (string)new LocaleValue(ResManager.LoadKDString("食品类别", "016054000000464", SubSystemType.CLD), this.Context.UserLocale.LCID);
					break;
				default://默认显示
					result = (string)new LocaleValue(ResManager.LoadKDString("部门", "016054000000462", SubSystemType.CLD), this.Context.UserLocale.LCID);
					break;
			}


			return result;
		}

		/// <summary>
		/// 将实体属性映射到业务对象，生成where子句用于sql
		/// </summary>
		/// <param name="key">字段名</param>
		/// <param name="valList">Id列表</param>
		/// <returns>字符串表达的where子句</returns>
		private string GetInFilter(string key, List<long> valList)
		{
			// An empty or null list yields "key = -1 ". Otherwise the ids are joined, so [1, 2, 3]
			// gives "key IN (1,2,3)".
			if (valList == null || valList.Count() == 0)
			{
				return string.Format("{0} = -1 ", key);
			}
			return string.Format("{0} IN ({1})", key, string.Join(",", valList));
		}


		/// <summary>
		/// 根据过滤条件，隐藏或显示控件
		/// </summary>
		/// <param name="filter">从过滤界面获取的过滤条件</param>
		private void HideFields(FilterParameter filter)
		{
			// The five settle summary columns are first set to the value 29. Then every column
			// listed in the filter's ColumnInfo is set to int.MaxValue. A column the filter does
			// not list keeps 29, because the reset runs before the loop.
			this.View.GetControl("FSettleType").ControlAppearance.Visible = 29;
			this.View.GetControl("FQty").ControlAppearance.Visible = 29;
			this.View.GetControl("FTotalAmt").ControlAppearance.Visible = 29;
			this.View.GetControl("FCredit").ControlAppearance.Visible = 29;
			this.View.GetControl("FBusinessAmt").ControlAppearance.Visible = 29;
			if (filter.ColumnInfo != null && filter.ColumnInfo.Count > 0)
			{
				foreach (ColumnField item in filter.ColumnInfo)
				{
					this.View.GetControl(item.Key).ControlAppearance.Visible = int.MaxValue;
				}
			}
		}

	}

}
