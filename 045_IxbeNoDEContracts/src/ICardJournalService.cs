/*
 * Contract for guest-card and journal reads by organisation and POS flow id. CardWriteOff turns
 * journal rows, a user id and an operation date into SqlObject values.
 */
using System;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Contracts
{
    public interface ICardJournalService
    {
        DynamicObjectCollection GetCardInfo(Context ctx, string guestCardNo, long orgId, DateTime date = default(DateTime));

        /// <summary>
        /// Differs from the overload above only in parameter order and return type; in both, date
        /// defaults to DateTime.MinValue.
        /// </summary>
        List<object> GetCardInfo(Context ctx, long orgId, string guestCardNo, DateTime date = default(DateTime));

        DynamicObjectCollection GetConsumeJournalInfo(Context ctx, string posFlowID, long orgId);

        DynamicObjectCollection GetJournalInfoDetail(Context ctx, string posFlowID, long orgId);

        List<SqlObject> CardWriteOff(Context ctx, DateTime opDate, int userID, List<DynamicObject> journalInfoDetail, List<DynamicObject> journalInfo);

        List<object> GetCheckGuestCardData(Context ctx, long orgId, string Input, int CheckFlag);

    }
}
