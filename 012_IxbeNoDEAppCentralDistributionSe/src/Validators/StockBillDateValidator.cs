/*
 * Rejects stock bills dated before the stock start date, or on or before the last stock close
 * date, of their stock organisation and, where the owner is another stock organisation, of that
 * owner. Validate first gathers org and owner ids across all entities through GetOrgIds. It then
 * loads organisation functions, close dates and StockStartDate profiles in three batch calls, and
 * checks each entity against those results. Field metadata comes from NeedFields, which must be
 * filled before Validate runs. GetBillStockOrgAndOwner decides whether each field is read from the
 * validated entity or its parent, and GetMaxDate picks which of the four dates governs the check.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.SCM.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    /// <summary>
    /// 库存单据日期检查。一些采购、销售暂估,采购销售一体化等单据提交时，日期必须大于组织启用日期、货主启用日期、组织最后关账日期、货主最后关账日期
    /// 注：暂时：上层业务系统不能更新库存日期，只是在提交时 先校验下
    /// </summary>
    public class StockBillDateValidator : AbstractValidator
    {
        /// <summary>
        /// 验证字段
        /// </summary>
        private const string needFieldKeys = "FStockOrgId,FDate,FOwnerIdHead,FBillNo,FOwnerTypeIdHead,FOwnerId";
        /// <summary>
        /// 验证日期字段
        /// </summary>
        private const string keyFieldKey = "FDate";

        /// <summary>
        /// Maps keys such as FBillNo, FDate, FStockOrgId, FOwnerIdHead and FOwnerTypeIdHead to
        /// their metadata fields; every use indexes it directly, so a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Field> needFields;

        public Dictionary<string, Field> NeedFields
        {
            get { return needFields; }
            set { needFields = value; }
        }

        /// <summary>
        /// 业务对象中所属实现类的元数据字段
        /// </summary>
        public static IEnumerable<string> NeedfieldKeys { get { return needFieldKeys.Split(','); } }

        /// <summary>
        /// 所属实现类的元数据中没有获取所需字段时的错误提示
        /// </summary>
        public static string NoFetchFieldErrInfo { get { return ResManager.LoadKDString("库存单据必须包含库存组织(FStockOrgId)、日期(FDate)、单据头货主(FOwnerIdHead)、单据编号(FBillNo)、货主(FOwnerId)等字段", "016009000000912", SubSystemType.SCM); } }

        /// <summary>
        /// 关健字段
        /// </summary>
        public static string KeyFieldKey { get { return keyFieldKey; } }

        /// <summary>
        /// Each entity adds at most one error, because every error path ends that entity's
        /// iteration.
        /// </summary>
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            string fBillNo = "";
            long orgId = 0;
            long ownerId = 0;
            string ownerType = "";
            // These ids drive all three batch lookups below; owner ids are included only for
            // organisation owners.
            List<long> orgids = this.GetOrgIds(dataEntities);

            List<SelectorItemInfo> selectorItemInfos = new List<SelectorItemInfo>();
            // FORGFUNCTIONS is the comma-separated list that IsStockOrgId scans, and FORGID is
            // matched against owner ids.
            selectorItemInfos.Add(new SelectorItemInfo(string.Format(@"FORGFUNCTIONS"))); //当前使用组织|23|
            selectorItemInfos.Add(new SelectorItemInfo(string.Format(@"FORGID"))); //组织内码|TEXT|
            selectorItemInfos.Add(new SelectorItemInfo(string.Format(@"FNUMBER"))); //编码|TEXT|

            // With no ids, the filter becomes FORGID IN (0), so the IN list is never empty.
            QueryBuilderParemeter para = new QueryBuilderParemeter()
            {
                FormId = "ORG_Organizations",
                SelectItems = selectorItemInfos,
                FilterClauseWihtKey = string.Format(@"FORGID IN ({0})", string.Join<long>(",", orgids.Count > 0 ? orgids : new List<long> { 0 }))
            };
            IQueryService queryService = Kingdee.BOS.App.ServiceHelper.GetService<IQueryService>();
            DynamicObjectCollection orgSet = queryService.GetDynamicObjectCollection(this.Context, para);

            ICommonService commonService = IxbeNo.SCM.Contracts.ServiceFactory.GetCommonService(ctx);
            // Close dates come back as id/date pairs. An id with no pair yields a default pair
            // whose date is not above MinSystemDateTime, so that close date stays at the minimum.
            IEnumerable<KeyValuePair<long, DateTime>> dicOrgStkCloseDate = commonService.GetStkCloseDateByOrgId(ctx, orgids);
            // Start dates are keyed by the organisation id as a string and read below with
            // TryGetValue.
            Dictionary<string, object> profiles = commonService.GetSystemProfileBatch(ctx, orgids.ToArray(), "STK_StockParameter", "StockStartDate");

            foreach (var dateEntity in dataEntities)
            {
                fBillNo = dateEntity.DataEntity[this.needFields["FBillNo"].PropertyName] == null ? "" : dateEntity.DataEntity[this.needFields["FBillNo"].PropertyName].ToString();
                // The bill date is converted from the system time zone to the current user's
                // before it is compared or shown.
                DateTime billDate = base.Context.SystemTimeZone.ConvertTime(Convert.ToDateTime(dateEntity[this.needFields[keyFieldKey].PropertyName]), base.Context.CurrentUserTimeZone);
                // All three ref variables are assigned on every call, so no value carries over
                // from the previous bill.
                this.GetBillStockOrgAndOwner(ref orgId, ref ownerId, ref ownerType, dateEntity);
                // A bill whose ids are both 0 or below has no organisation and owner, and is
                // skipped.
                if (orgId <= 0 && ownerId <= 0) // 没有库存组织和货主，可能是库存系统从底
                {
                    continue;
                }

                // All four dates start at the minimum, so an unset date only becomes the maximum
                // if every date is unset.
                DateTime orgStkCloseDate = KDTimeZone.MinSystemDateTime;
                DateTime ownerStkCloseDate = KDTimeZone.MinSystemDateTime;
                DateTime orgStkBeginDate = KDTimeZone.MinSystemDateTime;    // 默认为库存备份日期（库存系统未启动/已启动未升级）
                DateTime ownerStkBeginDate = KDTimeZone.MinSystemDateTime;    // 默认为库存备份日期（库存系统未启动/已启动未升级）

                var orgDic = dicOrgStkCloseDate.FirstOrDefault(p => p.Key == orgId);
                if (orgDic.Value > KDTimeZone.MinSystemDateTime)
                {
                    orgStkCloseDate = orgDic.Value;
                }

                object orgbeginDate;
                // A missing key leaves orgbeginDate null, and the start date stays at the minimum.
                profiles.TryGetValue(orgId.ToString(), out orgbeginDate);

                if (orgbeginDate != null && !string.IsNullOrWhiteSpace(orgbeginDate.ToString()))
                {
                    orgStkBeginDate = Convert.ToDateTime(orgbeginDate);
                }

                // A stock organisation without a start date fails the bill outright, and no
                // further date check runs for it.
                if (orgStkBeginDate == KDTimeZone.MinSystemDateTime) // 为空表示库存组织未设置启用日期
                {
                    #region 库存组织未设置启用日期
                    ValidationErrorInfo error = new ValidationErrorInfo(string.Empty, dateEntity.DataEntity["Id"].ToString(), dateEntity.DataEntityIndex, 0, "StockBillTemplate000", string.Format(ResManager.LoadKDString("库存组织还未设置启用日期", "016009000000913", SubSystemType.SCM), fBillNo, billDate.ToShortDateString(), orgStkCloseDate.ToShortDateString()), "", ErrorLevel.Error);
                    validateContext.AddError(dateEntity.DataEntity, error);
                    continue;
                    #endregion
                }

                // Until an owner is resolved below, the owner dates copy the organisation's, so
                // they add nothing new to the maximum.
                ownerStkCloseDate = orgStkCloseDate;
                ownerStkBeginDate = orgStkBeginDate;

                // 检查货主
                if (ownerType == "BD_OwnerOrg" && orgId != ownerId)
                {
                    // 1. 先检查是否是库存组织，不是则忽略货主信息
                    // 2. 检查货主是否是库存组织启用，未启用则忽略货主信息
                    var dy = orgSet.FirstOrDefault(p => Convert.ToInt64(p["FORGID"]) == ownerId && IsStockOrgId(p));
                    // The owner's own dates are used only when its type is BD_OwnerOrg, it differs
                    // from the stock organisation, and its FORGFUNCTIONS show the stock function.
                    if (dy != null)//是库存组织
                    {
                        var ownerDic = dicOrgStkCloseDate.FirstOrDefault(p => p.Key == ownerId);
                        if (ownerDic.Value > KDTimeZone.MinSystemDateTime)
                        {
                            ownerStkCloseDate = ownerDic.Value;
                        }

                        object ownerbeginDate;
                        profiles.TryGetValue(ownerId.ToString(), out ownerbeginDate);

                        if (ownerbeginDate != null && !string.IsNullOrWhiteSpace(ownerbeginDate.ToString()))
                        {
                            ownerStkBeginDate = Convert.ToDateTime(ownerbeginDate);
                        }

                        // An owner that is a stock organisation but has no start date fails the
                        // bill, just like the organisation case above.
                        if (ownerStkBeginDate == KDTimeZone.MinSystemDateTime) 
                        {
                            ValidationErrorInfo error = new ValidationErrorInfo(string.Empty, dateEntity.DataEntity["Id"].ToString(), dateEntity.DataEntityIndex, 0, "StockBillTemplate001", string.Format(ResManager.LoadKDString("货主组织还未设置启用日期", "016009000000914", SubSystemType.SCM), fBillNo, billDate.ToShortDateString(), ownerStkCloseDate.ToShortDateString()), "", ErrorLevel.Error);
                            validateContext.AddError(dateEntity.DataEntity, error);
                            continue;
                        }   
                        
                    }
                    else
                    {
                        // An owner that is not a stock organisation is dropped. Setting ownerId to
                        // 0 keeps its label out of chkName, and its minimum dates cannot win the
                        // maximum unless all dates are minimal.
                        ownerId = 0;
                        ownerStkCloseDate = KDTimeZone.MinSystemDateTime;
                        ownerStkBeginDate = KDTimeZone.MinSystemDateTime;
                    }
                }

                int startEndIndex = 0;
                DateTime[] dates = {orgStkBeginDate, ownerStkBeginDate, orgStkCloseDate, ownerStkCloseDate};
                // The index says which date is latest, in the array's order: 0 and 1 are start
                // dates, 2 and 3 are close dates.
                DateTime maxDate = this.GetMaxDate(dates, out startEndIndex);
                bool hasEror = false;
                string errorText = string.Empty;

                string chkName = "";
                // The owner labels are set only while an owner remains; otherwise chkName stays
                // empty.
                switch (startEndIndex)
                {
                    case 0:
                        chkName = ResManager.LoadKDString("库存组织启用日期", "016009000000915", SubSystemType.SCM); break;
                    case 1:
                        if (ownerId > 0)
                            chkName = ResManager.LoadKDString("货主启用日期", "016009000000916", SubSystemType.SCM);
                        break;
                    case 2:
                        chkName = ResManager.LoadKDString("库存组织最后关账日期", "016009000000917", SubSystemType.SCM); break;
                    case 3:
                        if (ownerId > 0)
                            chkName = ResManager.LoadKDString("货主最后关账日期", "016009000000918", SubSystemType.SCM);
                        break;
                }

                hasEror = false;
                errorText = string.Empty;
                // A start date allows the bill to fall on that day, while a close date requires a
                // later day. For example, with an org start on day 1 and a close on day 31, the
                // close date is the maximum, so a bill on day 31 fails and one on day 32 passes.
                if (startEndIndex == 0 || startEndIndex == 1) // 启用日期检查
                {
                    hasEror = billDate < maxDate;
                    errorText = ResManager.LoadKDString("单据{0}日期{1}必须大于或等于{2}{3}", "016009000000919", SubSystemType.SCM);
                }
                else if (startEndIndex == 2 || startEndIndex == 3) // 关账/备份日期检查
                {
                    hasEror = billDate <= maxDate;
                    errorText = ResManager.LoadKDString("单据{0}日期{1}必须大于{2}{3}", "016009000000920", SubSystemType.SCM);
                }

                if (hasEror)
                {
                    // The message fills in the bill number, the bill date, the label of the
                    // deciding date and that date.
                    ValidationErrorInfo error = new ValidationErrorInfo(string.Empty, dateEntity.DataEntity["Id"].ToString(), dateEntity.DataEntityIndex, 0, "StockBillTemplate002", string.Format(errorText, fBillNo, billDate.ToShortDateString(), chkName, maxDate.ToShortDateString()), "", ErrorLevel.Error);
                    validateContext.AddError(dateEntity.DataEntity, error);
                }
            }
        }
        /// <summary>
        /// Returns the latest date and, through index, its position in the array; the list is
        /// sorted in descending order of date, so its first item is the maximum. The array must not
        /// be empty.
        /// </summary>
        private DateTime GetMaxDate(DateTime[] dates, out int index)
        {
            List<KeyValuePair<DateTime, int>> list = new List<KeyValuePair<DateTime, int>>();
            int i = 0;
            foreach (var item in dates)
            {
                list.Add(new KeyValuePair<DateTime, int>(item, i));
                i++;
            }

            list.Sort((a, b) => b.Key.CompareTo(a.Key));
            index = list[0].Value;
            return list[0].Key;
        }
        /// <summary>
        /// Collects distinct positive stock organisation ids across all entities, in first-seen
        /// order. For bills whose owner type is BD_OwnerOrg, it also adds distinct positive owner
        /// ids.
        /// </summary>
        private List<long> GetOrgIds(ExtendedDataEntity[] dataEntities)
        {
            List<long> orgids = new List<long>();
            long orgId = 0;
            long ownerId = 0;
            string ownerType = "";
            foreach (var dateEntity in dataEntities)
            {
                this.GetBillStockOrgAndOwner(ref orgId, ref ownerId, ref ownerType, dateEntity);
                if (orgId > 0 && !orgids.Contains(orgId))
                {
                    orgids.Add(orgId);
                }
                if (ownerType.Equals("BD_OwnerOrg") && ownerId > 0 && !orgids.Contains(ownerId))
                {
                    orgids.Add(ownerId);
                }
            }
            return orgids;
        }

        /// <summary>
        /// For the stock org, the owner and the owner type, the value is read from the validated
        /// entity when its field sits in the same entity as FDate, and from the entity's parent
        /// otherwise. The "_Id" suffix reads a base-data field's stored id, and Convert.ToInt64
        /// turns a null into 0.
        /// </summary>
        private void GetBillStockOrgAndOwner(ref long orgId, ref long ownerId, ref string ownerType, ExtendedDataEntity obj)
        {
            // 库存组织
            if (StringUtils.EqualsIgnoreCase(this.needFields["FStockOrgId"].EntityKey, this.needFields[keyFieldKey].EntityKey))
            {
                orgId = Convert.ToInt64(obj.DataEntity[this.needFields["FStockOrgId"].PropertyName + "_Id"]);
            }
            else
            {
                orgId = Convert.ToInt64(((DynamicObject)obj.DataEntity.Parent)[this.needFields["FStockOrgId"].PropertyName + "_Id"]);
            }

            // 货主
            if (StringUtils.EqualsIgnoreCase(this.needFields["FOwnerIdHead"].EntityKey, this.needFields[keyFieldKey].EntityKey))
            {
                ownerId = Convert.ToInt64(obj.DataEntity[this.needFields["FOwnerIdHead"].PropertyName + "_Id"]);
            }
            else
            {
                ownerId = Convert.ToInt64(((DynamicObject)obj.DataEntity.Parent)[this.needFields["FOwnerIdHead"].PropertyName + "_Id"]);
            }

            // 货主类型
            if (StringUtils.EqualsIgnoreCase(this.needFields["FOwnerTypeIdHead"].EntityKey, this.needFields[keyFieldKey].EntityKey))
            {
                ownerType = obj.DataEntity[this.needFields["FOwnerTypeIdHead"].PropertyName] == null ? "" : obj.DataEntity[this.needFields["FOwnerTypeIdHead"].PropertyName].ToString();
            }
            else
            {
                ownerType = ((DynamicObject)obj.DataEntity.Parent)[this.needFields["FOwnerTypeIdHead"].PropertyName] == null ? "" : ((DynamicObject)obj.DataEntity.Parent)[this.needFields["FOwnerTypeIdHead"].PropertyName].ToString();
            }
            // When both ids are negative, the owner type is read again from the parent, whichever
            // entity holds its field.
            if (orgId < 0 && ownerId < 0)
            {
                ownerType = ((DynamicObject)obj.DataEntity.Parent)[this.needFields["FOwnerTypeIdHead"].PropertyName] == null ? "" : ((DynamicObject)obj.DataEntity.Parent)[this.needFields["FOwnerTypeIdHead"].PropertyName].ToString();
            }
        }

        /// <summary>
        /// 是否为库存组织
        /// </summary>
        /// <param name="dyOrg">组织数据</param>
        /// <returns>是库存组织时为true</returns>
        private bool IsStockOrgId(DynamicObject dyOrg)
        {
            // A null organisation does not count as a stock organisation.
            if (dyOrg == null)
            {
                return false;
            }
            string functions = dyOrg["FORGFUNCTIONS"].ToString();
            // Each comma-separated item must equal "103" exactly, so a value such as "1030" does
            // not match.
            foreach (string item in functions.Split(','))
            {
                if (item == "103")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
