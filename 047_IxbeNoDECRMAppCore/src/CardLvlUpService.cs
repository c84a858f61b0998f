/*
 * Runs as a scheduled job that moves guest cards to the card type earned by their accumulated
 * score, and records each change in a log table.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using System.ComponentModel;
using System.Linq;

namespace IxbeNo.DE.CRM.App.Core
{
    [Description("会员卡自动升级")]
    public class CardLvlUpService : IScheduleService
    {
        /// <summary>
        /// For each card, picks the rule line with the highest score threshold the card has
        /// reached, among rules with FENABLE 1, status C and forbid status A. Only cards whose type
        /// differs are updated. Log ids are the log's max FID, or 100000 when the log is empty,
        /// plus the row number.
        /// </summary>
        private const string LVLUPSQL = @"/*dialect*/ insert into t_crm_cardlvluplog
select ISNULL(flowId,100000)+rowId,FCardTypeID,FNewCardTypeID,FCardLvlUpID,FID,getdate(),FCardLvlUpDetailID,FAccumulativeTotalScore
from(
	Merge t_crm_guestCard as target
		using(select * from 
		(select (SELECT max(FID) FROM t_crm_cardlvluplog) flowId,ROW_NUMBER() over(order by m.FID) rowId,m.FID,m.FCARDTYPEID,a.FENABLE,a.FID FCardLvlUpID,b.FEntryID FCardLvlUpDetailID,b.FCARDTYPEID FNewCardTypeID,b.FLVLTYPE,b.FNote,b.FTotalScore,m.FACCUMULATIVETOTALSCORE
			,ROW_NUMBER() over(partition by m.FID order by b.FTOTALSCORE desc) lvl
		 from  t_crm_cardlvlup a 
			left join t_crm_cardlvlupdetail b on a.FID = b.FID and a.FENABLE=1 and a.FDOCUMENTSTATUS='C' and a.FFORBIDSTATUS='A'
			join T_CRM_GUESTCARD m on m.FACCUMULATIVETOTALSCORE>=b.FTOTALSCORE) tmp where lvl=1) as source
		on (target.FID=source.FID and target.FCARDTYPEID<>source.FNewCardTypeID)
	when matched then
		update set FCARDTYPEID=FNewCardTypeID
	output source.*) as changed;";

        public void Run(Context ctx, Schedule Schedule)
        {
            DBUtils.Execute(ctx, LVLUPSQL);
        }

        private static readonly object ExecuteObject = new object();
    }
}
