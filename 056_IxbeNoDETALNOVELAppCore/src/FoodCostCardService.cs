/*
 * Maintains food cost cards, whose header rows live in POS_FoodMaterialDef and whose material rows
 * live in t_TALNOVEL_MaterialList. Several methods change data with raw SQL first and then reload
 * the affected cards by FID and save them through BusinessDataServiceHelper with the "Save"
 * operation of the DE_TALNOVEL_FoodMaterialList form. The SQL covers moving the default flag and
 * replacing a material in existing cards. The service also answers several read questions: which
 * organizations the base data control policy lets change a property, whether an allocation would
 * clash with a locked default card, what a material costs in a given unit, and which cards use a
 * material. Two static formatters turn rows into WHERE fragments or error lines. The
 * material-replacement methods get their rows from getFoodCostCardByMaterial-style data and their
 * prices from GetPrice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.TALNOVEL.Contracts;
using IxbeNo.Core.BD;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.CentralDistribution.ServiceHelper;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// Holds no instance state; every method works only from its arguments, the context and the
    /// database, so one instance can serve any number of calls.
    /// </summary>
    public class FoodCostCardService: IFoodCostCardService
    {
        /// <summary>
        /// Builds an OR-joined WHERE clause by formatting str with the values of the two keys in
        /// pKeys for each object. For example, rows (org 100, food 5) and (100, 6) with the pattern
        /// used by setDefault give " (FUSEORGID = 100 and FFOODID = 5) Or (FUSEORGID = 100 and
        /// FFOODID = 6) ". An empty sequence gives "".
        /// </summary>
        private static Func<IEnumerable<DynamicObject>, string, string[], string> tmpFunc = (dycol, str, pKeys) => {
            if (dycol.Count() == 0)
            {
                return "";
            }
            List<Object> lstWhere = new List<object>();
            foreach (var dyEntity in dycol)
            {
                lstWhere.Add(string.Format(str, ((Object)dyEntity[pKeys[0]]).ToString().Trim(), ((Object)dyEntity[pKeys[1]]).ToString().Trim()));
            }
            // "Or" has no spaces of its own; the leading and trailing spaces in the caller's
            // pattern keep the SQL tokens apart.
            return string.Join<Object>("Or", lstWhere);
        };
        /// <summary>
        /// Turns each result row into one message line by filling the four placeholders of str from
        /// the four keys in pKeys, in that order. Lines are joined with " \r\n ", and an empty
        /// collection gives "".
        /// </summary>
        private static Func<DynamicObjectCollection, string, string[], string> tmpFuncResult = (dycol, str, pKeys) => 
        {
             if (dycol.Count == 0)
             {
                 return "";
             }
             List<Object> errorLog = new List<Object>();
             foreach (var dyEntity in dycol)
             {
                 errorLog.Add(string.Format(str, ((Object)dyEntity[pKeys[0]]).ToString().Trim(),
                     ((Object)dyEntity[pKeys[1]]).ToString().Trim(),
                     ((Object)dyEntity[pKeys[2]]).ToString().Trim(),
                     ((Object)dyEntity[pKeys[3]]).ToString().Trim()
                     ));
             }
             return string.Join<Object>(" \r\n ", errorLog); 
        };

        /// <summary>
        /// 05.05 - 设置默认
        /// </summary>
        public void setDefault(Context ctx, long USEORGID, long FOODID, long FID)
        {
            //将 成本卡设置为默认值 修改为 默认值
            string sql = string.Format(@" select fid from POS_FoodMaterialDef where FISDEFAULT = 1 and FUSEORGID = {0} and FFOODID = {1};
            UPDATE POS_FoodMaterialDef SET FISDEFAULT = 0 WHERE FUSEORGID = {0} and FFOODID = {1} and FISDEFAULT = 1 ;
            UPDATE POS_FoodMaterialDef SET FISDEFAULT = 1 WHERE FID = {2} ", USEORGID, FOODID, FID);
            // The batch runs in order. The SELECT sees the table before the updates, so rr holds
            // the cards that were default for this org and food, which may include FID itself.
            // After that, all defaults for the pair are cleared and only FID is flagged.
            DynamicObjectCollection rr = DBUtils.ExecuteDynamicObject(ctx, sql);
            // Metadata for the cost card form, needed to reload and save the rows the SQL just
            // changed.
            FormMetadata dynamicFormMetaData = MetaDataServiceHelper.Load(ctx, "DE_TALNOVEL_FoodMaterialList", true) as FormMetadata;
            // Cards that lost the default flag are reloaded and saved through the form so their
            // saved state reflects FISDEFAULT = 0.
            if (rr.Count() > 0)
            {
                string[] FID1 = rr.Select(s => { return ((Object)s["fid"]).ToString(); }).Distinct().ToArray();
                DynamicObject[] dyObjArrayOld = BusinessDataServiceHelper.Load(ctx, FID1, dynamicFormMetaData.BusinessInfo.GetDynamicObjectType());
                BusinessDataServiceHelper.Save(ctx, dynamicFormMetaData.BusinessInfo, dyObjArrayOld, null, "Save");
            }
            // The new default card is reloaded and saved the same way, after the SQL has already
            // set its flag to 1.
            string[] FIDs = new string[] { FID.ToString() };
            DynamicObject[] dyObjArray = BusinessDataServiceHelper.Load(ctx, FIDs, dynamicFormMetaData.BusinessInfo.GetDynamicObjectType());
            BusinessDataServiceHelper.Save(ctx, dynamicFormMetaData.BusinessInfo, dyObjArray, null, "Save");
        }

        /// <summary>
        /// 05.05 - 设置默认
        /// </summary>
        public void setDefault(Context ctx, IEnumerable<DynamicObject> dyObjArray)
        {
            //修改之前的默认值为非默认
            string[] pKeys = new string[2]{ "USEORGID_Id", "FFOODID_Id" };
            // One placeholder pair per incoming card; tmpFunc expands it into an OR list covering
            // every org and food combination in dyObjArray.
            string where = @" (FUSEORGID = {0} and FFOODID = {1}) ";
            string wherecond = tmpFunc(dyObjArray, where, pKeys);
            // The cards to become default, taken from each object's Id. If two incoming cards
            // share an org and food, both end up flagged.
            List<string> FIDs = dyObjArray.Select(s => { return ((Object)s["Id"]).ToString(); }).ToList();
            // As in the single-card overload, the SELECT runs before the updates and returns the
            // previous defaults for every listed org and food pair.
            string sql = string.Format(@" select fid from POS_FoodMaterialDef where FISDEFAULT = 1 and {0} ;
            UPDATE POS_FoodMaterialDef SET FISDEFAULT = 0 WHERE FISDEFAULT = 1 and {0};
            UPDATE POS_FoodMaterialDef SET FISDEFAULT = 1 WHERE FID IN ({1}) ", wherecond, string.Join(",",FIDs));
            DynamicObjectCollection rr = DBUtils.ExecuteDynamicObject(ctx, sql);
            FormMetadata dynamicFormMetaData = MetaDataServiceHelper.Load(ctx, "DE_TALNOVEL_FoodMaterialList", true) as FormMetadata;
            // Previous defaults are saved through the form only when there were any.
            if (rr.Count() > 0)
            {
                string[] FID = rr.Select(s => { return ((Object)s["fid"]).ToString(); }).Distinct().ToArray();
                DynamicObject[] dyObjArrayOld = BusinessDataServiceHelper.Load(ctx, FID, dynamicFormMetaData.BusinessInfo.GetDynamicObjectType());
                BusinessDataServiceHelper.Save(ctx, dynamicFormMetaData.BusinessInfo, dyObjArrayOld, null, "Save");
            }
           // The newly flagged cards are reloaded by their ids and saved through the form.
           DynamicObject[] dyObjArrays = BusinessDataServiceHelper.Load(ctx, FIDs.ToArray(), dynamicFormMetaData.BusinessInfo.GetDynamicObjectType());
           BusinessDataServiceHelper.Save(ctx, dynamicFormMetaData.BusinessInfo, dyObjArrays, null, "Save");
        }

        /// <summary>
        /// 获取可以修改某个基础资料的组织
        /// </summary>
        public List<long> getCanAlterInformationOrg(Context ctx ,string dataTypeId, string Key)
        {
            // The first part returns target organizations whose policy entry for property Key is
            // of control type 1 and not locked. The UNION adds the creating organization of each
            // policy for the data type and removes duplicate ids. All values are bound as
            // parameters.
            string strsql = @" SELECT TOBT.FTARGETORGID  from T_ORG_BDCtrlPolicy TOB
              INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID 
              INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID AND FKEY = @Key AND FCONTROLTYPEID = 1 AND FLOCKED = 0
              WHERE FBASEDATATYPEID = @DataTypeId1                  
             UNION SELECT FCREATEORGID FROM  T_ORG_BDCtrlPolicy WHERE FBASEDATATYPEID = @DataTypeId2 ";
            SqlParam[] sqlParams = new SqlParam[]
            {
                new SqlParam("@Key", KDDbType.String, Key),
                new SqlParam("@DataTypeId1", KDDbType.String, dataTypeId),
                new SqlParam("@DataTypeId2", KDDbType.String, dataTypeId)
            };
            DynamicObjectCollection cOrg = DBUtils.ExecuteDynamicObject(ctx, strsql, null, null, CommandType.Text, sqlParams);
            // Column 0 is the org id in both halves of the UNION, so each row converts to one
            // long.
            List<long> lOrg = cOrg.Select(s => { return Convert.ToInt64(s[0]); }).ToList();
            return lOrg;
        }

        /// <summary>
        /// 判断物料分配给的某个组织，是否有权限修改资料信息
        /// </summary>
        public bool ifCanAlterInformation(Context ctx, string dataTypeId, string Key, long OrgId)
        {
            // The same query as getCanAlterInformationOrg with both halves narrowed to OrgId;
            // OrgId is a long, so only a number is formatted into the text.
            string strsql = string.Format(@" SELECT TOBT.FTARGETORGID  from T_ORG_BDCtrlPolicy TOB
              INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID 
              INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID AND FKEY = @Key AND FCONTROLTYPEID = 1 AND FLOCKED = 0
              WHERE FBASEDATATYPEID = @DataTypeId1 AND TOBT.FTARGETORGID = {0}                  
             UNION SELECT FCREATEORGID FROM  T_ORG_BDCtrlPolicy WHERE FBASEDATATYPEID = @DataTypeId2 AND FCREATEORGID = {0} ", OrgId);
            SqlParam[] sqlParams = new SqlParam[]
            {
                new SqlParam("@Key", KDDbType.String, Key),
                new SqlParam("@DataTypeId1", KDDbType.String, dataTypeId),
                new SqlParam("@DataTypeId2", KDDbType.String, dataTypeId)
            };
            DynamicObjectCollection cOrg = DBUtils.ExecuteDynamicObject(ctx, strsql, null, null, CommandType.Text, sqlParams);
            // Any row means OrgId is either an unlocked target for Key or the creating
            // organization of a policy for the data type.
            if (cOrg.Count > 0){
                return true;
            }
            return false;
        }

        /// <summary>
        /// 分配数据检测
        /// <param name="ctx">上下文</param>
        /// <param name="info">当前食品成本卡</param>
        /// <param name="errorMsg">预计分配的信息</param>
        /// </summary>
        public void Allotevalid<T>(Context ctx,T info, ref string errorMsg)
        {
            // Comma-separated card ids whose allocation copies are checked in step 2.
            string fids = string.Empty;
            // Comma-separated food ids used by step 1 to find existing allocated defaults.
            string foodFids = string.Empty;
            // Ids of allocated default copies found in step 1; they stay out of the comparison in
            // step 2.
            string validFoodFid = string.Empty;
            //1.检测分配的依据是否是唯一的
            if (info.GetType().Name.Equals("DynamicObject"))
            {
                //分配预计会覆盖关系可能有多个
                var dyToalloteValid = info as DynamicObject;
                // A single card gives one id and one food id as plain strings.
                fids = ((Object)dyToalloteValid["Id"]).ToString().Trim();
                foodFids = ((Object)dyToalloteValid["FFOODID_Id"]).ToString().Trim();
            }
            else
            {
                //生效预计会覆盖关系可能有多个
                var dycol = info as IEnumerable<DynamicObject>;
                // A collection gives all of its ids and food ids, each converted to long and
                // joined with commas.
                fids = string.Join(",", dycol.Select(s => { return Convert.ToInt64(s["Id"]); }).ToList());
                foodFids = string.Join(",", dycol.Select(s => { return Convert.ToInt64(s["FFOODID_Id"]); }).ToList());
            }
            // Finds default cards that were allocated into organizations where the FIsDefault
            // property is locked and whose source card is a default card for one of the given
            // foods. These are the copies an allocation would overwrite.
            string sql = string.Format(@"/*dialect*/ WITH A AS(
             SELECT TOBT.FTARGETORGID,FLOCKED  from T_ORG_BDCtrlPolicy TOB
              INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID 
              INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID AND FKEY = 'FIsDefault' AND FCONTROLTYPEID = 1 
              WHERE FBASEDATATYPEID = 'DE_TALNOVEL_FoodMaterialList')
            SELECT  PFD.FID 
            FROM POS_FoodMaterialDef PFD 
            INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON PFD.FID = TOBA.FDESTID AND FFORMID = 'DE_TALNOVEL_FoodMaterialList' 
            INNER JOIN A ON A.FTARGETORGID = TOBA.FDESTORGID AND FLOCKED = 1 
            INNER JOIN POS_FoodMaterialDef PFDEX ON TOBA.FSOURCEID = PFDEX.FID AND PFDEX.FISDEFAULT = '1'
            WHERE PFD.FISDEFAULT = '1' AND PFDEX.FFoodId IN ({0}) ",foodFids);
            // The query only runs when foodFids is not empty; with no rows, validFoodFid stays
            // empty.
            DynamicObjectCollection dycheck = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (dycheck.Count() > 0) 
            {
                // The FIDs of those allocated default copies are collected as a comma list.
                validFoodFid = string.Join<long>(",", dycheck.Select
                    (s => 
                        { return Convert.ToInt64(s["FID"]); }
                        ).ToList()
                        );
            }

            //2.检测被分配时，锁定状态+已经有食品成本卡已经是点击默认的食品成本卡
            string preSql = string.Format(@"/*dialect*/  WITH A AS(
             SELECT TOBT.FTARGETORGID,FLOCKED  from T_ORG_BDCtrlPolicy TOB
              INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID 
              INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID AND FKEY = 'FIsDefault' AND FCONTROLTYPEID = 1 
              WHERE FBASEDATATYPEID = 'DE_TALNOVEL_FoodMaterialList')
            SELECT DISTINCT PFD.FUSEORGID,TOO_L.FNAME as ORGNAME,PFD.FID,PF_L.FNAME as FOODNAME,PFD.FNUMBER,PFD.FFoodId,PFDEX.FNUMBER AS InvalidNunmber
             FROM  POS_FoodMaterialDef PFD 
             INNER JOIN T_ORG_BASEDATAALLOCATEENTRY TOBA ON PFD.FID = TOBA.FDESTID AND FFORMID = 'DE_TALNOVEL_FoodMaterialList' 
             INNER JOIN A ON A.FTARGETORGID = TOBA.FDESTORGID AND FLOCKED = 1 
             INNER JOIN POS_FoodMaterialDef PFDEX ON PFDEX.FFoodId = PFD.FFoodId AND PFDEX.FID <> PFD.FID AND PFDEX.FISDEFAULT = '1'  AND PFDEX.FUSEORGID = PFD.FUSEORGID 
             LEFT JOIN POS_FoodDEF_L PF_L ON PF_L.FoodId = PFD.FFoodId AND PF_L.FLOCALEID = {1}
             INNER JOIN T_ORG_ORGANIZATIONS TOO ON PFD.FUSEORGID = TOO.FORGID and TOO.FDocumentStatus  = 'C'  AND  TOO.FForbidStatus  =  'A' 
             LEFT JOIN T_ORG_ORGANIZATIONS_L TOO_L ON PFD.FUSEORGID = TOO_L.FORGID  AND TOO_L.FLOCALEID = {1}
            WHERE FSOURCEID IN ({0}) AND PFD.FFoodId <> 0  ", fids, ctx.UserLocale.LCID.ToString());
            //生效时，之前的分配数据是不需要作为参考的
            if (!StringUtils.IsEmpty(validFoodFid))
            {
                // Appended after the WHERE clause so that copies found in step 1 are not counted
                // as a clashing default; for example, validFoodFid "301,302" adds "AND PFDEX.FID
                // NOT IN (301,302)".
                preSql += string.Format("AND PFDEX.FID NOT IN ({0})", validFoodFid);
            }
            // Each row is an allocated copy, in a locked and enabled audited organization, of a
            // card in fids where that organization already has another default card for the same
            // food.
            DynamicObjectCollection pcheck = DBUtils.ExecuteDynamicObject(ctx, preSql);
            if (pcheck.Count() > 0) 
            { 
                // Placeholders are filled from card number, organization name, food name and the
                // number of the existing default card, in that order.
                var strLog = "成本卡【{0}】设置默认成本卡，预计分配出错，组织【{1}】下食品【{2}】已存在默认成本卡【{3}】，请确认!";
                string[] pKeys = new String[]{"FNUMBER","ORGNAME","FOODNAME","InvalidNunmber"};
                // Messages are appended to whatever errorMsg already holds, with no separator
                // before the first new line; callers decide from errorMsg whether to stop.
                errorMsg+= tmpFuncResult(pcheck,strLog,pKeys);
            }
        }

        /// <summary>
        /// 得到物料的基本单位价格
        /// <param name="ctx">上下文</param>
        /// <param name="MaterialId">物料内码</param>
        /// <param name="Unit">单位内码</param>
        /// </summary>
        public decimal GetPrice(Context ctx,long MaterialId,long Unit)
        {
            // Reads the material's base unit and reference cost, with a missing cost read as 0.
            // The inner join means a material without a stock row returns nothing.
            var sql = string.Format(@" SELECT a.FBASEUNITID, ISNULL(b.FREFCOST,0) AS FPRICE
                          FROM t_BD_MaterialBase a 
                         INNER JOIN  t_BD_MaterialStock b ON a.FMATERIALID = b.FMATERIALID 
                          WHERE a.FMATERIALID = {0} ",MaterialId);
            DynamicObjectCollection dc = DBUtils.ExecuteDynamicObject(ctx, sql);
            // No base or stock row gives a price of 0.
            if (dc.Count() <= 0)
            {
                return 0;
            }
            else 
            {
                DynamicObject m = dc[0];
                var FBaseUnitId = Convert.ToInt64(m["FBASEUNITID"]);
                var FPrice = Convert.ToDecimal(m["FPRICE"]);
                // The reference cost is per base unit and is scaled by the factor GetConvertTimes
                // returns from the base unit to Unit. For example, a cost of 2.5 and a factor of
                // 12 give 30.
                var uconvert = SPPickMtrlServiceHelper.GetConvertTimes(ctx, FBaseUnitId, Unit, MaterialId);
                return (FPrice * uconvert);
            }
        }

        /// <summary>
        ///得到食品内码 
        /// </summary>
        private string getFoodFnumber(Context ctx, long foodID)
        {
            // Looks up the food's number by its FOODID; when no row is found, ExecuteScalar
            // returns the given default "".
            string sql = string.Format("SELECT FNUMBER FROM POS_FoodDEF WHERE FOODID = {0}", foodID);
            return DBUtils.ExecuteScalar<string>(ctx, sql, "");
        }

        /// <summary>
        /// 是否已经使用繁体字物料
        /// </summary>
        public bool hasAlloteEntry(Context ctx, List<long> lstEntryId)
        {
            // Checks first that t_TALNOVEL_MaterialList has an FMasterId column, because the count
            // query below would otherwise reference a column that is not there.
            string strSql = "SELECT 1 FROM KSQL_USERCOLUMNS WHERE KSQL_COL_TABNAME = 't_TALNOVEL_MaterialList' AND KSQL_COL_NAME ='FMasterId' ";
            int z = DBUtils.ExecuteScalar<int>(ctx, strSql, 0);
            // Without the column, no entry can be marked, so the answer is false.
            if (z == 0)
            {
                return false;
            }
            // Counts the given entry rows with a positive FMasterId; one such row is enough for
            // true.
            strSql = string.Format(@" SELECT COUNT(1) FROM t_TALNOVEL_MaterialList WHERE FEntryID IN ({0}) and FMasterId > 0", string.Join<long>(",", lstEntryId));
            z = DBUtils.ExecuteScalar<int>(ctx, strSql, 0);
            if (z > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 将逗号分隔的内码串转换为数值内码列表
        /// </summary>
        private static string toIdList(string keys)
        {
            // Accepts ids with or without single quotes and spaces, drops empty parts and
            // re-prints each as a long. For example, "'12', 034,," becomes "12,34". A part that is
            // not an integer makes long.Parse throw, so only numbers reach the IN lists below.
            return string.Join(",", keys.Split(',')
                .Select(s => s.Trim().Trim('\'').Trim())
                .Where(s => s.Length > 0)
                .Select(s => long.Parse(s).ToString())
                .ToArray());
        }

        /// <summary>
        /// 得到物料及的值
        /// </summary>
        public DynamicObjectCollection getMaterialidByKey(Context ctx, string keys)
        {
            DynamicObjectCollection dycol = null;
            // One row per distinct material used in any row of the listed cards.
            var strsql = string.Format(@" SELECT DISTINCT TDML.FMATERIALID 
                 FROM POS_FoodMaterialDef PFM 
                 INNER JOIN t_TALNOVEL_MaterialList TDML ON PFM.Fid = TDML.Fid 
                 WHERE  PFM.fid IN ({0}) ", toIdList(keys));
            dycol = DBUtils.ExecuteDynamicObject(ctx, strsql);
            return dycol;
        }

        /// <summary>
        /// 得到物料及的值
        /// </summary>
        public DynamicObjectCollection getFoodCostCardByMaterial(Context ctx, string keys, long materialid)
        {
            DynamicObjectCollection dycol = null;
            // Returns each row of the listed cards that uses materialid, with its card and entry
            // ids, food, unit and quantities.
            var strsql = string.Format(@" SELECT PFM.FID,TDML.FEntryId,PFM.FFOODID,PFM.FNUMBER,TDML.FREPLACEGROUP,TDML.FMATERIALTYPE,TDML.FUNITID,TDML.FQTY,TDML.FRATE,TDML.FNETQTY
                    FROM POS_FoodMaterialDef PFM 
                    INNER JOIN  t_TALNOVEL_MaterialList TDML ON PFM.Fid = TDML.Fid 
                    WHERE PFM.fid IN ({0}) AND TDML.FMATERIALID = {1}", toIdList(keys), materialid);
            dycol = DBUtils.ExecuteDynamicObject(ctx, strsql);
            return dycol;
        }

        /// <summary>
        /// 更新旧成本卡数据
        /// </summary>
        public void updateOldVersion(Context ctx, DynamicObjectCollection dycol, DynamicObject dMaterialID)
        {
            // Collects the UPDATE statements for every row so they all run in one batch.
            string sql = "";
            long newProductId, oldFoodFid;
            //1.得到原材料主产品保留数量小数位+基本单位小数位
            decimal Rate, FQTY, NetQty, paucity, BaseQty, BaseNetQty, BaseLossQty;
            // The replacement material's id, its BOM unit (from the first MaterialProduce row) and
            // its base unit (from the first MaterialBase row).
            var newMaterialId = Convert.ToInt64(dMaterialID["id"]);
            var MaterialProduceUnit = Convert.ToInt64((dMaterialID["MaterialProduce"] as DynamicObjectCollection)[0]["BOMUnitId_id"]);
            var MaterialBaseUnit = Convert.ToInt64((dMaterialID["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);
            // Converter from the BOM unit to the base unit; it is reused for rows already in that
            // unit.
            UnitConvert defaultRtage = UnitsApplyGoodsServiceHelper.getUnitConvert(ctx, newMaterialId, MaterialProduceUnit, MaterialBaseUnit);

            long oldUnitId = MaterialProduceUnit;
            UnitConvert tempRtage = defaultRtage;
            foreach (DynamicObject dent in (dycol as DynamicObjectCollection))
            {
                // FidText is the card FID, and the MaterialFidText value is used as the FEntryID
                // of the row to update.
                oldFoodFid = Convert.ToInt64(dent["FidText"]);
                newProductId = Convert.ToInt64(dent["MaterialFidText"]);
                FQTY = Convert.ToDecimal(dent["QTY"]);
                Rate = Convert.ToDecimal(dent["RATE"]);
                NetQty = Convert.ToDecimal(dent["NETQTY"]);
                // Loss quantity is gross minus net, never below 0. For example, QTY 10 and NETQTY
                // 8 give 2, while QTY 8 and NETQTY 10 give 0.
                paucity = FQTY - NetQty > 0 ? FQTY - NetQty : 0;
                oldUnitId = Convert.ToInt64(dent["UnitID_Id"]);
                // A row in a unit other than the BOM unit needs its own converter from that unit
                // to the base unit.
                if (oldUnitId != MaterialProduceUnit)
                {
                    tempRtage = UnitsApplyGoodsServiceHelper.getUnitConvert(ctx, newMaterialId, oldUnitId, MaterialBaseUnit);
                }
                else
                {
                    tempRtage = defaultRtage;
                }
                // The gross, net and loss quantities are converted into base-unit quantities with
                // the chosen converter.
                BaseQty = tempRtage.ConvertQty(FQTY, "");
                BaseNetQty = tempRtage.ConvertQty(NetQty, "");
                BaseLossQty = tempRtage.ConvertQty(paucity, "");

                // Stamps the card as modified by the current user; the date is formatted into a
                // quoted literal with DateTime's default string form.
                sql += string.Format(@" UPDATE  POS_FoodMaterialDef SET FMODIFIERID = {0}, FMODIFYDATE = '{1}' WHERE FID = {2} ;", ctx.UserId, Kingdee.BOS.ServiceHelper.TimeServiceHelper.GetSystemDateTime(ctx), oldFoodFid);
                // Puts the new material into the row and keeps the row's own unit. It refreshes
                // the base unit, the quantities and the reference cost, and GetPrice runs one
                // query per row for the cost.
                sql += string.Format(@" UPDATE  t_TALNOVEL_MaterialList 
                SET FMATERIALID = {0}, FUNITID = {1}, FBASEUNITID = {2} ,FQTY = {3},FRATE = {4},FNETQTY = {5},FLossQty = {6},FUNITWOOLQTY = {7},FUNITNETQTY = {8},FBASELOSSQTY = {9},FBASEREFCOST = {10} 
                WHERE FEntryID = {11} ;", newMaterialId, oldUnitId, MaterialBaseUnit, FQTY, Rate, NetQty, paucity, BaseQty, BaseNetQty, BaseLossQty, GetPrice(ctx, newMaterialId, oldUnitId), newProductId);
            }
            // All updates run together only after every row has been built, so an exception in the
            // loop leaves the database unchanged.
            DBUtils.Execute(ctx, sql);
            //检测数据 真正保存数据库
            FormMetadata dynamicFormMetaData = MetaDataServiceHelper.Load(ctx, "DE_TALNOVEL_FoodMaterialList", true) as FormMetadata;
            {
                // Each affected card is reloaded once, even if several of its rows changed, and
                // saved through the form.
                string[] FID = dycol.Select(s => { return ((Object)s["FidText"]).ToString(); }).Distinct().ToArray();
                DynamicObject[] dyObjArrayOld = BusinessDataServiceHelper.Load(ctx, FID, dynamicFormMetaData.BusinessInfo.GetDynamicObjectType());
                BusinessDataServiceHelper.Save(ctx, dynamicFormMetaData.BusinessInfo, dyObjArrayOld, null, "Save");
            }
        }

        /// <summary>
        /// 保存为新版食品成本卡
        /// </summary>
        public void saveAsNewVersion(Context ctx, DynamicObjectCollection dycol, DynamicObject dMaterialID)
        {
            decimal FQTY, NetQty, NUMBER;
            string sql = "";
            // The current user becomes creator, modifier and approver of every new card.
            long MasterId = ctx.UserId;
            // New cards are created in and used by the current organization, whatever organization
            // the source cards belong to.
            long UserOrgId = Convert.ToInt64(ctx.CurrentOrganizationInfo.ID);
            DateTime now = TimeServiceHelper.GetSystemDateTime(ctx);
            //1.得到原材料主产品小数位数，和基本单位小数位数
            long newProductId = Convert.ToInt64(dMaterialID["id"]);
            long MaterialProduceUnit = Convert.ToInt64((dMaterialID["MaterialProduce"] as DynamicObjectCollection)[0]["BOMUnitId_id"]);
            long MaterialBaseUnit = Convert.ToInt64((dMaterialID["MaterialBase"] as DynamicObjectCollection)[0]["BaseUnitId_id"]);
            // Converter from the new material's BOM unit to its base unit, reused for replaced
            // rows already in the BOM unit.
            UnitConvert defaultRtage = UnitsApplyGoodsServiceHelper.getUnitConvert(ctx, newProductId, MaterialProduceUnit, MaterialBaseUnit);
            long oldUnitId = MaterialProduceUnit;
            UnitConvert tempRtage = defaultRtage;

            //2.得到成本卡单据信息
            
            var dynamicFormMetaData = MetaDataServiceHelper.Load(ctx, "DE_TALNOVEL_FoodMaterialList", true) as FormMetadata;
            var businessInfo = dynamicFormMetaData.BusinessInfo;

            //3.原始单据有多少食品id就新增多少单据
            var lsOldFoodFid = dycol.Select(s => { return Convert.ToInt64(s["FidText"]); }).Distinct().ToList();
            DynamicObject[] dyObjArrayOld = new DynamicObject[lsOldFoodFid.Count];

            for (int i = 0; i < lsOldFoodFid.Count; i++)
            {
                var oldFoodFid = lsOldFoodFid[i];
                // Rows of dycol belonging to this source card; the query is deferred, so it is
                // filtered again each time it is enumerated.
                var pWhere = dycol.Where(s => { return Convert.ToInt64(s["FidText"]) == oldFoodFid; });
                // The first row gives the food of the new card and is the starting value for the
                // matched replacement row.
                var dt最小食品单位 = pWhere.FirstOrDefault();
                var newFoodFid = Convert.ToInt64(dt最小食品单位["FoodId_id"]);
                // Loads the source card's header fields, its name in the user's locale and all of
                // its material rows, one result row per material row.
                sql = string.Format(@"  SELECT PFM.FGROUP,PFM.KINDNO,PFML.fname,TDML.FEntryID,TDML.FSEQ,FPARENTROWID,FROWID,FEntryRowId,FREPLACEGROUP,FMATERIALID,FROWEXPANDTYPE,FRESDEPTID,FENTRYROWID,FMATERIALTYPE,
                FUNITID,FQTY,FRATE,FNETQTY,FLOSSQTY,FBASEREFCOST,FBOMID,FOODID,FDELIVERORG,FDELIVERDEPT,FBASEUNITID,FUNITWOOLQTY,FUNITNETQTY,FBASELOSSQTY,FREPLACEPOLICY,FREPLACETYPE,
                FREPLACEPRIORITY,FISKEYITEM,FEFFECTDATE,FAUXPROPID,FEXPIREDATE
                FROM POS_FoodMaterialDef PFM 
                INNER JOIN  POS_FoodMaterialDef_L PFML ON PFM.Fid = PFML.Fid AND PFML.FLOCALEID = {1}
                INNER JOIN  t_TALNOVEL_MaterialList TDML ON PFM.Fid = TDML.Fid 
                WHERE PFM.fid = {0}", oldFoodFid, ctx.UserLocale.LCID.ToString());
                DynamicObjectCollection dy数据表 = DBUtils.ExecuteDynamicObject(ctx, sql);

                //4.1部分表头信息
                DynamicObject newFoodDy = new DynamicObject(businessInfo.GetDynamicObjectType());
                // The new card's material rows are added to this collection.
                DynamicObjectCollection dyEntity = newFoodDy["TALNOVEL_MaterialList"] as DynamicObjectCollection;
                // Created directly as status "C" and forbid status "A", the same values the
                // organization filter in Allotevalid requires.
                newFoodDy["DocumentStatus"] = "C";
                newFoodDy["ForbidStatus"] = "A";
                newFoodDy["CreateOrgId_ID"] = UserOrgId;
                newFoodDy["UseOrgId_ID"] = UserOrgId;
                newFoodDy["CREATORID_ID"] = MasterId;
                newFoodDy["MODIFIERID_ID"] = MasterId;
                newFoodDy["APPROVERID_ID"] = MasterId;
                newFoodDy["CREATEDATE"] = now;
                newFoodDy["ModifyDate"] = now;
                newFoodDy["ApproveDate"] = now;
                newFoodDy["FBase_id"] = "578c3e50584d3c";
                newFoodDy["FFoodId_id"] = newFoodFid;
                // Food kind, group and name are header values, so the first result row is enough.
                newFoodDy["FFoodKind_id"] = (dy数据表 as DynamicObjectCollection)[0]["KINDNO"];
                newFoodDy["FGROUP_id"] = (dy数据表 as DynamicObjectCollection)[0]["FGROUP"];
                newFoodDy["Name"] = (dy数据表 as DynamicObjectCollection)[0]["fname"];

                //4.2明细
                List<long> lsMaterial = pWhere.Select(s => { return Convert.ToInt64(s["MaterialFidText"]); }).ToList();
                DynamicObject dtTalnovelMaterialList = dt最小食品单位;
                foreach (DynamicObject dent in (dy数据表 as DynamicObjectCollection))
                {
                    DynamicObject newEntryRow = new DynamicObject(dyEntity.DynamicCollectionItemPropertyType);

                    //判断是否替换物料
                    if (lsMaterial.Contains(Convert.ToInt64(dent["FEntryID"])))
                    {
                        // Finds the dycol row for this entry to read its quantities and unit. A
                        // match is certain because lsMaterial came from the same rows.
                        foreach (DynamicObject dt食品物料 in pWhere)
                        {
                            if (Convert.ToInt64(dt食品物料["MaterialFidText"]) == Convert.ToInt64(dent["FEntryID"]))
                            {
                                dtTalnovelMaterialList = dt食品物料;
                                break;
                            }
                        }
                        FQTY = Convert.ToDecimal(dtTalnovelMaterialList["QTY"]);
                        NetQty = Convert.ToDecimal(dtTalnovelMaterialList["NETQTY"]);
                        // Loss here is gross minus net without a floor, unlike updateOldVersion;
                        // for example, QTY 8 and NETQTY 10 give -2.
                        NUMBER = FQTY - NetQty;
                        oldUnitId = Convert.ToInt64(dtTalnovelMaterialList["UnitID_Id"]);
                        newEntryRow["MATERIALID_id"] = newProductId;
                        newEntryRow["UNITID_id"] = oldUnitId;
                        newEntryRow["QTY"] = FQTY;
                        newEntryRow["RATE"] = Convert.ToDecimal(dtTalnovelMaterialList["RATE"]);
                        newEntryRow["NETQTY"] = NetQty;
                        newEntryRow["LOSSQTY"] = NUMBER;
                        newEntryRow["BASEUNITID_id"] = MaterialBaseUnit;
                        // Same converter choice as updateOldVersion: the cached BOM converter, or
                        // a new one for the row's own unit.
                        if (oldUnitId != MaterialProduceUnit)
                        {
                            tempRtage = UnitsApplyGoodsServiceHelper.getUnitConvert(ctx, newProductId, oldUnitId, MaterialBaseUnit);
                        }
                        else
                        {
                            tempRtage = defaultRtage;
                        }
                        // Base-unit gross, net and loss quantities for the replaced row, plus its
                        // reference cost from GetPrice in the row's unit.
                        newEntryRow["UNITWOOLQTY"] = tempRtage.ConvertQty(FQTY, "");
                        newEntryRow["UNITNETQTY"] = tempRtage.ConvertQty(NetQty, "");
                        newEntryRow["BASELOSSQTY"] = tempRtage.ConvertQty(NUMBER, "");
                        newEntryRow["BASEREFCOST"] = GetPrice(ctx, newProductId, oldUnitId);
                    }
                    else
                    {
                        // Unreplaced rows keep the material, units, quantities and cost stored on
                        // the source card.
                        newEntryRow["MATERIALID_id"] =dent["FMATERIALID"];
                        newEntryRow["UNITID_id"] = dent["FUNITID"];
                        newEntryRow["QTY"] = dent["FQTY"];
                        newEntryRow["RATE"] = dent["FRATE"];
                        newEntryRow["NETQTY"] = dent["FNETQTY"];
                        newEntryRow["LOSSQTY"] = dent["FLOSSQTY"];
                        newEntryRow["BASEREFCOST"] = dent["FBASEREFCOST"];
                        newEntryRow["BASEUNITID_id"] = dent["FBASEUNITID"];
                        newEntryRow["UNITWOOLQTY"] =dent["FUNITWOOLQTY"];
                        newEntryRow["UNITNETQTY"] =dent["FUNITNETQTY"];
                        newEntryRow["BASELOSSQTY"] =dent["FBASELOSSQTY"];
                    }
                    // Structure, replacement settings, delivery fields, dates and row ids are
                    // copied from the source row for every row, replaced or not.
                    newEntryRow["SEQ"] =dent["FSEQ"];
                    newEntryRow["PARENTROWID"] =dent["FPARENTROWID"];
                    newEntryRow["ROWID"] =dent["FROWID"];
                    newEntryRow["REPLACEGROUP"] =dent["FREPLACEGROUP"];
                    newEntryRow["ROWEXPANDTYPE"] =dent["FROWEXPANDTYPE"];
                    newEntryRow["RESDEPTID_id"] =dent["FRESDEPTID"];
                    newEntryRow["ENTRYROWID"] =dent["FENTRYROWID"];
                    newEntryRow["MATERIALTYPE"] =dent["FMATERIALTYPE"];
                    newEntryRow["BOMID_id"] = dent["FBOMID"];
                    newEntryRow["refFOODID_id"] =dent["FOODID"];
                    newEntryRow["DELIVERORG_id"] =dent["FDELIVERORG"];
                    newEntryRow["DELIVERDEPT_id"] =dent["FDELIVERDEPT"];
                    newEntryRow["REPLACEPOLICY"] =dent["FREPLACEPOLICY"];
                    newEntryRow["REPLACETYPE"] =dent["FREPLACETYPE"];
                    newEntryRow["REPLACEPRIORITY"] =dent["FREPLACEPRIORITY"];
                    // The key item flag is converted to Int16 for the entry field, and the effect
                    // and expiry dates are cast to DateTime.
                    newEntryRow["ISKEYITEM"] = Convert.ToInt16(dent["FISKEYITEM"]);
                    newEntryRow["EFFECTDATE"] =(DateTime)dent["FEFFECTDATE"];
                    newEntryRow["AUXPROPID_id"] =dent["FAUXPROPID"];
                    newEntryRow["EXPIREDATE"] =(DateTime)dent["FEXPIREDATE"];
                    newEntryRow["EntryRowId"] = dent["FEntryRowId"];
                    dyEntity.Add(newEntryRow);
                }
                // The new card takes slot i, matching the order of lsOldFoodFid.
                dyObjArrayOld[i] = newFoodDy;
            }
            // All new cards are saved in a single Save call; the source cards are left unchanged.
            BusinessDataServiceHelper.Save(ctx, businessInfo, dyObjArrayOld, "Save");
        }
    }
}
