/*
 * Subclass of the template edit plugin that replaces only the generation check. It always uses the
 * TELDANO count input lookup, whatever the organization parameter says, and keeps all other form
 * behavior.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Util;
using IxbeNo.DE.SCM.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    [Description("盘点方案模板表单插件-七欣天专用--废弃")]
    public class StockCountSchemeTempletEditForTELDANO : StockCountSchemeTempletEdit
    {
        /// <summary>
        /// Its own copy of the type value "4", since the base class field is private.
        /// </summary>
        private static readonly string CountSchemeTemplet = "4";   //临时盘点方案模板id
        /// <summary>
        /// 判断是否允许生成盘点表
        /// </summary>
        /// <returns></returns>
        public override bool CanGenerateStockCountInput()
        {
            bool rslt = true;
            int FTempletType = Convert.ToInt32(this.Model.GetValue("FTempletType"));  //盘点类型  4=临时盘点的判断
            string FBackUpType = Convert.ToString(this.Model.GetValue("FBackUpType"));//抓取日期或抓取期间截止日期
            // As in the base, only type 4 templates with backup type CloseDate are checked; any
            // other case returns true.
            if (FTempletType == 4 && FBackUpType.EqualsIgnoreCase("CloseDate"))//如果是按抓取日期
            {
                string FBackUpDATE = Convert.ToDateTime(this.Model.GetValue("FBackUpDATE")).ToString("yyyy-MM-dd");
                List<Int64> templateIds = new List<long>();
                templateIds.Add(Convert.ToInt64(((IDynamicFormModel)this.View.Model).DataObject["Id"]));
                List<long> usedTemplateIds = StockCountServiceHelper.HasStockCountInputForTELDANO(this.Context, templateIds, CountSchemeTemplet);
                // Generation is allowed only when the lookup finds no template ids.
                rslt = usedTemplateIds.Count <= 0;
            }

            return rslt;
        }
    }
}
