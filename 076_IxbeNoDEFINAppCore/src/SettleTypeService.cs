/*
 * Publishes selected settlement types to an O2O service. PostBlncDataToO2O first loads rows with
 * GetBlncData, then maps them with GetSettleType into a single "shopPayment" payload. It sends
 * that payload through SyncO2OManager and reports the outcome by its return value and the msg
 * argument. The query pairs every selected settlement type with every organization, so the payload
 * carries one entry per type and organization, each with a computed status. Nothing is cached
 * between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.O2O;
using IxbeNo.DE.FIN.Contracts;

namespace IxbeNo.DE.FIN.App.Core
{
    public class SettleTypeService : ISettleTypeService
    {
        /// <summary>
        /// 获取结算方式表所有根节点的数据及子节点相应的结算方式数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetBlncData(Context ctx, int[] selectIds)
        {
            // 实现获取结算方式表所有根节点的数据及子节点相应的结算方式数据。
            var strSql = string.Format(
                        @"/*dialect*/ 
SELECT TB.FID,TB.FNUMBER BLNCID, TB.FNAME BLNCNAME, TB.BLNCKIND BLNCKIND, TB.BLNCKINDNAME, TB.BLNCTYPEINDEX DISPLAYORDER, TB.FORGID, TB.FCREATEDATE, TB.FMODIFYDATE,TB.FISDEFPAYMODE,TB.FISPOSDEFSETTLEMODE,
CASE WHEN TB.FFORBIDSTATUS = 'A'
     THEN CASE WHEN TB.FDISPLAYRULE = 1
			   THEN CASE WHEN AE.FENTRYID IS NULL THEN 0
               ELSE 1
               END
ELSE CASE WHEN AE.FENTRYID IS NOT NULL THEN 0
                                 ELSE 1
                            END
     END
