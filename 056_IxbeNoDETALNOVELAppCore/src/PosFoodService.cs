/*
 * Copies a food record's picture from the master record to the copies of it in other use orgs,
 * using one SQL update. It returns the count from DBUtils.Execute, or -1 when the record is not a
 * master or the update throws.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.Contracts;
using System;
using System.Collections.Generic;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    public class PosFoodService : IPosFoodService
    {
        /// <summary>
        /// 更新自动分配基础资料中的食品图片
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="dy"></param>
        /// <returns></returns>
        public int UpdateAllocatePicture(Context ctx, DynamicObject dy)
        {
            long pkid = Convert.ToInt64(dy["Id"]);
            long mastPkid = Convert.ToInt64(dy["msterID"]);
            // A record whose Id differs from its msterID is itself a copy, so nothing is copied
            // and -1 is returned.
            if (pkid != mastPkid)
                return -1;

            // Copies the picture to every non-master copy with the same number whose use org is a
            // target org of a locked FPicture control policy for DE_TALNOVEL_Food.
            string strSql = @"/*dialect*/ UPDATE DEF SET PICTURE = @picture
FROM    POS_FOODDEF def
WHERE   FNUMBER = @number AND FOODID <> FMASTERID
        AND EXISTS ( SELECT 1
                     FROM   T_ORG_BASEDATAALLOCATEENTRY TOBA
                            INNER JOIN ( SELECT TOBT.FTARGETORGID--下游字段的组织分配策略
                                         FROM   T_ORG_BDCtrlPolicy TOB
                                                INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
                                                INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                                              AND FKEY = 'FPicture'
                                                              AND FCONTROLTYPEID = 1
                                                              AND FLOCKED = 1
                                         WHERE  FBASEDATATYPEID = 'DE_TALNOVEL_Food'
                                       ) a ON a.FTARGETORGID = toba.FDESTORGID
                     WHERE  TOBA.FDESTORGID = def.FUSEORGID )";

            List<SqlParam> lstParam = new List<SqlParam>();
            // The number selects the copies by FNUMBER, and the picture bytes are bound as a
            // binary parameter.
            lstParam.Add(new SqlParam("@number", KDDbType.String, dy["Number"]));
            lstParam.Add(new SqlParam("@picture", KDDbType.Binary, dy["FPicture"]));
            try
            {
                return DBUtils.Execute(ctx, strSql, lstParam);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown; callers then get -1, the same value as in
                // the non-master case.
                Logger.Error("UpdateAllocatePicture", "自动分配食品图片异常", ex);
            }

            return -1;
        }
    }
}
