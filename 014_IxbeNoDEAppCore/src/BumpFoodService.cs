/*
 * Copies one bump-dish definition, identified by its FID, onto every other approved, non-forbidden
 * dish that shares the source dish's bump model and using organisation. It first finds those
 * target dishes and deletes any bump definitions they already have. It then reads the current
 * maximum ids of the header, name and entry tables and inserts new rows numbered above them. All
 * three inserts rebuild the same target set with the same row_number ordering, which is how the
 * name and entry rows find the header ids just created. It returns the target dishes' numbers
 * joined by commas.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Contracts;
using System;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 撞菜
    /// </summary>
    public class BumpFoodService : IBumpFoodService
    {
        /// <summary>
        /// The source definition's master dish must have BUMPFLAG 1 and a bump model above 0;
        /// otherwise no targets are found and the method throws.
        /// </summary>
        public string CopyBump(Context ctx, long Id)
        {
            StringBuilder strSql = new StringBuilder();
            string maxIdSql = string.Empty;
            long maxid = 0;
            long maxMasterID = 0;
            long maxPKID = 0;
            long maxEntyID = 0;
            StringBuilder strNumber = new StringBuilder();
            String strLastNumber = string.Empty;

            strSql.AppendLine("SELECT F1.FNUMBER,F1.FoodID ");
            strSql.AppendLine("FROM POS_FOODDEF F1");
            strSql.AppendLine("INNER JOIN POS_FOODDEF F ON F.BUMPMODEL = F1.BUMPMODEL AND F.FUSEORGID = F1.FUSEORGID  ");
            strSql.AppendLine("INNER JOIN POS_BumpFoodDef BF ON BF.MFOODID = F.FOODID ");
            // F is the source's master dish, and F1 is each other dish with the same model and
            // organisation in status 'C' and forbid status 'A'. This same filter is repeated in
            // every later insert.
            strSql.AppendLine(string.Format("WHERE F.BUMPFLAG = 1 AND F.BUMPMODEL > 0 AND F1.FDOCUMENTSTATUS ='C' AND F1.FFORBIDSTATUS = 'A' AND F1.FOODID <> F.FOODID AND BF.FID =\t{0}\t ", Id));
            DynamicObjectCollection doc = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString(), null, null, System.Data.CommandType.Text);

            strSql.Clear();
            // With no targets, nothing is deleted or inserted and the localized message is raised.
            // This also keeps the trailing-comma trim below from running on an empty string.
            if (doc.Count == 0)
                throw new Exception(ResManager.LoadKDString("复制失败，没有相同撞菜分组！", "016002000000785", SubSystemType.POS));

            for (int i = 0; i < doc.Count; i++)
            {
                strNumber.Append( doc[i][0].ToString() + ",");
                // Queues removal of each target's existing entries and names, then its header, so
                // the copy replaces what the dish had rather than adding to it.
                strSql.AppendLine(string.Format("DELETE BFE FROM POS_BumpFoodDefEntry BFE INNER JOIN POS_BumpFoodDef BF ON BF.FID = BFE.FID WHERE BF.MFOODID = {0}",Convert.ToInt32( doc[i][1])));
                strSql.AppendLine(string.Format("DELETE BFL FROM POS_BumpFoodDef_L BFL INNER JOIN POS_BumpFoodDef BF ON BF.FID = BFL.FID WHERE BF.MFOODID = {0}",Convert.ToInt32( doc[i][1])));
                strSql.AppendLine(string.Format("DELETE POS_BumpFoodDef WHERE MFOODID = {0}", Convert.ToInt32(doc[i][1])));
            }

            strLastNumber = strNumber.ToString();
            // Drops the trailing comma; for example, targets numbered A01 and A02 give "A01,A02".
            strLastNumber = strLastNumber.Substring(0, strLastNumber.Length - 1);

            // The queued deletes run as one batch before the max ids are read, so the new ids
            // start above the rows that remain.
            doc = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString(), null, null, System.Data.CommandType.Text);
             

            maxIdSql = "SELECT MaxID = MAX(FID), MaxMasterID = MAX(FMASTERID) FROM POS_BumpFoodDef";
            doc = DBUtils.ExecuteDynamicObject(ctx, maxIdSql, null, null,System.Data.CommandType.Text);
            maxid = Convert.ToInt64(doc[0][0]);
            maxMasterID = Convert.ToInt64(doc[0][1]);

            maxIdSql = "SELECT MaxPKID = MAX(FPKID)  FROM POS_BumpFoodDef_L";
            doc = DBUtils.ExecuteDynamicObject(ctx, maxIdSql, null, null, System.Data.CommandType.Text);
            maxPKID = Convert.ToInt64(doc[0][0]);

            // Only the entry maximum is wrapped in ISNULL, so an empty entry table starts
            // numbering from 0.
            maxIdSql = "SELECT MaxEntryID  = ISNULL(MAX(FENTRYID), 0)  FROM POS_BumpFoodDefEntry";
            doc = DBUtils.ExecuteDynamicObject(ctx, maxIdSql, null, null, System.Data.CommandType.Text);
            maxEntyID = Convert.ToInt64(doc[0][0]);

            strSql.Clear();
            strSql.AppendLine("INSERT  POS_BumpFoodDef(FID, FMasterId, FCREATEORGID, FUSEORGID, FNUMBER, FCREATORID, FCREATEDATE, FMODIFIERID, FMODIFYDATE, FAPPROVERID, FAPPROVEDATE, FDOCUMENTSTATUS, FFORBIDDERID, FFORBIDDATE, FFORBIDSTATUS, MFOODID,FSRCID) ");
            // Each target gets FID and FMASTERID equal to the old maximum plus its row number
            // ordered by food id, and FSRCID keeps the source FID. For example, with maxid 100 and
            // targets with food ids 7 and 9, the new headers get FID 101 and 102.
            strSql.AppendLine(string.Format("SELECT {0} + row_number() over (order by F1.FOODID) AS FID ,{1} + row_number() over (order by F1.FOODID) AS FMASTERID, F1.FCREATEORGID, F1.FUSEORGID,F1.FNUMBER,F1.FCREATORID,F1.FCREATEDATE,F1.FMODIFIERID,F1.FMODIFYDATE,F1.FAPPROVERID,F1.FAPPROVEDATE,F1.FDOCUMENTSTATUS , F1.FFORBIDDERID , F1.FFORBIDDATE,F1.FFORBIDSTATUS ,F1.FOODID AS MFOODID,BF.FID  FROM POS_FOODDEF F1", maxid, maxMasterID));
            strSql.AppendLine("INNER JOIN POS_FOODDEF F ON F.BUMPMODEL = F1.BUMPMODEL AND F.FUSEORGID = F1.FUSEORGID ");
            strSql.AppendLine("INNER JOIN POS_BumpFoodDef BF ON BF.MFOODID = F.FOODID ");
            strSql.AppendLine(string.Format("WHERE F.BUMPFLAG = 1 AND F.BUMPMODEL > 0 AND F1.FDOCUMENTSTATUS ='C' AND F1.FFORBIDSTATUS = 'A' AND F1.FOODID <> F.FOODID AND BF.FID =\t{0}", Id));

            //子表新增 POS_BumpFoodDef_L
            strSql.AppendLine("INSERT POS_BumpFoodDef_L (FPKID,FID,FNAME,FDESCRIPTION,FLocaleID,FSRCID)");
            // Names take the dish's 2052 name (another locale's when it has none) as locale 2052
            // and reuse maxid plus the same row number to point at the header just inserted; each
            // dish contributes one name row so the numbering stays aligned.
            strSql.AppendLine(string.Format("SELECT {0} + row_number() over (order by F1.FOODID) AS FPKID ,{1} + row_number() over (order by F1.FOODID) AS FID, FL1.FNAME,'' AS FDESCRIPTION,2052,BF.FID ", maxPKID, maxid));
            strSql.AppendLine("FROM POS_FOODDEF F1");
            strSql.AppendLine("INNER JOIN POS_FOODDEF F ON F.BUMPMODEL = F1.BUMPMODEL AND F.FUSEORGID = F1.FUSEORGID ");
            strSql.AppendLine("INNER JOIN (SELECT FOODID, ISNULL(MAX(CASE WHEN FLOCALEID = 2052 THEN FNAME END), MAX(FNAME)) AS FNAME FROM POS_FOODDEF_L GROUP BY FOODID) FL1 ON FL1.FOODID = F1.FOODID ");
            strSql.AppendLine("INNER JOIN POS_BumpFoodDef BF ON BF.MFOODID = F.FOODID ");
            strSql.AppendLine(string.Format("WHERE F.BUMPFLAG = 1 AND F.BUMPMODEL > 0 AND F1.FDOCUMENTSTATUS ='C' AND F1.FFORBIDSTATUS = 'A' AND F1.FOODID <> F.FOODID AND BF.FID =\t{0} ", Id));

            //POS_BumpFoodDefEntry
            strSql.AppendLine("INSERT POS_BumpFoodDefEntry(FEntryID,FID,PRDID,ROOMTYPE,FOODID,PRICE,BUMPGROUPID,FSRCID) ");
            // Subquery A regenerates the new header FIDs with the same ordering. The cross join
            // with B, the source's entry rows, gives every new header a copy of each entry and
            // stores B.FID as FSRCID. With two targets and three source entries, six rows are
            // inserted, numbered maxEntyID + 1 to maxEntyID + 6.
            strSql.AppendLine(string.Format("SELECT {0} + row_number() over (order by A.FID,B.PRDID,B.ROOMTYPE,B.FOODID) AS FENTRYID ,A.FID,B.PRDID,B.ROOMTYPE,B.FOODID,B.PRICE ,B.BUMPGROUPID,B.FID FROM ", maxEntyID));
            strSql.AppendLine(string.Format("(  SELECT {0}  + row_number() over (order by F1.FOODID) AS FID ", maxid));
            strSql.AppendLine("      FROM POS_FOODDEF F1\t");
            strSql.AppendLine("      INNER JOIN POS_FOODDEF F ON F.BUMPMODEL = F1.BUMPMODEL AND F.FUSEORGID = F1.FUSEORGID  ");
            strSql.AppendLine("      INNER JOIN POS_BumpFoodDef BF ON BF.MFOODID = F.FOODID ");
            strSql.AppendLine(string.Format("      WHERE F.BUMPFLAG = 1 AND F.BUMPMODEL > 0 AND F1.FDOCUMENTSTATUS ='C' AND F1.FFORBIDSTATUS = 'A' AND F1.FOODID <> F.FOODID AND BF.FID = {0} ", Id));
            strSql.AppendLine(")  A CROSS JOIN ");
            strSql.AppendLine(string.Format("(SELECT * FROM POS_BumpFoodDefEntry WHERE FID = {0}) B ", Id));
            // The three inserts run as one batch after the deletes. They must see the same target
            // set for their row numbers to line up.
            DBUtils.Execute(ctx, strSql.ToString());

            return strLastNumber;
        }
    }
}
