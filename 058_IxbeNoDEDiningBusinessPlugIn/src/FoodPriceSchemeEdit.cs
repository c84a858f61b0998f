/*
 * Supports a form that edits a food price scheme, with food rows in an entity and a sub-entity
 * listing package contents. Before saving, it groups food rows by food and passes each group of
 * more than one row to a mutex check on time name and room type name, which can cancel the save.
 * When a food is picked, it rebuilds the sub-entity from the package tables and fills the row's
 * default tax rate. When the rate or a price changes, FTaxBox decides whether the tax-inclusive
 * price yields the net price or the reverse. Clicking TBFORBID is refused while price scheme
 * calendars still use this scheme.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Core.PlugIn;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("食品价格方案表单插件")]
    public class FoodPriceSchemeEdit : AbstractBillPlugIn
    {
        #region 常量
        /// <summary>
        /// 查询税率
        /// </summary>
        private const string TAXRATESQL = "select A.FTAXRATE from T_BD_TAXRATE A Inner Join T_BD_TAXRATE_L L  ON A.FID = L.FID AND A.FID = @FID and L.FLocaleID=@LCID";
        #endregion

        /// <summary>
        /// 保存前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // Reads every row of the food entity.
            var entryItems = this.GetEntryItems("FEntity");

            // 按食品分组
            var lookup = entryItems.ToLookup(obj => obj["FoodId_Id"]);
            foreach (var itemGroup in lookup)
            {
                // A single row for a food needs no check. Only foods that appear in two or more
                // rows are tested.
                if (itemGroup.Count() > 1)
                {
                    // 第一个元素
                    var firstItem = itemGroup.FirstOrDefault()["FoodId"] as DynamicObject;

                    // The message names the food by the number and name taken from the group's
                    // first row.
                    if (firstItem != null)
                    {
                        // 消息提示
                        string message = string.Format(ResManager.LoadKDString("食品：{0} {1}", "016035000000006", SubSystemType.DE), firstItem["Number"], firstItem["Name"]);

                        // 检查互斥条件
                        e.Cancel = this.IsNullMutex(itemGroup, new List<string> { "FTimeName", "FRoomTypeName" }, message) || e.Cancel;
                    }
                }
            }

            // The base save runs after all groups are checked, with e.Cancel already set if any
            // group failed.
            base.BeforeSave(e);
        }

        /// <summary>
        /// F7选择事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            switch (e.FieldKey.ToUpper())
            {
                case "FFOODID":
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 字段值更新事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // This is read once, before the switch. True means the tax-inclusive price (NewPrice)
            // is the source and FPrice is derived. False means the reverse.
            bool TaxBox = (bool)this.View.Model.GetValue("FTaxBox");

            switch (e.Field.Key.ToUpper())
            {
                #region 食品改变后 显示套餐明细及税率
                case "FFOODID":

                    StringBuilder strPackageFoodDetailSql = new StringBuilder();

                    strPackageFoodDetailSql.Append(@"/*dialect*/
                            SELECT  pfd.FOODID AS FFoodId,
                                    pfd.FNUMBER AS FSetMealFoodNumber ,
                                    pfd.FRateDefault as FRateDefault,                                
                                    qty AS FQty,
                                    amt AS FAmount
                            FROM    POS_FOODCOMBINE pfc
		                            LEFT JOIN  dbo.POS_FOODDEF pfd ON pfd.FOODID = pfc.FOGNO 
                                    LEFT JOIN POS_FOODDEF_L pfdl ON pfd.FOODID = pfdl.FOODID
                                                                    AND pfdl.FLOCALEID = 2052
         
                            WHERE   pfc.FOODID IN ( @FoodId )
                            ");

                    // The new food id is passed as one string parameter, so the IN list matches
                    // just that food. An empty result leaves the sub-entity empty after the clear
                    // below.
                    DynamicObjectCollection foodPackageFoodDetails = DBUtils.ExecuteDynamicObject(base.Context, strPackageFoodDetailSql.ToString(), null, null, CommandType.Text, new SqlParam("@FoodId", KDDbType.String, Convert.ToString(e.NewValue)));
                    #region 清除套餐明细数据


                    int phCount = this.Model.GetEntryRowCount("FSubEntity");

                    // Rows are deleted from the highest index down, so each deletion leaves the
                    // indices of the rows still to be visited unchanged. Row 0 is deleted too, so
                    // the new rows below start at index 0.
                    for (int i = phCount - 1; i >= 0; i--)
                    {
                        this.Model.DeleteEntryRow("FSubEntity", i);
                    }

                    #endregion

                    #region 绑定套餐食品数到页面

                    foreach (var item in foodPackageFoodDetails)
                    {
                        // This is the position of the result row. Because the sub-entity was just
                        // emptied, it equals the index of the row that CreateNewEntryRow appends
                        // next.
                        int count = foodPackageFoodDetails.IndexOf(item);

                        // For example, with three package items, rows 0, 1 and 2 are appended and
                        // filled in order.
                        this.Model.CreateNewEntryRow("FSubEntity");

                        // 套餐明细-食品
                        this.Model.SetValue("FSetMealFoodNumber", item["FFoodId"], count);
                        // 金额
                        this.Model.SetValue("FAmount", item["FAmount"], count);
                    }

                    #endregion

                    #region 显示食品的默认税率
                    Kingdee.BOS.Core.Metadata.EntityElement.Entity entity = this.Model.BillBusinessInfo.GetEntity("FEntity");
                    // e.Row is the food entity row whose food changed, so the tax rate is written
                    // back to that same row.
                    DynamicObject billBillHeadExt = this.Model.GetEntityDataObject(entity, e.Row);

                    DynamicObject dySelectedFoodID = (DynamicObject)billBillHeadExt["FoodID"];
                    // When the food was cleared, the method leaves here after the sub-entity has
                    // been rebuilt. The tax rate keeps its old value and base.DataChanged is not
                    // called.
                    if (dySelectedFoodID == null)
                    {
                        return;
                    }
                    string cRateID = ((dySelectedFoodID["FRateDefault_Id"])).ToString();
                    DynamicObjectCollection ratePoint = GetTaxRateInfo(this.Context, cRateID);
                    // Only the first returned rate is used. If the rate has no name row in the
                    // user's locale, nothing is returned and FTaxRate stays unchanged.
                    if (ratePoint.Count() > 0)
                    {
                        decimal ratePointNumber = (decimal)ratePoint[0]["FTAXRATE"];
                        this.Model.SetValue("FTaxRate", ratePointNumber, e.Row);
                        this.View.UpdateView("FTaxRate", e.Row);
                    }
                    #endregion
                    break;
                #endregion
                #region 税率改变置后
                case "FTAXRATE":
                    {
                        // 现体显示界面对象
                        Kingdee.BOS.Core.Metadata.EntityElement.Entity foodEntity = this.Model.BillBusinessInfo.GetEntity("FEntity");
                        DynamicObject foodRow = this.Model.GetEntityDataObject(foodEntity, e.Row);

                        DynamicObject selectedFood = (DynamicObject)foodRow["FoodID"];

                        if (selectedFood == null)
                        {
                            return;
                        }
                        // The rate is a percent. For example, NewPrice 113 at rate 13 gives FPrice
                        // = 113 / (100 + 13) × 100 = 100.
                        if (TaxBox)
                        {
                            decimal FNewPrice = (decimal)foodRow["NewPrice"];
                            decimal BillHeadTaxRate = (decimal)foodRow["FTAXRATE"];
                            decimal FPrice = (FNewPrice / (new decimal(100) + BillHeadTaxRate)) * new decimal(100);
                            this.Model.SetValue("FPrice", FPrice, e.Row);

                            this.View.UpdateView("FPrice", e.Row);
                        }

                        // In the reverse direction, FPrice 100 at rate 13 gives FNewPrice = 100 ×
                        // (100 + 13) / 100 = 113.
                        if (!TaxBox)
                        {
                            decimal FPrice = (decimal)foodRow["FPrice"];
                            decimal BillHeadTaxRate = (decimal)foodRow["FTAXRATE"];
                            decimal FNewPrice = FPrice * (new decimal(100) + BillHeadTaxRate) / new decimal(100);
                            this.Model.SetValue("FNewPrice", FNewPrice, e.Row);
                            this.View.UpdateView("FNewPrice", e.Row);
                        }
                    }
                    break;
                #endregion
                #region 含税价改变事件
                case "FNEWPRICE":
                    {
                        // Editing the inclusive price recalculates the net price only when FTaxBox
                        // is on. Otherwise the new value is kept as typed.
                        if (TaxBox)
                        {
                            {
                                // 现体显示界面对象
                                Kingdee.BOS.Core.Metadata.EntityElement.Entity foodEntity = this.Model.BillBusinessInfo.GetEntity("FEntity");
                                DynamicObject foodRow = this.Model.GetEntityDataObject(foodEntity, e.Row);

                                DynamicObject selectedFood = (DynamicObject)foodRow["FoodID"];

                                if (selectedFood == null)
                                {
                                    return;
                                }
                                decimal FNewPrice = (decimal)foodRow["NewPrice"];
                                decimal BillHeadTaxRate = (decimal)foodRow["FTAXRATE"];
                                decimal FPrice = (FNewPrice / (new decimal(100) + BillHeadTaxRate)) * new decimal(100);
                                this.Model.SetValue("FPrice", FPrice, e.Row);

                                this.View.UpdateView("FPrice", e.Row);
                            }
                        }
                    }
                    break;
                #endregion
                #region 不含税价改变事件
                case "FPRICE":
                    {
                        // Editing the net price recalculates the inclusive price only when FTaxBox
                        // is off. This mirrors the case above, so each mode has one source field.
                        if (!TaxBox)
                        {
                            // 现体显示界面对象
                            Kingdee.BOS.Core.Metadata.EntityElement.Entity foodEntity = this.Model.BillBusinessInfo.GetEntity("FEntity");
                            DynamicObject foodRow = this.Model.GetEntityDataObject(foodEntity, e.Row);

                            DynamicObject selectedFood = (DynamicObject)foodRow["FoodID"];

                            if (selectedFood == null)
                            {
                                return;
                            }
                            decimal FPrice = (decimal)foodRow["FPrice"];
                            decimal BillHeadTaxRate = (decimal)foodRow["FTAXRATE"];
                            decimal FNewPrice = FPrice * (new decimal(100) + BillHeadTaxRate) / new decimal(100);
                            this.Model.SetValue("FNewPrice", FNewPrice, e.Row);
                            this.View.UpdateView("FNewPrice", e.Row);

                        }
                    }
                    break;
                #endregion
            }
            base.DataChanged(e);

        }


        #region 获取税率信息
        /// <summary>
        /// 获取税率信息
        /// </summary>
        /// <param name="ctx">UserContext 对象</param>
        /// <param name="iRateID">税率ID</param>
        /// <returns></returns>
        private static DynamicObjectCollection GetTaxRateInfo(Context ctx, string iRateID)
        {
            // This is the SQL for GetTaxRateInfo. It is shared with DataChanged, which passes the
            // food's default rate id.
            string strSql = TAXRATESQL;

            DynamicObjectCollection objCol = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text,
                new SqlParam("@FID", KDDbType.String, iRateID),
                new SqlParam("@LCID", KDDbType.Int32, ctx.UserLocale.LCID));
            return objCol;
        }
        #endregion
        /// <summary>
        /// 单据界面的按钮事件（除关闭以外）
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The base handler runs before the check, for every button.
            base.BarItemClick(e);

            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBFORBID":

                    // Finds calendars with document status 'C' and forbid status 'A' that have an
                    // entry pointing at this scheme and share its use organisation. DISTINCT keeps
                    // each calendar and scheme pair once.
                    string strSql = @"SELECT DISTINCT SC.FNUMBER, SCL.FNAME,t.fid, T.FNUMBER SCHNUMBER, TL.FNAME SCHNAME FROM T_CRM_SchemeCalendarEntry SCE INNER JOIN  T_CRM_SchemeCalendar SC ON SCE.FID = SC.FID AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS = 'A'
