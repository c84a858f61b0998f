/*
 * Stores one string id, passed in at construction, and exposes it read-only. The pagerParm field
 * of CDTravelingRptCommon has this type, so an instance carries that value into report code.
 */
using System.Linq.Expressions;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.App.BusiAnalysis.Report.RptDetail;
using IxbeNo.FIN.Core;
namespace IxbeNo.DE.App.BusiAnalysis.Report
{
    /// <summary>
    /// 经营物料进出汇总表 分页参数
    /// </summary>
    public class AppGoodsSumRptPager
    {
        /// <summary>
        /// Only the constructor sets this, and there is no setter, so the value stays fixed for the
        /// object's life. Null or empty input is stored as given.
        /// </summary>
        private string _ProcessIngPlantID;

        public AppGoodsSumRptPager(string processIngPlantID)
        {
            _ProcessIngPlantID = processIngPlantID;
        }

        public string ProcessIngPlantID
        {
            get { return _ProcessIngPlantID; }
        }
    }

}
