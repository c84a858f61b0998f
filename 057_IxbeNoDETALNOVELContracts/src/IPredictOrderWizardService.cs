/*
 * Declares a service contract with two methods, each taking a Kingdee BOS Context first and
 * returning either a DynamicObjectCollection or a bool.
 */
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.TALNOVEL.Contracts
{
    public interface IPredictOrderWizardService
    {
        /// <summary>
        /// Ids arrive as strings, while the day count is a plain int.
        /// </summary>
        DynamicObjectCollection GetPredictInfo(Context ctx, DynamicObject predictShcemeDyObj,
            List<string> increaseIdList, int PredictDays);

        bool CancelNewPredictBill(Context ctx, long PredictId);
    }
}