INNER JOIN T_CRM_SchemeCalendar_L SCL ON SC.FID = SCL.FID AND SCL.FLOCALEID = {0}
INNER JOIN T_TALNOVEL_FOODPRICESCHEME T ON T.FID = SCE.FFOODPRICESCHEME AND T.FUSEORGID = SC.FUSEORGID
INNER JOIN T_TALNOVEL_FOODPRICESCHEME_L TL ON T.FID = TL.FID AND TL.FLOCALEID = {0}
WHERE T.FID = @FID";

                    // The user's locale id fills both {0} placeholders, so calendar and scheme
                    // names come from that language.
                    strSql = string.Format(strSql, this.Context.UserLocale.LCID);

                    DynamicObjectCollection resCol = DBUtils.ExecuteDynamicObject(base.Context, strSql, null, null, CommandType.Text,
                        new SqlParam("@FID", KDDbType.String, Convert.ToString(this.View.Model.DataObject["Id"])));

                    if (resCol != null && resCol.Count > 0)
                    {
                        string strNumber = string.Empty;

                        // The message gets one line for each calendar, giving its number and name.
                        foreach (var item in resCol)
                        {
                            strNumber += string.Format(ResManager.LoadKDString("营销方案日历【{0}】【{1}】，使用了当前食品价格方案\n", "016028000000555", SubSystemType.DE), item["FNUMBER"], item["FNAME"]);
                        }
                        // The closing sentence tells the user to disable the listed calendars
                        // before disabling the scheme.
                        strNumber += "该方案无法失效，如果需要失效请先禁用对应的下游营销方案日历";
                        this.View.ShowErrMessage(strNumber);
                        // Cancelling stops the forbid action, so the scheme stays active while any
                        // matching calendar exists.
                        e.Cancel = true;
                        return;
                    }

                    break;
                default:
                    break;
            }
        }
    }
}
