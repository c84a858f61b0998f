/*
 * Overrides the base list plugin's generation check so the close-date duplicate lookup always uses
 * the service's HasStockCountInputForTELDANO, without reading the FIsAllowEndDateRepeat system
 * parameter that the base consults. Toolbar handling, the default sort and GetCloseDateTempletIds
 * are inherited unchanged from StockCountSchemeTempletList, whose GenerateStockCountInput reaches
 * this override through the virtual call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.SCM.ServiceHelper;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 门店--物料盘点方案模板列表插件-客户专用
    /// </summary>
    [Description("盘点方案模板列表插件-示例客户专用--废弃")]
    public class StockCountSchemeTempletListForTELDANO : StockCountSchemeTempletList
    {
        /// <summary>
        /// This field is separate from the base class's private field of the same name, and the
        /// same value "4" is passed to the service.
        /// </summary>
        private static readonly string CountSchemeTemplet = "4";

        #region 方法重写

        /// <summary>
        /// 是否可以生成物料盘点作业表
        /// </summary>
        /// <param name="datas">盘点方案模板数据</param>
        /// <param name="validateMessage">不能生成的原因</param>
        /// <returns></returns>
        public override bool CanGenerateStockCountInput(DynamicObjectCollection datas, ref string validateMessage)
        {
            bool result = true;
            DynamicObjectCollection closeDateTemplets = GetCloseDateTempletIds(datas);
            //封存库存日期,存在已生成截止日期相同的物料盘点作业表，则不能再生成此截止日期作业表
            if (closeDateTemplets != null && closeDateTemplets.Count > 0)
            {
                List<long> templetIds = closeDateTemplets.Select(p => Convert.ToInt64(p["FID"])).ToList();
                // No system profile is read here; the variant lookup is used for every selection,
                // whatever the org's parameter says.
                List<long> countTableIds = StockCountServiceHelper.HasStockCountInputForTELDANO(base.Context, templetIds, CountSchemeTemplet);
                if (countTableIds.Count > 0)
                {
                    result = false;
                    // Messages are built the same way as in the base: one line per returned id
                    // that matches a close-date template row, and any returned id sets the result
                    // to false.
                    foreach (var hasStockCountInputId in countTableIds)
                    {
                        var findTemplet = closeDateTemplets.Where(p => Convert.ToInt64(p["FID"]) == hasStockCountInputId).FirstOrDefault();
                        if (findTemplet != null)
                        {
                            string date = Convert.ToDateTime(findTemplet["FBACKUPDATE"]).ToShortDateString();
                            validateMessage = validateMessage + string.Format("已生成截止日期为{0}的物料盘点作业表，不可重复生成！{1}", date, Environment.NewLine);
                        }
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