ELSE 1 END AS BLNCSTATUS
FROM
(
	SELECT TB.FID, TB.FNUMBER, TB.FNAME, TB.BLNCKIND, TB.BLNCKINDNAME, TB.BLNCTYPEINDEX, TB.FFORBIDSTATUS, TB.FDISPLAYRULE, TB.FCREATEDATE, TB.FMODIFYDATE,TB.FISDEFPAYMODE,TB.FISPOSDEFSETTLEMODE,org.FORGID FROM        
	(        
		SELECT A.FID, A.FNUMBER, al.FNAME, b.BLNCKIND, b.BLNCKINDNAME, a.BLNCTYPEINDEX, a.FFORBIDSTATUS, a.FDISPLAYRULE, a.FCREATEDATE, a.FMODIFYDATE,a.FISDEFPAYMODE,a.FISPOSDEFSETTLEMODE FROM 
		(SELECT FID, FNUMBER, BLNCTYPEINDEX, FFORBIDSTATUS, FDISPLAYRULE, FCREATEDATE, FMODIFYDATE, FSETTLECATEGORY,FISDEFPAYMODE,FISPOSDEFSETTLEMODE FROM T_BD_SETTLETYPE WHERE FID IN({1})) a
		INNER JOIN T_BD_SETTLETYPE_l al ON a.FID = al.FID AND al.FLOCALEID = {0}
		INNER JOIN 
		(
			SELECT DISTINCT
					CAST(a.FValue AS TINYINT) BlncKind ,
					al.FCaption BlncKindName 			       
			FROM    T_META_FORMENUMITEM a
					INNER JOIN T_META_FORMENUMITEM_l al ON a.FEnumID = al.FEnumID
			WHERE   a.FID = '8c4ceb92-08d3-47d5-8f04-0e20df4fc769'
					AND a.FENUMID <> '4b05929a-cbe2-4295-a8c5-5ff22dfae491'
					AND al.FLOCALEID = 2052
		)b on a.FSETTLECATEGORY = b.BlncKind
	)TB, T_ORG_ORGANIZATIONS org 
)TB
LEFT JOIN T_BD_SETTLETYPEDISPLAY AE ON AE.FID = TB.FID AND AE.FOrgID = TB.FORGID 
            ", ctx.UserLocale.LCID, string.Join(",", selectIds));

            // The SQL fills {0} with the user's locale for names and {1} with the comma-joined
            // IDs, so ids {3,7} give IN(3,7). The cross join with T_ORG_ORGANIZATIONS repeats each
            // type for every organization. BLNCSTATUS is 1 when the type's forbid status is not
            // 'A'. Otherwise, with display rule 1, it is 0 when the organization has no display
            // row and 1 when it has one. With any other rule it is 0 when a row exists and 1 when
            // none does.
            return DBUtils.ExecuteDynamicObject(ctx, strSql);
        }
        /// <summary>
        /// 结算方式数据发布至O2O
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="selectIds">需发布的结算方式Id</param>
        /// <param name="msg">发布结果信息</param>
        /// <returns>是否发布成功</returns>
        public bool PostBlncDataToO2O(Context ctx, int[] selectIds, ref string msg)
        {
            DynamicObjectCollection dataObjs = GetBlncData(ctx, selectIds);
            // No rows to publish means no call to the service; the caller gets false with an
            // explanatory msg.
            if (dataObjs == null || dataObjs.Count == 0)
            {
                // 没有数据需要发布，直接返回
                msg = "不存在需发布到O2O的结算方式！";
                return false;
            }
            
            SettleType postDataObj = GetSettleType(ctx, dataObjs);
            SyncO2OManager manager = new SyncO2OManager(ctx);
            SettleTypeResult result = manager.PostSettleType(postDataObj);
            // Success requires the error text to equal "ok" exactly; msg is left untouched in that
            // case.
            if (result.error == "ok")
            {
                return true;
            }
            else
            {
                // Any other result puts both the returned error code and its description into msg.
                msg = string.Format("错误编码：{0}，错误描述：{1}。", result.error, result.description);
                return false;
            }
        }

        /// <summary>
        /// 方法：把需发布至O2O的动态对象集合转换为特定数据类型
        /// </summary>
        /// <param name="dataObjs">结算方式的动态对象集合</param>
        /// <returns></returns>
        private SettleType GetSettleType(Context ctx, DynamicObjectCollection dataObjs)
        {
            SettleType postDataObj = new SettleType();
            // Every payload built here carries this one data type tag, whatever rows it holds.
            postDataObj.data_type = "shopPayment";
            List<SettleTypeInfo> dataList = new List<SettleTypeInfo>();
            SettleTypeInfo datainfo;
            foreach (DynamicObject dataObj in dataObjs)
            {
                datainfo = new SettleTypeInfo();
                // The organization ID from the cross join is used as the shop number.
                datainfo.shopNumber = dataObj["FORGID"].ToString();
                // The record ID and the settlement number are sent as separate fields, the ID as
                // cloudPaymentId and the number as cloudBlncId.
                datainfo.cloudPaymentId = dataObj["FID"].ToString();
                datainfo.cloudBlncId = dataObj["BLNCID"].ToString();
                datainfo.cloudBlncName = dataObj["BLNCNAME"].ToString();
                datainfo.cloudBlncType = dataObj["BLNCKIND"].ToString();
                datainfo.cloudBlncTypeName = dataObj["BLNCKINDNAME"].ToString();

                datainfo.displayOrder = dataObj["DISPLAYORDER"].ToString();
                // Default flags whose text is empty or whitespace are sent as "0"; any other value
                // passes through as its text.
                datainfo.isDefault = string.IsNullOrWhiteSpace(dataObj["FISDEFPAYMODE"].ToString()) ? "0" : dataObj["FISDEFPAYMODE"].ToString();  
                datainfo.isPOSDefSetTleMode = string.IsNullOrWhiteSpace(dataObj["FISPOSDEFSETTLEMODE"].ToString()) ? "0" : dataObj["FISPOSDEFSETTLEMODE"].ToString(); 
                // The status is the 0 or 1 computed in the query from forbid status, display rule
                // and display rows.
                datainfo.status = dataObj["BLNCSTATUS"].ToString();
                dataList.Add(datainfo);
            }
            // Entries keep the query's row order, one per type and organization pair.
            postDataObj.data_info = dataList;
            return postDataObj;
        }
    }
}
