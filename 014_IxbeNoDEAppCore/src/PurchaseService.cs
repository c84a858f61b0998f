/*
 * Checks whether a purchase price list marked as default clashes with other default price lists,
 * and finds the default supplier for a material in one organization on one date. Each conflict
 * check builds a single SQL batch that creates temporary tables, expands a price list into rows of
 * material, organization, date range and level, and joins those rows against other default lists
 * on material, organization and overlapping dates. It drops its temporary tables at the end of the
 * batch. Each returned row becomes a localized error message, with duplicate messages removed, so
 * an empty list means no clash. One overload reads the price list from an in-memory entity; the
 * other reads a stored list by its FID and builds its table with CreateMaterialTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Contracts;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 采购接口实现
    /// </summary>
    public class PurchaseService : IPurchaseService
    {
        #region 物料价目表关闭与添加新的默认价目表冲突检查
        /// <summary>
        /// 返回默认价目表冲突错误信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="priceList"></param>
        /// <returns></returns>
        public List<string> IsExistDefaultPriceList(Context ctx, DynamicObject priceList)
        {
            // All SQL for this check is appended to this builder and sent to the database as one
            // batch, so the temporary tables live only for that one execution.
            StringBuilder strSql = new StringBuilder();
            string materialid = "";           //物料内码
            string effectivediate = "";       //价目表-生效日期
            string expirydata = "";           //价目表-失效日期
            string orgid = "";                //适用组织
            int priceListId = 0;
            // Stays empty when no clashing row is returned, and that is how callers tell the price
            // list has no conflict.
            List<string> result = new List<string>();

            #region sql
            // #TMPMATERIAL0 collects the material ids of this list, with repeats; later queries
            // read it through DISTINCT. #TMPMATERIAL1 holds this list's material, organization,
            // date-range and level rows. #TMPMATERIAL2 receives the matching rows of other default
            // price lists.
            strSql.AppendLine(@"	CREATE TABLE #TMPMATERIAL0
	                        (
		                        FMATERIALID VARCHAR(20)
	                        )
	                        CREATE TABLE #TMPMATERIAL1
	                        (
		                        FMATERIALID VARCHAR(20),
		                        FORGID VARCHAR(20),
		                        FEFFECTIVEDATE DATETIME,
		                        FEXPIRYDATE DATETIME,
		                        FLEVEL INT
	                        )
	                        CREATE TABLE #TMPMATERIAL2
	                        (
		                        FID INT,
		                        FNUMBER NVARCHAR(200),
		                        FMATERIALID VARCHAR(20),
		                        FMATERIALNAME NVARCHAR(200),
		                        FORGID VARCHAR(20),
		                        FEFFECTIVEDATE DATETIME,
		                        FEXPIRYDATE DATETIME,
		                        FLEVEL INT
	                        )");

            #endregion

            // 物料信息
            DynamicObjectCollection materialLst = (DynamicObjectCollection)priceList["PriceListEntry"];
            //门店页签
            DynamicObjectCollection storeLst = (DynamicObjectCollection)priceList["StoreEntry"];
            // This id is put into every "PL.FID <> {0}" filter, so the list being checked is never
            // compared with its own stored rows.
            priceListId = Convert.ToInt32(priceList["Id"]);

            #region 积累准备存储到临时表的数据
            // Each entry is expanded at one level only. Sub-entry organizations give level 1. If
            // none is valid, store-tab organizations give level 2. If neither gives one, every
            // organization row gives level 3. For example, an entry with two valid sub-entry
            // organizations adds two level-1 rows, and the store tab is not read for it.
            for (int i = 0; i < materialLst.Count; i++)
            {
                // The id is written into the SQL without quotes, so its text must be a plain
                // number.
                materialid = materialLst[i]["MaterialId_Id"].ToString();
                ((DynamicObject)materialLst[i]["MaterialId"])["msterID"].ToString();
                // Both dates are turned into text with ToString() and placed inside quotes in the
                // SQL, so the database must be able to read that text as DATETIME.
                effectivediate = materialLst[i]["EffectiveDate"].ToString();
                expirydata = materialLst[i]["ExpiryDate"].ToString();
                DynamicObjectCollection sublst = (DynamicObjectCollection)materialLst[i]["SubEntity"];
                // n counts the level-1 rows and m the level-2 rows written for this entry. Both
                // start again at zero for each entry, and they decide whether the next level is
                // tried.
                int n = 0;
                int m = 0;
                if (sublst.Count > 0)//物料子单据体的数量大于0
                {
                    for (int j = 0; j < sublst.Count; j++)
                    {
                        // An organization counts only when it is non-null, not DBNull and greater
                        // than zero. A sub-entry row with organization 0 is skipped and does not
                        // raise n.
                        if (sublst[j]["OrgID_Id"] != null && sublst[j]["OrgID_Id"] != DBNull.Value
                            && Convert.ToInt64(sublst[j]["OrgID_Id"]) > 0)
                        {
                            n += 1;
                            orgid = sublst[j]["OrgID_Id"].ToString().Trim();
                            // One material row is added per organization row, so the same material
                            // can appear many times in #TMPMATERIAL0.
                            strSql.AppendLine(string.Format(@" INSERT INTO #TMPMATERIAL0(FMATERIALID) VALUES({0})", materialid));
                            strSql.AppendLine(@" INSERT INTO #TMPMATERIAL1(FMATERIALID, FORGID, FEFFECTIVEDATE, FEXPIRYDATE, FLEVEL)");
                            strSql.AppendLine(string.Format(@" VALUES({0}, {1}, '{2}', '{3}', {4})", materialid, orgid, effectivediate, expirydata, 1));
                        }

                    }
                }

                // The store tab is read only when no sub-entry row of this entry had a valid
                // organization.
                if (n == 0) //子单据体无门店信息
                {
                    if (storeLst.Count > 0)
                    {
                        for (int k = 0; k < storeLst.Count; k++)
                        {
                            if (storeLst[k]["storeOrgID_Id"] != null && storeLst[k]["storeOrgID_Id"] != DBNull.Value
                                && Convert.ToInt64(storeLst[k]["storeOrgID_Id"]) > 0)
                            {
                                m += 1;
                                orgid = storeLst[k]["storeOrgID_Id"].ToString().Trim();
                                strSql.AppendLine(string.Format(@" INSERT INTO #TMPMATERIAL0(FMATERIALID) VALUES({0})", materialid));
                                strSql.AppendLine(@" INSERT INTO #TMPMATERIAL1(FMATERIALID, FORGID, FEFFECTIVEDATE, FEXPIRYDATE, FLEVEL)");
                                strSql.AppendLine(string.Format(@" VALUES({0}, {1}, '{2}', '{3}', {4})", materialid, orgid, effectivediate, expirydata, 2));
                            }

                        }
                    }

                    // Inside this branch n is already 0, and empty collections leave m at 0, so
                    // the test comes down to m == 0: no valid store organization was found either.
                    if ((sublst.Count == 0 && storeLst.Count == 0) || (n == 0 && m == 0))
                    {
                        strSql.AppendLine(string.Format(@" INSERT INTO #TMPMATERIAL0(FMATERIALID) VALUES({0})", materialid));
                        strSql.AppendLine(@" INSERT INTO #TMPMATERIAL1(FMATERIALID, FORGID, FEFFECTIVEDATE, FEXPIRYDATE, FLEVEL)");
                        // The INSERT ... SELECT writes one level-3 row for every row of
                        // T_ORG_ORGANIZATIONS, so the entry is treated as covering all
                        // organizations.
                        strSql.AppendLine(string.Format(@" SELECT {0}, FORGID, '{1}', '{2}', {3} FROM T_ORG_ORGANIZATIONS", materialid, effectivediate, expirydata, 3));
                    }

                }

            }
            #endregion


            #region 把准备好的数据存储到临时表
            // Other default lists are expanded in three steps. Level 1 takes entries that have
            // sub-entry organizations. Level 2 takes store-tab organizations, skipping any
            // list-and-material pair already written at level 1. Level 3 takes lists with neither,
            // crossed with every organization. Only materials in #TMPMATERIAL0 are loaded. The
            // final SELECT needs the same material and organization plus overlapping dates. With
            // day numbers, this [10,20) against another [15,30) matches through the second
            // condition (20 > 15 and 20 < 30). [10,20) against [20,30) matches none of the three,
            // so ranges that only touch are allowed.
            strSql.AppendLine(string.Format(@"--获取所有的物料价目表
                    --Level 1 物料与子单据体的门店合成视图
                    INSERT INTO #TMPMATERIAL2(FID,FNUMBER,FMATERIALID,FMATERIALNAME, FORGID, FEFFECTIVEDATE, FEXPIRYDATE, FLEVEL)
                    SELECT TMP.* FROM (
	                    SELECT DISTINCT FMATERIALID FROM  #TMPMATERIAL0 
	                    )TMP1
                    INNER JOIN (
                    SELECT PL.FID
	                    ,PL.FNUMBER
	                    ,PLE.FMATERIALID
	                    ,TML.FNAME AS FMATERIALNAME
	                    ,PLSSE.FORGID
	                    ,PLE.FEFFECTIVEDATE
	                    ,PLE.FEXPIRYDATE
	                    ,1 FLEVEL
                    FROM T_PUR_PRICELIST PL
                    LEFT JOIN T_PUR_PRICELISTENTRY PLE ON PL.FID = PLE.FID
                    LEFT JOIN t_PUR_PriceListStoreSubEntry PLSSE ON PLE.FENTRYID = PLSSE.FENTRYID AND PLSSE.FORGID > 0
                    LEFT JOIN T_BD_MATERIAL_L TML ON PLE.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = '2052' 
                    WHERE PL.FDEFPRICELISTID = 1 AND PL.FFORBIDSTATUS = 'A' AND PLSSE.FENTRYID IS NOT NULL 
                    AND PL.FID <> {0}  
                    ) TMP ON TMP1.FMATERIALID = TMP.FMATERIALID  

                    --Level 2 物料与门店页签合成视图
                    INSERT INTO #TMPMATERIAL2(FID,FNUMBER,FMATERIALID,FMATERIALNAME, FORGID, FEFFECTIVEDATE, FEXPIRYDATE, FLEVEL)
                    SELECT TMP.* FROM (
	                    SELECT DISTINCT FMATERIALID FROM  #TMPMATERIAL0 
	                    )TMP1
                    INNER JOIN (
                        SELECT PL.FID
	                    ,PL.FNUMBER
	                    ,PLE.FMATERIALID
	                    ,TML.FNAME AS FMATERIALNAME
	                    ,PLSE.FSTOREORGID FORGID
	                    ,PLE.FEFFECTIVEDATE
	                    ,PLE.FEXPIRYDATE
	                    ,2 FLEVEL
                    FROM T_PUR_PRICELIST PL
                    LEFT JOIN T_PUR_PRICELISTENTRY PLE ON PL.FID = PLE.FID
                    LEFT JOIN t_PUR_PriceListStoreEntry PLSE ON PL.FID = PLSE.FID AND PLSE.FSTOREORGID > 0
                    LEFT JOIN T_BD_MATERIAL_L TML ON PLE.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = '2052' 
                    WHERE PL.FDEFPRICELISTID = 1 AND PL.FFORBIDSTATUS = 'A' AND PLSE.FENTRYID IS NOT NULL 
                    --这个物料在这个价目表里没有子表体的数据
                    --AND (CONVERT(VARCHAR(20),PL.FID)+'_'+ CONVERT(VARCHAR(20),PLE.FMATERIALID)) 
                    --NOT IN (SELECT CONVERT(VARCHAR(20),FID)+'_'+CONVERT(VARCHAR(20),FMATERIALID) FROM #TMPMATERIAL2 WHERE FLEVEL = 1)
                    AND (TO_CHAR(PL.FID)||'_'|| TO_CHAR(PLE.FMATERIALID)) 
                    NOT IN (SELECT TO_CHAR(FID)||'_'||TO_CHAR(FMATERIALID) FROM #TMPMATERIAL2 WHERE FLEVEL = 1)
                    AND PL.FID <> {0} 
                    ) TMP ON TMP1.FMATERIALID = TMP.FMATERIALID  

                    --Level 3 物料与所有门店合成视图
                    INSERT INTO #TMPMATERIAL2(FID,FNUMBER,FMATERIALID,FMATERIALNAME, FORGID, FEFFECTIVEDATE, FEXPIRYDATE, FLEVEL)
                    SELECT TMP.FID
	                    ,TMP.FNUMBER
	                    ,TMP.FMATERIALID
	                    ,TMP.FMATERIALNAME
	                    ,TOO.FORGID
	                    ,TMP.FEFFECTIVEDATE
	                    ,TMP.FEXPIRYDATE
	                    ,3 FLEVEL
	                        FROM (
		                    SELECT DISTINCT FMATERIALID FROM  #TMPMATERIAL0 
	                    )TMP1
                    INNER JOIN (
                    SELECT PL.FID
	                    ,PL.FNUMBER
	                    ,PLE.FMATERIALID
	                    ,TML.FNAME AS FMATERIALNAME
	                    ,PLE.FEFFECTIVEDATE
	                    ,PLE.FEXPIRYDATE
                    FROM T_PUR_PRICELIST PL
                    LEFT JOIN T_PUR_PRICELISTENTRY PLE ON PL.FID = PLE.FID
                    LEFT JOIN t_PUR_PriceListStoreEntry PLSE ON PL.FID = PLSE.FID 
                    LEFT JOIN t_PUR_PriceListStoreSubEntry PLSSE ON PLE.FENTRYID = PLSSE.FENTRYID 
                    LEFT JOIN T_BD_MATERIAL_L TML ON PLE.FMATERIALID = TML.FMATERIALID 
                    WHERE PL.FDEFPRICELISTID = 1 AND PL.FFORBIDSTATUS = 'A' 
                    --这个物料在这个价目表里没有子表体和门店页签的数据
                    AND PLSE.FENTRYID IS NULL AND PLSSE.FENTRYID IS NULL
                    AND PL.FID <> {0} 
                    ) TMP ON TMP1.FMATERIALID = TMP.FMATERIALID 
                    LEFT JOIN T_ORG_ORGANIZATIONS TOO ON 1=1 

                    --临时表与物料所有价目表比较
                    SELECT TMP2.* FROM #TMPMATERIAL1 TMP1
                    INNER JOIN #TMPMATERIAL2 TMP2 ON TMP1.FMATERIALID = TMP2.FMATERIALID  AND TMP1.FORGID = TMP2.FORGID 
 	                    AND 
 	                    (--日期区间比较
 		                    TMP1.FEFFECTIVEDATE >= TMP2.FEFFECTIVEDATE AND TMP1.FEFFECTIVEDATE < TMP2.FEXPIRYDATE
 		                    OR TMP1.FEXPIRYDATE > TMP2.FEFFECTIVEDATE AND TMP1.FEXPIRYDATE < TMP2.FEXPIRYDATE
 		                    OR TMP2.FEFFECTIVEDATE >= TMP1.FEFFECTIVEDATE AND TMP2.FEFFECTIVEDATE < TMP1.FEXPIRYDATE
 	                    )

	                --SELECT * FROM #TMPMATERIAL0
	                --SELECT * FROM #TMPMATERIAL1
	                --SELECT * FROM #TMPMATERIAL2

	                DROP TABLE #TMPMATERIAL0
	                DROP TABLE #TMPMATERIAL1
	                DROP TABLE #TMPMATERIAL2  ", priceListId));
            #endregion


            #region 执行sql --》返回DataRe没有数据就代表价目表正常
            // Every row the batch returns is a clashing row of another list. The using block
            // disposes the reader after the loop.
            using (var conn = Kingdee.BOS.App.Data.DBUtils.ExecuteReader(ctx, strSql.ToString()))
            {
                while (conn.Read())
                {
                    // The message joins the localized text fragments with the material name and
                    // the number of the other price list.
                    var error = ResManager.LoadKDString("物料", "016002000000853", SubSystemType.BASE)
                        + conn["FMATERIALNAME"].ToString()
                        + ResManager.LoadKDString("已经存在相同的默认价目表", "016002000000857", SubSystemType.BASE)
                        + conn["FNUMBER"].ToString()
                        + ResManager.LoadKDString("，不允许保存！", "016002000000858", SubSystemType.BASE);
                    // One other list can clash on many organizations for the same material, which
                    // gives the same text many times. Contains keeps a single message for each
                    // distinct text.
                    if (!result.Contains(error))
                    {
                        result.Add(error);
                    }

                }
            }
            #endregion

            // One message per distinct material-and-list clash, or an empty list when nothing
            // overlapped.
            return result;
        }
        #endregion

        /// <summary>
        /// 返回默认价目表冲突错误信息，重载方法，只需要传入FID
        /// </summary>
        /// <param name="priceListID"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public List<string> IsExistDefaultPriceList(Context ctx, object priceListID)
        {
            // Unlike the entity overload, this one reads the price list from its stored tables by
            // FID and uses one temporary table.
            StringBuilder strSql = new StringBuilder();
            long priceListFid;
            // If parsing fails, TryParse leaves priceListFid at 0. Replacing priceListID with the
            // parsed long means only digits are formatted into the SQL below.
            long.TryParse(Convert.ToString(priceListID), out priceListFid);
            priceListID = priceListFid;

            #region sql改造
            List<string> result = new List<string>();
            // Creates #TMPMATERIAL, which holds this list's material, organization, date and level
            // rows.
            strSql.AppendLine(CreateMaterialTable());
            // The three UNION ALL branches pick a level for each entry in this order: sub-entry
            // organizations (level 1), then store-tab organizations when the entry has no
            // sub-entry rows (level 2), then every organization when neither exists (level 3).
            strSql.AppendLine(@" INSERT INTO #TMPMATERIAL(FMATERIALID, FORGID, FEFFECTIVEDATE, FEXPIRYDATE, FLEVEL)");
            strSql.AppendLine(@" 	SELECT TPE.FMATERIALID, TPSSE.FORGID, TPE.FEFFECTIVEDATE, TPE.FEXPIRYDATE, 1 AS FLEVEL ");
            strSql.AppendLine(@" 	FROM T_PUR_PRICELIST TP");
            strSql.AppendLine(@" 	LEFT JOIN T_PUR_PRICELISTENTRY TPE ON TP.FID = TPE.FID");
            strSql.AppendLine(@" 	LEFT JOIN t_PUR_PriceListStoreSubEntry TPSSE ON TPE.FENTRYID = TPSSE.FEntryID ");
            // Because of TP.FDEFPRICELISTID = 1, a list that is not marked default inserts no
            // rows, and the method then returns no messages.
            strSql.AppendLine(string.Format(@" 	WHERE TP.FID = {0} AND TP.FDEFPRICELISTID = 1 AND TPSSE.FORGID IS NOT NULL", priceListID));
            strSql.AppendLine(@" 	");
            strSql.AppendLine(@" 	UNION ALL");
            strSql.AppendLine(@" 	");
            strSql.AppendLine(@" 	SELECT TPE.FMATERIALID, TPSE.FSTOREORGID, TPE.FEFFECTIVEDATE, TPE.FEXPIRYDATE, 2 AS FLEVEL ");
            strSql.AppendLine(@" 	FROM T_PUR_PRICELIST TP");
            strSql.AppendLine(@" 	LEFT JOIN T_PUR_PRICELISTENTRY TPE ON TP.FID = TPE.FID");
            strSql.AppendLine(@" 	LEFT JOIN t_PUR_PriceListStoreSubEntry TPSSE ON TPE.FENTRYID = TPSSE.FEntryID ");
            // The store tab is joined on the list FID, so each entry without sub-entry rows is
            // paired with every store row of the list.
            strSql.AppendLine(@" 	LEFT JOIN T_PUR_PRICELISTSTOREENTRY TPSE ON TPE.FID = TPSE.FID ");
            strSql.AppendLine(string.Format(@" 	WHERE TP.FID = {0} AND TP.FDEFPRICELISTID = 1 AND TPSSE.FORGID IS NULL AND TPSE.FSTOREORGID IS NOT NULL", priceListID));
            strSql.AppendLine(@" 	");
            strSql.AppendLine(@" 	UNION ALL");
            strSql.AppendLine(@" 	");
            strSql.AppendLine(@" 	SELECT TPE.FMATERIALID, TORG.FORGID, TPE.FEFFECTIVEDATE, TPE.FEXPIRYDATE, 3 AS FLEVEL ");
            strSql.AppendLine(@" 	FROM T_PUR_PRICELIST TP");
            strSql.AppendLine(@" 	LEFT JOIN T_PUR_PRICELISTENTRY TPE ON TP.FID = TPE.FID");
            strSql.AppendLine(@" 	LEFT JOIN t_PUR_PriceListStoreSubEntry TPSSE ON TPE.FENTRYID = TPSSE.FEntryID ");
            strSql.AppendLine(@" 	LEFT JOIN T_PUR_PRICELISTSTOREENTRY TPSE ON TPE.FID = TPSE.FID ");
            // "ON 1=1" crosses each remaining entry with every organization row, which gives the
            // all-organization level-3 rows.
            strSql.AppendLine(@" 	LEFT JOIN T_ORG_ORGANIZATIONS TORG ON 1=1");
            strSql.AppendLine(string.Format(@" 	WHERE TP.FID = {0} AND TP.FDEFPRICELISTID = 1 AND TPSSE.FORGID IS NULL AND TPSE.FSTOREORGID IS NULL", priceListID));

            // Each level of this list is compared with one kind of row from the other lists. This
            // first branch compares level 1 with their sub-entry organizations that are greater
            // than zero.
            strSql.AppendLine(@" 	SELECT TEM.* FROM #TMPMATERIAL TM");
            strSql.AppendLine(@" 	INNER JOIN");
            strSql.AppendLine(@" 	(");
            strSql.AppendLine(@" 		SELECT PL.FNUMBER, PLE.FMATERIALID, TML.FNAME AS FMATERIALNAME, PLSSE.FORGID, PLE.FEFFECTIVEDATE, PLE.FEXPIRYDATE");
            strSql.AppendLine(@" 		FROM T_PUR_PRICELIST PL");
            strSql.AppendLine(@" 		LEFT JOIN T_PUR_PRICELISTENTRY PLE ON PL.FID = PLE.FID");
            strSql.AppendLine(@" 		LEFT JOIN t_PUR_PriceListStoreSubEntry PLSSE ON PLE.FENTRYID = PLSSE.FENTRYID AND PLSSE.FORGID > 0");
            strSql.AppendLine(@" 		LEFT JOIN T_BD_MATERIAL_L TML ON PLE.FMATERIALID = TML.FMATERIALID ");
            strSql.AppendLine(
                string.Format(
                    @" 		WHERE PL.FDEFPRICELISTID = 1 AND PL.FFORBIDSTATUS = 'A' AND PL.FID <> {0} AND PLSSE.FENTRYID IS NOT NULL",
                    priceListID));
            // The match needs the same material and the same organization, plus one of the three
            // overlap conditions, which treat ranges as [effective, expiry).
            strSql.AppendLine(@" 	) TEM ON TM.FMATERIALID = TEM.FMATERIALID  AND TM.FORGID = TEM.FORGID");
            strSql.AppendLine(@" 		AND ");
            strSql.AppendLine(@" 		(");
            strSql.AppendLine(@" 			TM.FEFFECTIVEDATE >= TEM.FEFFECTIVEDATE AND TM.FEFFECTIVEDATE < TEM.FEXPIRYDATE");
            strSql.AppendLine(@" 			OR TM.FEXPIRYDATE > TEM.FEFFECTIVEDATE AND TM.FEXPIRYDATE < TEM.FEXPIRYDATE");
            strSql.AppendLine(@" 			OR TEM.FEFFECTIVEDATE >= TM.FEFFECTIVEDATE AND TEM.FEFFECTIVEDATE < TM.FEXPIRYDATE");
            strSql.AppendLine(@" 		)");
            // Only the sub-entry rows of this list take part in this branch.
            strSql.AppendLine(@" 	WHERE TM.FLEVEL = 1");
            strSql.AppendLine(@" ");
            strSql.AppendLine(@" 	UNION ALL");
            strSql.AppendLine(@" ");
            // The second branch compares level-2 rows with entries of other lists that have no
            // sub-entry organization, expanded over those lists' store tabs.
            strSql.AppendLine(@" 	SELECT TEM.* FROM #TMPMATERIAL TM");
            strSql.AppendLine(@" 	INNER JOIN");
            strSql.AppendLine(@" 	(");
            strSql.AppendLine(@" 	    SELECT PL.FNUMBER, PLE.FMATERIALID, TML.FNAME AS FMATERIALNAME, PLSE.FSTOREORGID, PLE.FEFFECTIVEDATE, PLE.FEXPIRYDATE");
            strSql.AppendLine(@" 	    FROM T_PUR_PRICELIST PL");
            strSql.AppendLine(@" 	    LEFT JOIN T_PUR_PRICELISTENTRY PLE ON PL.FID = PLE.FID");
            strSql.AppendLine(@" 	    LEFT JOIN t_PUR_PriceListStoreSubEntry PLSSE ON PLE.FENTRYID = PLSSE.FENTRYID AND PLSSE.FORGID > 0");
            strSql.AppendLine(@" 	    LEFT JOIN t_PUR_PriceListStoreEntry PLSE ON PL.FID = PLSE.FID");
            strSql.AppendLine(@" 		LEFT JOIN T_BD_MATERIAL_L TML ON PLE.FMATERIALID = TML.FMATERIALID ");
            strSql.AppendLine(
                string.Format(
                    @" 	WHERE PL.FDEFPRICELISTID = 1 AND PL.FFORBIDSTATUS = 'A' AND PL.FID <> {0} AND PLSSE.FENTRYID IS NULL",
                    priceListID));
            // The organization of this list is matched against the store-tab organization of the
            // other list.
            strSql.AppendLine(@" 	) TEM ON TM.FMATERIALID = TEM.FMATERIALID AND TM.FORGID = TEM.FSTOREORGID ");
            strSql.AppendLine(@" 		AND ");
            strSql.AppendLine(@" 		(");
            strSql.AppendLine(@" 			TM.FEFFECTIVEDATE >= TEM.FEFFECTIVEDATE AND TM.FEFFECTIVEDATE < TEM.FEXPIRYDATE");
            strSql.AppendLine(@" 			OR TM.FEXPIRYDATE > TEM.FEFFECTIVEDATE AND TM.FEXPIRYDATE < TEM.FEXPIRYDATE");
            strSql.AppendLine(@" 			OR TEM.FEFFECTIVEDATE >= TM.FEFFECTIVEDATE AND TEM.FEFFECTIVEDATE < TM.FEXPIRYDATE");
            strSql.AppendLine(@" 		)");
            strSql.AppendLine(@" 	WHERE TM.FLEVEL = 2");
            strSql.AppendLine(@" ");
            strSql.AppendLine(@" 	UNION ALL");
            strSql.AppendLine(@" ");
            // The third branch compares level-3 rows with other lists that have neither sub-entry
            // nor store-tab organizations.
            strSql.AppendLine(@" 	SELECT TEM.* FROM #TMPMATERIAL TM");
            strSql.AppendLine(@" 	INNER JOIN");
            strSql.AppendLine(@" 	(");
            // The constant 0 keeps this branch at six columns, the same as the other UNION ALL
            // branches. The reader reads FMATERIALNAME and FNUMBER by name, so those columns must
            // stay in these positions.
            strSql.AppendLine(@" 	    SELECT PL.FNUMBER, PLE.FMATERIALID, TML.FNAME AS FMATERIALNAME, 0 AS FSTOREORGID, PLE.FEFFECTIVEDATE, PLE.FEXPIRYDATE");
            strSql.AppendLine(@" 	    FROM T_PUR_PRICELIST PL");
            strSql.AppendLine(@" 	    LEFT JOIN T_PUR_PRICELISTENTRY PLE ON PL.FID = PLE.FID");
            strSql.AppendLine(@" 	    LEFT JOIN t_PUR_PriceListStoreSubEntry PLSSE ON PLE.FENTRYID = PLSSE.FENTRYID AND PLSSE.FORGID > 0");
            strSql.AppendLine(@" 	    LEFT JOIN t_PUR_PriceListStoreEntry PLSE ON PL.FID = PLSE.FID AND PLSE.FSTOREORGID > 0");
            strSql.AppendLine(@" 		LEFT JOIN T_BD_MATERIAL_L TML ON PLE.FMATERIALID = TML.FMATERIALID ");
            strSql.AppendLine(string.Format(@" 	WHERE PL.FDEFPRICELISTID = 1 AND PL.FFORBIDSTATUS = 'A' AND PL.FID <> {0} AND PLSSE.FENTRYID IS NULL AND PLSE.FENTRYID IS NULL", priceListID));
            // No organization is compared here; the same material and overlapping dates are enough
            // for a clash.
            strSql.AppendLine(@" 	) TEM ON TM.FMATERIALID = TEM.FMATERIALID ");
            strSql.AppendLine(@" 		AND ");
            strSql.AppendLine(@" 		(");
            strSql.AppendLine(@" 			TM.FEFFECTIVEDATE >= TEM.FEFFECTIVEDATE AND TM.FEFFECTIVEDATE < TEM.FEXPIRYDATE");
            strSql.AppendLine(@" 			OR TM.FEXPIRYDATE > TEM.FEFFECTIVEDATE AND TM.FEXPIRYDATE < TEM.FEXPIRYDATE");
            strSql.AppendLine(@" 			OR TEM.FEFFECTIVEDATE >= TM.FEFFECTIVEDATE AND TEM.FEFFECTIVEDATE < TM.FEXPIRYDATE");
            strSql.AppendLine(@" 		)");
            strSql.AppendLine(@" 	WHERE TM.FLEVEL = 3");

            // Dropping the table inside the same batch frees it even when the SELECT returns no
            // rows.
            strSql.AppendLine(@" 	DROP TABLE #TMPMATERIAL");
            using (var conn = Kingdee.BOS.App.Data.DBUtils.ExecuteReader(ctx, strSql.ToString()))
            {
                while (conn.Read())
                {
                    var error = ResManager.LoadKDString("物料", "016002000000853", SubSystemType.BASE)//
                        + conn["FMATERIALNAME"]
                        + ResManager.LoadKDString("已经存在相同的默认价目表", "016002000000857", SubSystemType.BASE)//
                        + conn["FNUMBER"]
                        + ResManager.LoadKDString("，不允许保存！", "016002000000858", SubSystemType.BASE);//
                    // Same de-duplication as the other overload: each distinct message text is
                    // kept once.
                    if (!result.Contains(error))
                    {
                        result.Add(error);
                    }
                }
            }
            #endregion

            return result;
        }

        /// <summary>
        /// 按照优先级获取物料在指定组织、指定日期的默认供应商
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="materialID"></param>
        /// <param name="applyOrgID"></param>
        /// <param name="recDate"></param>
        /// <returns></returns>
        public DynamicObjectCollection GetDefaultSupplier(Context ctx, int materialID, int applyOrgID, string recDate)
        {

            // Returns at most one row holding FID and FSUPPLIERID, chosen by a priority that the
            // query works out.
            StringBuilder strSql = new StringBuilder();
            // A null date becomes an empty string, and single quotes are doubled so the value
            // stays inside its SQL literal.
            recDate = (recDate ?? string.Empty).Replace("'", "''");
            #region sql
            strSql.AppendLine(@" SELECT TOP 1 FID, FSUPPLIERID");
            strSql.AppendLine(@" FROM");
            strSql.AppendLine(@" (");
            // The priority is 0 or 2 for lists whose use organization is the given one: 0 when the
            // entry has a sub-entry row for that organization, 2 when it has not.
            strSql.AppendLine(@" 	SELECT case when PLSSE.FENTRYID is null then 2 else 0 end AS FPriority, PL.FID, PL.FSUPPLIERID");
            strSql.AppendLine(@" 	FROM T_PUR_PRICELIST PL");
            strSql.AppendLine(@" 	INNER JOIN T_PUR_PRICELISTENTRY PLE ON PL.FID = PLE.FID");
            // The organization test sits in the ON clause, so entries without a matching sub-entry
            // row still appear with PLSSE null and get the lower priority.
            strSql.AppendLine(string.Format(@" 	LEFT JOIN t_PUR_PriceListStoreSubEntry PLSSE ON PLE.FENTRYID = PLSSE.FENTRYID AND PLSSE.FORGID ={0}", applyOrgID));
            strSql.AppendLine(@" 	INNER JOIN T_BD_MATERIAL TM ON PLE.FMATERIALID = TM.FMATERIALID ");
            strSql.AppendLine(@" 	WHERE PL.FDEFPRICELISTID = 1 AND PL.FDOCUMENTSTATUS = 'C' AND PL.FFORBIDSTATUS = 'A' ");
            strSql.AppendLine(string.Format(@" 	AND PL.FUSEORGID = {0}", applyOrgID));
            // The given materialID is compared with the master id, so any material row that shares
            // that master matches.
            strSql.AppendLine(string.Format(@" 	AND TM.FMASTERID = {0}", materialID));
            // The date must fall inside [effective, expiry). The date text is compared with the
            // stored dates, so it must be in a form the database can read as a date.
            strSql.AppendLine(string.Format(@" 	AND '{0}' >= PLE.FEFFECTIVEDATE AND '{0}' < PLE.FEXPIRYDATE", recDate));
            strSql.AppendLine(@" ");
            strSql.AppendLine(@" 	UNION ALL");
            // The priority is 1 or 3 for lists issued to the given organization, using the same
            // sub-entry test. For example, an issued list with a sub-entry row (1) wins over a
            // used list without one (2).
            strSql.AppendLine(@" 	SELECT case when PLSSE.FENTRYID is null then 3 else 1 end AS FPriority, PL.FID, TSA.FSUPPLIERID");
            strSql.AppendLine(@" 	FROM T_PUR_PRICELIST PL");
            strSql.AppendLine(@" 	INNER JOIN T_PUR_PRICELISTENTRY PLE ON PL.FID = PLE.FID");
            strSql.AppendLine(string.Format(@" 	LEFT JOIN t_PUR_PriceListStoreSubEntry PLSSE ON PLE.FENTRYID = PLSSE.FENTRYID AND PLSSE.FORGID = {0}", applyOrgID));
            strSql.AppendLine(@" 	INNER JOIN T_PUR_PRICELIST_ISSUE ISSUE ON PL.FID = ISSUE.FID ");
            strSql.AppendLine(@" 	INNER JOIN T_BD_MATERIAL TM ON PLE.FMATERIALID = TM.FMATERIALID ");
            strSql.AppendLine(@" 	INNER JOIN T_BD_SUPPLIER TS ON TS.FSUPPLIERID = PL.FSUPPLIERID ");
            // The list's supplier is replaced by the supplier with the same master id in the given
            // organization, so the returned id belongs to that organization.
            strSql.AppendLine(string.Format(@" 	INNER JOIN T_BD_SUPPLIER TSA ON TSA.FMASTERID = TS.FMASTERID and TSA.FUSEORGID={0}", applyOrgID));
            strSql.AppendLine(@" 	WHERE PL.FDEFPRICELISTID = 1 AND PL.FDOCUMENTSTATUS = 'C' AND PL.FFORBIDSTATUS = 'A' ");
            strSql.AppendLine(string.Format(@" 	AND ISSUE.FISSUEORGID = {0}", applyOrgID));
            strSql.AppendLine(string.Format(@" 	AND TM.FMASTERID = {0}", materialID));
            strSql.AppendLine(string.Format(@" 	AND '{0}' >= PLE.FEFFECTIVEDATE AND '{0}' < PLE.FEXPIRYDATE", recDate));
            strSql.AppendLine(@" ) A");
            // The lowest priority wins, and ties go to the highest FID; TOP 1 keeps only that row.
            strSql.AppendLine(@" ORDER BY FPriority ASC, FID DESC");
            #endregion

            // The collection is empty when no list matches; callers must check Count before
            // reading the row.
            var conn = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString());

            return conn;
        }

        /// <summary>
        /// Returns only the CREATE TABLE text. The caller must append its inserts and a DROP TABLE
        /// to the same batch, as the FID overload does.
        /// </summary>
        private string CreateMaterialTable()
        {
            #region
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(@" CREATE TABLE #TMPMATERIAL");
            strSql.AppendLine(@" (");
            strSql.AppendLine(@" 	FMATERIALID VARCHAR(20),");
            strSql.AppendLine(@" 	FORGID VARCHAR(20),");
            strSql.AppendLine(@" 	FEFFECTIVEDATE DATETIME,");
            strSql.AppendLine(@" 	FEXPIRYDATE DATETIME,");
            strSql.AppendLine(@" 	FLEVEL INT");
            strSql.AppendLine(@" )");
            #endregion

            return strSql.ToString();
        }

        #region 回写物料的含税进价
        /// <summary>
        /// 回写物料的含税进价（未启用，始终返回0）
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="priceList"></param>
        /// <returns></returns>
        public int UpdateSupplyDefPrice(Context ctx, DynamicObject priceList)
        {
            // Returns 0 without reading ctx or priceList and without writing anything.
            return 0;
        }

        #endregion
    }
}
