/*
 * List plugin for stock-count scheme templates. It sorts the list by creation date by default and
 * maps four toolbar buttons to actions on the rows selected at click time. Enabling or stopping
 * the auto plan checks every selected template, writes FAUTOPLAN directly by SQL and refreshes the
 * list. Generating count input checks audit status and the auto-plan flag, then runs the virtual
 * CanGenerateStockCountInput duplicate check on close-date templates, then calls the service once.
 * The query button opens the STK_StockCountInput list limited to the selected templates and their
 * use orgs.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
	/// <summary>
	/// 门店--物料盘点方案模板列表插件
	/// </summary>
	[Description("库存盘点方案模板列表插件")]
	public class StockCountSchemeTempletList : AbstractListPlugIn
	{
        /// <summary>
        /// Template-type code passed to the service's duplicate-count lookups in
        /// CanGenerateStockCountInput. The derived plugin declares its own copy because this field
        /// is private.
        /// </summary>
        private static readonly string CountSchemeTemplet = "4";

        #region 方法重写
        /// <summary>
        /// 列表form表准备之前，预先设定过滤字段的默认值
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            // The default is only filled in when no sort is supplied, so a sort the user chose is
            // kept.
            if (string.IsNullOrWhiteSpace(e.SortString))
            {
                //默认的排序方式是按创建时间倒序
                e.SortString = " FCreateDate DESC ";
            }
        }
        /// <summary>
        /// 菜单按钮响应
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Keys are upper-cased before matching, so the case of a toolbar key does not matter.
            // Any other key does nothing, and base.BarItemClick is not called.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSTARTAUTOPLAN":
                    StartAutoPlan(true);
                    break;
                case "TBSTOPAUTOPLAN":
                    StartAutoPlan(false);
                    break;
                case "TBGENERATECOUNTINPUT":
                    GenerateStockCountInput();
                    break;
                case "TBQUERYCOUNTINPUT":
                    QueryCountInput();
                    break;
            }
        }
        #endregion

        #region 自定义方法

        /// <summary>
        /// 查询物料盘点作业表
        /// </summary>
        private void QueryCountInput()
        {
            BusinessObject bObj = new BusinessObject();
            bObj.Id = "STK_StockCountInput";
            // The current user's function permission on the count-input business object is checked
            // first; if it fails, nothing is opened.
            PermissionAuthResult result = Kingdee.BOS.ServiceHelper.PermissionServiceHelper.FuncPermissionAuth(this.View.Context, bObj, "6e44119a58cb4a8e86f6c385e14a17ad");
            if (!result.Passed)
            {
                this.View.ShowErrMessage("对不起您没有物料盘点作业的查看权限！");
                return;
            }
            //所选的盘点方案模板Id
            List<string> countTableIds = this.ListView.SelectedRowsInfo.GetPrimaryKeyValues().ToList();
            //所选的盘点方案模板数据
            DynamicObjectCollection templetsData = this.ListModel.GetData(this.ListView.SelectedRowsInfo);
            //使用组织数组
            List<long> useOrgIds = templetsData.Select(m => m.GetDynamicObjectItemValue<long>("FUseOrgId", 0L)).ToList();
            ListShowParameter listPar = new ListShowParameter();
            listPar.FormId = "STK_StockCountInput";
            //MutilListUseOrgId属性需要以逗号连接，且不能带空格
            listPar.MutilListUseOrgId = string.Join(",", useOrgIds);
            // A single use org is also set as the list's default org; with several, only the comma
            // list is set. For example, orgs [100, 200] give MutilListUseOrgId "100,200" and no
            // UseOrgId.
            if (useOrgIds.Count == 1)
            {
                listPar.UseOrgId = useOrgIds[0];
            }
            //设置打开属性
            IxbeNo.Core.SCM.Common.SetFormOpenStyle(this.View, listPar);
            listPar.CustomParams.Add("source", "4"); //由开启功能等，生成的数据操作
            // The selected template ids reach the opened list as one comma-joined custom
            // parameter, for example "1001,1002".
            listPar.CustomParams.Add("CountTableIds", string.Join(",", countTableIds));
            this.View.ShowForm(listPar);

        }
        /// <summary>
        /// 开启或停用自动计划
        /// </summary>
        /// <param name="start">true:开启 false:停用</param>
        private void StartAutoPlan(bool start)
        {
            string operateStr = start ? "启用" : "停止";
            DynamicObjectCollection templetsData = this.ListModel.GetData(this.ListView.SelectedRowsInfo);
            // Rows are checked before the empty-selection test, so with nothing selected the loop
            // is skipped and the count check below reports it. The first failing row stops the
            // whole action, and no row is updated.
            foreach (DynamicObject templet in templetsData)
            {
                if (templet["FTEMPLETTYPE"].ToString() == "4")
                {
                    //临时盘点不能启用自动计划
                    this.View.ShowErrMessage(string.Format("临时盘点方案模板不能{0}自动计划！", operateStr));
                    return;
                }
                if (templet["FDOCUMENTSTATUS"].ToString() != "C")
                {
                    //只有审核的才能启用自动计划
                    this.View.ShowErrMessage(string.Format("只有审核的盘点方案模板才能{0}自动计划！", operateStr));
                    return;
                }
            }

            List<string> selectIds = this.ListView.SelectedRowsInfo.GetPrimaryKeyValues().ToList();
            if (selectIds.Count < 1)
            {
                this.View.ShowErrMessage("请选择盘点方案模板！");
                return;
            }

            // Ids are parsed to long before being joined into the SQL, so a non-numeric key throws
            // FormatException here.
            string ids = string.Join(",", selectIds.Select(id => Convert.ToInt64(id)));
            string updateStatus = start ? "1" : "0";
            // This is a direct table update outside the form's save operation. For example,
            // starting with ids 5 and 8 gives "set FAUTOPLAN = '1' where FID in (5,8)".
            string sql = string.Format(" update T_TALNOVEL_StkCountTemplet set FAUTOPLAN = '{0}' where FID in ({1}) ", updateStatus, ids);
            DBUtils.Execute(this.View.Context, sql);
            this.View.ShowMessage(string.Format("{0}自动计划成功！", operateStr));
            // The toolbar's refresh is clicked so the list shows the new FAUTOPLAN values.
            this.View.GetMenu("ToolBar").ItemClick("tbRefresh");
        }

        /// <summary>
        /// 生成物料盘点作业表
        /// </summary>
		private void GenerateStockCountInput()
        {
            if (this.ListView.SelectedRowsInfo.Count == 0)
            {
                this.View.ShowErrMessage("请选择盘点方案模板！");
                return;
            }
            DynamicObjectCollection templetsData = this.ListModel.GetData(this.ListView.SelectedRowsInfo);
            // As in StartAutoPlan, one unaudited or auto-planned template blocks generation for
            // the whole selection.
            foreach (DynamicObject templet in templetsData)
            {
                if (templet["FDOCUMENTSTATUS"].ToString() != "C")
                {
                    //只有审核的才能生成物料盘点作业表
                    this.View.ShowErrMessage(string.Format("所选盘点方案模板未审核，不能生成盘点作业表！"));
                    return;
                }
                if (Convert.ToBoolean(templet["FAutoPlan"]))
                {
                    //启用自动计划的不能手工生成
                    this.View.ShowErrMessage(string.Format("已启用自动计划的盘点方案模板不能手工生成盘点作业表！"));
                    return;
                }
            }
            string validateMessage = string.Empty;
            // This virtual check is overridden in the derived plugin and fills validateMessage
            // with one line per close-date template whose count input already exists.
            if (!CanGenerateStockCountInput(templetsData, ref validateMessage))
            {
                this.View.ShowErrMessage(validateMessage);
                return;
            }

            long[] templetIds = templetsData.Select(p => Convert.ToInt64(p["FID"])).ToArray();
            // The service is called once with all selected template ids. Success or failure is
            // reported for the batch as a whole, with the service's ReturnValue as the reason.
            ResponseInfo result = StockCountServiceHelper.GenerateStockCountInput(base.Context, templetIds);
            if (result.Result)
            {
                this.View.ShowMessage("生成物料盘点作业表成功！");
            }
            else
            {
                this.View.ShowErrMessage(string.Format("生成物料盘点作业表失败！失败原因：{0}", result.ReturnValue), "", MessageBoxType.Error);
            }
        }
        /// <summary>
        /// 是否可以生成物料采集作业表
        /// </summary>
        /// <param name="datas">盘点方案模板数据</param>
        /// <param name="validateMessage">不能生成的原因</param>
        /// <returns></returns>
        public virtual bool CanGenerateStockCountInput(DynamicObjectCollection datas, ref string validateMessage)
        {
            // The result starts true and only turns false when the service reports existing count
            // inputs. Templates whose backup type is not CloseDate are never looked up, so they
            // pass.
            bool result = true;
            DynamicObjectCollection closeDateTemplets = GetCloseDateTempletIds(datas);
            //封存库存日期,存在已生成截止日期相同的物料盘点作业表，则不能再生成此截止日期作业表
            if (closeDateTemplets != null && closeDateTemplets.Count > 0)
            {
                List<long> templetIds = closeDateTemplets.Select(p => Convert.ToInt64(p["FID"])).ToList();
                // 获取到已经存在的盘点物料采集作业表：盘点方案Id
                List<long> countTableIds = new List<long>();

                // The FIsAllowEndDateRepeat parameter is read for the first close-date template's
                // use org only and applied to all selected templates, even if they belong to
                // different orgs.
                ICommonService commonService = ServiceFactory.GetLocalService<ICommonService>();
                object o = commonService.GetSystemProfile(base.Context,
                                                          Convert.ToInt64(closeDateTemplets[0]["FUSEORGID"]),
                                                          "JALMEREN_StockParameter", "FIsAllowEndDateRepeat", false);
                String sysValue = o.ToString();
                // true 控制截至日期
                if (StringUtils.EqualsIgnoreCase(sysValue, "true"))
                {
                    // When FIsAllowEndDateRepeat is "true", the service's TELDANO variant does
                    // the duplicate lookup; otherwise the standard one is used.
                    countTableIds = StockCountServiceHelper.HasStockCountInputForTELDANO(base.Context, templetIds, CountSchemeTemplet);
                }
                else
                {
                    countTableIds = StockCountServiceHelper.HasStockCountInput(base.Context, templetIds, CountSchemeTemplet);
                } if (countTableIds.Count > 0)
                {
                    result = false;
                    foreach (var hasStockCountInputId in countTableIds)
                    {
                        var findTemplet = closeDateTemplets.Where(p => Convert.ToInt64(p["FID"]) == hasStockCountInputId).FirstOrDefault();
                        if (findTemplet != null)
                        {
                            // The date is formatted in the current culture's short form. Lines are
                            // appended to whatever validateMessage already held, each ending with
                            // a newline.
                            string date = Convert.ToDateTime(findTemplet["FBACKUPDATE"]).ToShortDateString();
                            validateMessage = validateMessage + string.Format("已生成截止日期为{0}的物料盘点作业表，不可重复生成！{1}", date, Environment.NewLine);
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// 获得封存方案的盘点方案模板
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetCloseDateTempletIds(DynamicObjectCollection datas)
        {
            // Only the FID, FBACKUPDATE and FUSEORGID of selected templates whose FBACKUPTYPE is
            // 'CloseDate' are returned; other templates are dropped, so callers treat an empty
            // result as nothing to check.
            List<long> templetIds = datas.Select(p => Convert.ToInt64(p["FID"])).ToList();
            string sql = string.Format("SELECT FID,FBACKUPDATE,FUSEORGID FROM T_TALNOVEL_StkCountTemplet WHERE FBACKUPTYPE='CloseDate' AND FID IN ({0})", String.Join(",", templetIds));
            return DBUtils.ExecuteDynamicObject(Context, sql);
        }

        #endregion
    }
}
