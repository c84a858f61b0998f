/*
 * A list plug-in that, when the TBGEN toolbar item is clicked, walks form metadata and writes one
 * record per UI action it finds (menu and toolbar items, buttons, F8 lookups, F1 help targets,
 * group and context-menu actions) into the bill this list shows. BarItemClick queues the work on
 * MainWorker, so the scan runs off the UI thread. Each Deal* method loads a set of form ids from
 * the database or a fixed list and reads each form's first layout through FormMetaDataCache. For
 * every action found it calls SaveObj, which builds a "model.function.detail" key and saves a new
 * record at once. No state is shared between calls other than the plug-in's Context and Model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;//KDException等
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;//AbstractListPlugIn等
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Metadata.QueryElement;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;//DataEntityPropertyCollection等
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;//BusinessDataServiceHelper等
using Kingdee.BOS.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kingdee.BOS.Business.PlugIn.Organizations
{
    /// <summary>
    /// Every record goes through SaveObj, which saves one object per call. A run therefore commits
    /// records one by one, and a failure part way keeps everything saved before it.
    /// </summary>
    public class ExportCustomList : AbstractListPlugIn
    {
        /// <summary>
        /// The lambda captures e and runs later on a MainWorker thread, so BarItemKey is read when
        /// the task runs, not when it is queued. The completion callback is empty, so nothing
        /// reports back to the view when the scan ends. base.BarItemClick runs straight after
        /// queueing, without waiting for the scan.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The culture is set inside the task because the task runs on another thread, and this
            // is what makes ResManager strings and string formatting follow the user's locale
            // there.
            var task = new System.Action(() =>
            {
                //为当前线程设置用户区域信息
                System.Threading.Thread.CurrentThread.CurrentCulture = this.View.Context.UserLocale;

                // ToUpper makes the key match case-insensitive, so "tbGen" and "TBGEN" both start
                // the scan. Any other key queues a task that does nothing.
                if (e.BarItemKey.ToUpper() == "TBGEN")
                {
                    DealBOSInfo(e);
                }
            });
            //将收集任务加入主工作线程队列异步执行
            MainWorker.QuequeTask(task, (result) =>
            {
            });
            base.BarItemClick(e);
        }

        /// <summary>
        /// Scans every form that has a row in T_CR_TREEVIEW and records its visible list-menu
        /// items. Each record uses "&lt;formId&gt;_List" as the model and the item key as the
        /// function. The composed "name-list-caption" text goes into the detail slot and the Action
        /// is left empty.
        /// </summary>
        private void DealConditionBOSInfo(BarItemClickEventArgs e)
        {
            string sql = string.Format(@"select FID from T_META_OBJECTTYPE where FID in (select distinct FFormId from T_CR_TREEVIEW)");
            DynamicObjectCollection formMetaDatas = DBServiceHelper.ExecuteDynamicObject(this.Context, sql);
            foreach (DynamicObject formMetaData in formMetaDatas)
            {
                FormMetadata meta = null;
                try
                {
                    // A load failure is caught so one broken form does not stop the loop. The
                    // catch saves a record holding only the id: for id "X" the Model becomes "X.."
                    // and the other values are empty. meta then stays null and the form is
                    // skipped.
                    meta = FormMetaDataCache.GetCachedFormMetaData(this.Context, Convert.ToString(formMetaData["FID"]));
                }
                catch 
                {
                    SaveObj(Convert.ToString(formMetaData["FID"]), string.Empty, string.Empty, string.Empty);
                }
                if (meta != null)
                {
                    // Only the first layout is read, so LayoutInfos must hold at least one entry
                    // for every loaded form.
                    FormAppearance activity = meta.LayoutInfos[0].GetFormAppearance();
                    if (activity.ListMenu != null)
                    {
                        foreach (var barItem in activity.ListMenu.BarItems)
                        {
                            // Hidden items (Visible == 0) are skipped, and so are items whose
                            // caption in the user's LCID trims to a lone "-". The caption indexer
                            // is keyed by the LCID of the current user locale.
                            if (barItem.Visible != 0 && barItem.Caption[this.Context.UserLocale.LCID].Trim() != "-")
                            {
                                SaveObj(meta.BusinessInfo.GetForm().Id + "_List", barItem.Key,
                                string.Format("{0}-{1}-{2}",
                                    meta.BusinessInfo.GetForm().Name,
                                    ResManager.LoadKDString("列表", "016028000000598", SubSystemType.GLS),
                                    barItem.Caption), string.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as DealConditionBOSInfo, but for three fixed form ids, and it keys
        /// the records by the bare form id with no "_List" suffix.
        /// </summary>
        private void DealListBOSInfo(BarItemClickEventArgs e)
        {
            List<string> forms = new List<string>();
            forms.Add("BF_MyFavourite");
            forms.Add("BF_MyBusinessFlow");
            forms.Add("BAS_WARNMERGEMESSAGE");
            foreach (string sFormId in forms)
            {
                FormMetadata meta = null;
                try
                {
                    meta = FormMetaDataCache.GetCachedFormMetaData(this.Context, sFormId);
                }
                catch 
                {
                    SaveObj(sFormId, string.Empty, string.Empty, string.Empty);
                }
                if (meta != null)
                {
                    FormAppearance activity = meta.LayoutInfos[0].GetFormAppearance();
                    if (activity.ListMenu != null)
                    {
                        foreach (var barItem in activity.ListMenu.BarItems)
                        {
                            if (barItem.Visible != 0 && barItem.Caption[this.Context.UserLocale.LCID].Trim() != "-")
                            {
                                SaveObj(meta.BusinessInfo.GetForm().Id, barItem.Key,
                                string.Format("{0}-{1}-{2}",
                                    meta.BusinessInfo.GetForm().Name,
                                    ResManager.LoadKDString("列表", "016028000000598", SubSystemType.GLS),
                                    barItem.Caption), string.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as DealConditionBOSInfo, but for the forms whose FSubSysId is 'INFO'.
        /// Records use "&lt;formId&gt;_List" with the caption text in the detail slot.
        /// </summary>
        private void DealSubSystemBOSInfo(BarItemClickEventArgs e)
        {
            string sql = string.Format(@"select FID from T_META_OBJECTTYPE where FSubSysId = 'INFO'");
            DynamicObjectCollection formMetaDatas = DBServiceHelper.ExecuteDynamicObject(this.Context, sql);
            foreach (DynamicObject formMetaData in formMetaDatas)
            {
                FormMetadata meta = null;
                try
                {
                    meta = FormMetaDataCache.GetCachedFormMetaData(this.Context, Convert.ToString(formMetaData["FID"]));
                }
                catch 
                {
                    SaveObj(Convert.ToString(formMetaData["FID"]), string.Empty, string.Empty, string.Empty);
                }
                if (meta != null)
                {
                    FormAppearance activity = meta.LayoutInfos[0].GetFormAppearance();
                    if (activity.ListMenu != null)
                    {
                        foreach (var barItem in activity.ListMenu.BarItems)
                        {
                            if (barItem.Visible != 0 && barItem.Caption[this.Context.UserLocale.LCID].Trim() != "-")
                            {
                                SaveObj(meta.BusinessInfo.GetForm().Id + "_List", barItem.Key,
                                string.Format("{0}-{1}-{2}",
                                    meta.BusinessInfo.GetForm().Name,
                                    ResManager.LoadKDString("列表", "016028000000598", SubSystemType.GLS),
                                    barItem.Caption), string.Empty);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads console menu entries joined with their _L rows by FDETAILFUNCID. Each entry gives
        /// a target form (FOBJECTID), a JSON FPARAM and a display name. The entry's FDETAILFUNCID
        /// is passed as the name, so it becomes the Action of every record saved for that entry.
        /// </summary>
        private void DealMainMenuInfo(BarItemClickEventArgs e)
        {
            string sql = string.Format(@"SELECT T0.FDETAILFUNCID, T0.FOBJECTID, T0.FPARAM, T1.FNAME FROM T_META_CONSOLEDETAIL T0, T_META_CONSOLEDETAIL_L T1 WHERE T0.FDETAILFUNCID = T1.FDETAILFUNCID ");
            DynamicObjectCollection formMetaDatas = DBServiceHelper.ExecuteDynamicObject(this.Context, sql);
            foreach (DynamicObject formMetaData in formMetaDatas)
            {
                FormMetadata meta = null;
                // The "as String" casts yield null rather than throwing when a column is not a
                // string.
                String sParams = formMetaData["FPARAM"] as String;
                String sCDetailID = formMetaData["FDETAILFUNCID"] as String;
                String sCDetailName = formMetaData["FNAME"] as String;
                try
                {
                    meta = FormMetaDataCache.GetCachedFormMetaData(this.Context, Convert.ToString(formMetaData["FOBJECTID"]));
                }
                catch 
                {
                    // On a failed load the record keeps the console detail id as its Action, so
                    // the failing menu entry can still be traced.
                    SaveObj(Convert.ToString(formMetaData["FOBJECTID"]), string.Empty, string.Empty, sCDetailID);
                }
                if (meta != null)
                {
                    JObject param;
                    try
                    {
                        // FPARAM that is not valid JSON, including a null FPARAM, is swallowed and
                        // treated as "no parameters", so the entry is skipped.
                        param = JObject.Parse(sParams);
                    }
                    catch
                    {
                        param = null;
                    }
                    if (param != null)
                    {
                        JToken jToken;

                        // Entries whose JSON lacks "formType" produce no records.
                        if (param.TryGetValue("formType", out jToken))
                        {
                            String itemType = (String)jToken;
                            FormAppearance activity = meta.LayoutInfos[0].GetFormAppearance();
                            // "list" is compared case-sensitively. Any other formType value, such
                            // as "bill", falls to the else branch and records the bill menu only.
                            if (itemType == "list")
                            {
                                #region 列表
                                if (activity.ListMenu != null)
                                {
                                    foreach (var barItem in activity.ListMenu.BarItems)
                                    {
                                        if (barItem.Visible != 0 && barItem.Caption[this.Context.UserLocale.LCID].Trim() != "-")
                                        {
                                            SaveObj(meta.BusinessInfo.GetForm().Id + "_List", barItem.Key,
                                            string.Format("{0}-{1}-{2}",
                                                meta.BusinessInfo.GetForm().Name,
                                                ResManager.LoadKDString("列表", "016028000000598", SubSystemType.GLS),
                                                barItem.Caption), sCDetailID);
                                        }
                                    }
                                }
                                // For list entries, the bill menu is also recorded unless the
                                // console name contains the localized word for "list". For
                                // example, a name that includes that word records the list menu
                                // only.
                                if (sCDetailName.IndexOf(ResManager.LoadKDString("列表", "016028000000598", SubSystemType.GLS))==-1)
                                {
                                    if (activity.Menu != null)
                                    {
                                        foreach (var barItem in activity.Menu.BarItems)
                                        {
                                            if (barItem.Visible != 0 && barItem.Caption[this.Context.UserLocale.LCID].Trim() != "-")
                                            {
                                                // Bill-menu records use the bare form id as the
                                                // model and the localized "bill" word in the
                                                // composed text, which sets them apart from the
                                                // "_List" records above.
                                                SaveObj(meta.BusinessInfo.GetForm().Id, barItem.Key,
                                                string.Format("{0}-{1}-{2}",
                                                    meta.BusinessInfo.GetForm().Name,
                                                    ResManager.LoadKDString("单据", "016028000000599", SubSystemType.GLS),
                                                    barItem.Caption), sCDetailID);
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                            else
                            {
                                #region 单据
                                if (activity.Menu != null)
                                {
                                    foreach (var barItem in activity.Menu.BarItems)
                                    {
                                        if (barItem.Visible != 0 && barItem.Caption[this.Context.UserLocale.LCID].Trim() != "-")
                                        {
                                            SaveObj(meta.BusinessInfo.GetForm().Id, barItem.Key,
                                            string.Format("{0}-{1}-{2}",
                                                meta.BusinessInfo.GetForm().Name,
                                                ResManager.LoadKDString("单据", "016028000000599", SubSystemType.GLS),
                                                barItem.Caption), sCDetailID);
                                        }
                                    }
                                }
                                #endregion
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads as (a FieldAppearance with
        /// ShowEditButton) OR (any BaseDataFieldAppearance). The cast is reached only after the
        /// type test passes.
        /// </summary>
        private bool IsF8Field(Appearance f8Field)
        {
            return (f8Field is FieldAppearance) && ((FieldAppearance)f8Field).ShowEditButton || f8Field is BaseDataFieldAppearance;
        }

        /// <summary>
        /// The main scan, and the only Deal* method that BarItemClick starts. It collects the forms
        /// in the listed subsystems, plus two named forms. For each form it records F8 fields,
        /// filter fields, group actions, flex OK/Cancel, context-menu actions, F1 help targets,
        /// buttons, entry menus, form and list menus, and toolbars. Each form runs inside its own
        /// try/catch, so an exception is logged and the loop moves on to the next form.
        /// </summary>
        private void DealBOSInfo(BarItemClickEventArgs e)
        {
            #region SQL
            string sql = "";
            sql += " select FID from T_META_OBJECTTYPE ";
            sql += " where FSubSysId IN( ";
            sql += "'1AC818DB015B4FB4804F1AABFCEC0558', ";
            sql += "'1fb4a7d8a66441d1a0603a08d71f15ca', ";
            sql += "'2eae8cb65e844a718b9328a64a918428', ";
            sql += "'4a323a2291194326b8434f2a5f7036e4', ";
            sql += "'7025d716617f4512a1b8a4b4adef85c7', ";
            sql += "'acf5839e4d0a4c81a0ff1d60a8650d2c', ";
            sql += "'c6c3bceb209f468396dad270a858935e', ";
            sql += "'CYJGGL', ";
            sql += "'d27bf35c29154c3b8b36f8737a93ecc5', ";
            sql += "'e9fe6bd9e8be40279b4dbfd8f9d2b2b6', ";
            sql += "'fdc5111849034b179a9bf62a21124ec4', ";
            sql += "'JGSJGL' ";
            sql += ") ";
            sql += " UNION ";
            // UNION removes duplicate FIDs, so a named form that also belongs to a listed
            // subsystem is processed once.
            sql += " select FID from T_META_OBJECTTYPE where FID IN('DE_SCMH_DamageOutStock','DE_CK_MachiningPlan')";
            #endregion
            DynamicObjectCollection formMetaDatas = DBServiceHelper.ExecuteDynamicObject(this.Context, sql);
            DynamicObject par = new DynamicObject(formMetaDatas.DynamicCollectionItemPropertyType);
            par["fid"] = "Sec_User";
            List<DynamicObject> objs = new List<DynamicObject>();
            objs.Add(par); //用户及角色区分
            int i = 0;
            int actualCount = 0;
            foreach (DynamicObject formMetaData in formMetaDatas)
            {
                try
                {
                    FormMetadata meta = null;
                    // i is pre-incremented, so the first form logs 1. By the end it counts every
                    // row, whether or not its metadata loaded.
                    Logger.Debug(ResManager.LoadKDString("用户体验收集", "016028000000600", SubSystemType.GLS), ResManager.LoadKDString("开始：", "016028000000601", SubSystemType.GLS) + ++i);
                    try
                    {
                        meta = FormMetaDataCache.GetCachedFormMetaData(this.Context, Convert.ToString(formMetaData["fid"]));
                        Logger.Debug(ResManager.LoadKDString("用户体验收集", "016028000000600", SubSystemType.GLS), Convert.ToString(formMetaData["fid"]));
                        // actualCount grows only when the metadata load does not throw. It differs
                        // from i by the number of forms that failed to load.
                        actualCount = actualCount + 1;
                    }
                    catch
                    {
                        SaveObj(Convert.ToString(formMetaData["fid"]), string.Empty, string.Empty, string.Empty);
                    }
                    if (meta != null)
                    {
                        LayoutInfo layoutInfo = meta.LayoutInfos[0];
                        BusinessInfo businessInfo = meta.BusinessInfo;
                        List<Appearance> appearances = meta.LayoutInfos[0].Appearances;
                        // Proxy fields are judged by the appearance of the field that controls
                        // them (ControlFieldKey), while other appearances are tested directly.
                        // Every match is recorded as an F8 lookup.
                        var f8Fields = (from f8Field in appearances
                                        where (f8Field is ProxyFieldAppearance && IsF8Field(layoutInfo.GetAppearance(businessInfo.GetField(f8Field.Key).ControlFieldKey))) || IsF8Field(f8Field)
                                        select f8Field as FieldAppearance).ToList();
                        foreach (var f8Field in f8Fields)
                        {
                            // The record Model is "<formId>.F8BClick.<fieldKey>", for example
                            // "X.F8BClick.FSomeField". Its Action is "<form name>-<field
                            // caption>-F8".
                            SaveObj(meta.BusinessInfo.GetForm().Id, "F8BClick",
                                f8Field.Key,
                                string.Format("{0}-{1}-{2}",
                                    meta.BusinessInfo.GetForm().Name,
                                    f8Field.Caption,
                                    "F8"));
                        }
                        try
                        {
                            // GetQueryInfo sits in its own try, so a form whose query info fails
                            // to load still gets its group, flex, context-menu, F1, button, menu
                            // and toolbar records below.
                            var qInfo = meta.BusinessInfo.GetQueryInfo();
                            // Filter field records use the scanned form's own filter form, falling
                            // back to BOS_CommonFilter. Each
                            // select field yields two records: one for the quick filter panel of
                            // the scanned form and one for the filter grid of its filter
                            // form.
                            var defaultFilter = meta.BusinessInfo.GetForm().FilterObject;
                            if (string.IsNullOrWhiteSpace(defaultFilter))
                                defaultFilter = "BOS_CommonFilter";
                            foreach (var field in qInfo.SelectFields)
                            {
                                // For form "X" and field "FA", this saves
                                // "X_List.FF8BClick.FQKFILTERPANEL.FA". The second record is keyed
                                // as "<filter form>_List.FF8BClick.FFILTERGRID.FA".
                                SaveObj(meta.BusinessInfo.GetForm().Id + "_List", "FF8BClick",
                                "FQKFILTERPANEL." + field.Key,
                                string.Format("{0}-{1}",
                                    meta.BusinessInfo.GetForm().Name + ResManager.LoadKDString("快速过滤界面-", "016028000000602", SubSystemType.GLS) + field.Caption,
                                    "F8"));
                                SaveObj(defaultFilter + "_List", "FF8BClick",
                                "FFILTERGRID." + field.Key,
                                string.Format("{0}-{1}",
                                    meta.BusinessInfo.GetForm().Name + ResManager.LoadKDString("过滤界面-", "016028000000603", SubSystemType.GLS) + field.Caption,
                                    "F8"));
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ResManager.LoadKDString("用户体验收集", "016028000000600", SubSystemType.GLS), ResManager.LoadKDString("QueryInfo加载失败：", "016028000000604", SubSystemType.GLS), ex);

                        }

                        //分组
                        if (meta.BusinessInfo.GetForm().FormGroups != null && meta.BusinessInfo.GetForm().FormGroups.Count > 0)
                        {
                            SaveObj(meta.BusinessInfo.GetForm().Id + "_List", "TBIClick",
                                    "FGROUPTOOLBAR.tbAddNewGroup",
                                    string.Format("{0}-{1}",
                                        meta.BusinessInfo.GetForm().Name,
                                        ResManager.LoadKDString("新增分组", "016028000000605", SubSystemType.GLS)));

                            SaveObj(meta.BusinessInfo.GetForm().Id + "_List", "TBIClick",
                                    "FGROUPTOOLBAR.tbModify",
                                    string.Format("{0}-{1}",
                                        meta.BusinessInfo.GetForm().Name,
                                        ResManager.LoadKDString("修改分组", "016028000000606", SubSystemType.GLS)));

                            SaveObj(meta.BusinessInfo.GetForm().Id + "_List", "TBIClick",
                                    "FGROUPTOOLBAR.tbDelete",
                                    string.Format("{0}-{1}",
                                        meta.BusinessInfo.GetForm().Name,
                                        ResManager.LoadKDString("删除分组", "016028000000607", SubSystemType.GLS)));
                        }

                        //树
                        var flexFields = (from flexField in appearances where flexField is RelatedFlexGroupFieldAppearance select flexField as RelatedFlexGroupFieldAppearance).ToList();
                        // Each flex-group field gives an OK and a Cancel record. For key "FFlex"
                        // and flex form "Y", the detail is "$$FFlex__Y____BTNOK.". The trailing
                        // dot leaves the item part empty, as with plain buttons.
                        foreach (var flexField in flexFields)
                        {
                            SaveObj(meta.BusinessInfo.GetForm().Id, "BClick",
                                    "$$" + flexField.Key + "__" + flexField.Field.BDFlexType.FormId + "____BTNOK.",
                                    string.Format("{0}-{1}-{2}",
                                        meta.BusinessInfo.GetForm().Name,
                                        flexField.Caption,
                                        ResManager.LoadKDString("确定按钮", "016028000000608", SubSystemType.GLS)));
                            SaveObj(meta.BusinessInfo.GetForm().Id, "BClick",
                                    "$$" + flexField.Key + "__" + flexField.Field.BDFlexType.FormId + "____BTNCANCEL.",
                                    string.Format("{0}-{1}-{2}",
                                    meta.BusinessInfo.GetForm().Name,
                                    flexField.Caption,
                                    ResManager.LoadKDString("取消按钮", "016028000000609", SubSystemType.GLS)));
                        }


                        //上下文操作
                        SaveObj(meta.BusinessInfo.GetForm().Id, "CMClick",
                                    "LOADLAYOUT",
                                    string.Format("{0}-{1}-{2}",
                                        meta.BusinessInfo.GetForm().Name,
                                        ResManager.LoadKDString("上下文按钮", "016028000000610", SubSystemType.GLS),
                                        ResManager.LoadKDString("加载", "016028000000611", SubSystemType.GLS)));
                        SaveObj(meta.BusinessInfo.GetForm().Id, "CMClick",
                                   "CANCEL",
                                   string.Format("{0}-{1}-{2}",
                                       meta.BusinessInfo.GetForm().Name,
                                       ResManager.LoadKDString("上下文按钮", "016028000000610", SubSystemType.GLS),
                                       ResManager.LoadKDString("取消", "016028000000612", SubSystemType.GLS)));
                        SaveObj(meta.BusinessInfo.GetForm().Id, "CMClick",
                                   "SAVELAYOUT",
                                   string.Format("{0}-{1}-{2}",
                                       meta.BusinessInfo.GetForm().Name,
                                       ResManager.LoadKDString("上下文按钮", "016028000000610", SubSystemType.GLS),
                                       ResManager.LoadKDString("保存", "016028000000613", SubSystemType.GLS)));

                        //按钮
                        var buttonFields = (from buttonField in appearances where buttonField is ButtonAppearance select buttonField as ButtonAppearance).ToList();
                        // F1 records are keyed by the form's HelpContextId when one is set and by
                        // the form id otherwise. Every non-F1 record still uses the form id.
                        var fHId = meta.BusinessInfo.GetForm().Id;
                        if (!string.IsNullOrWhiteSpace(meta.BusinessInfo.GetForm().HelpContextId))
                            fHId = meta.BusinessInfo.GetForm().HelpContextId;
                        //列表界面列名：
                        SaveObj(fHId + "_List", "F1Click", "FLIST",
                                  string.Format("{0}-{1}",
                                      meta.BusinessInfo.GetForm().Name + ResManager.LoadKDString("列表", "016028000000598", SubSystemType.GLS),
                                      "F1"));

                        //快速过滤界面列名：
                        SaveObj(fHId + "_List", "F1Click", "FQKFILTERPANEL",
                                  string.Format("{0}-{1}",
                                      meta.BusinessInfo.GetForm().Name + ResManager.LoadKDString("快速过滤界面", "016028000000614", SubSystemType.GLS),
                                      "F1"));

                        // Entities are visited by index from 0 to GetEntryCount() - 1. A head
                        // entity or sub-entry entity gives one F1 record per field, and any other
                        // entity gives a single record for itself. In both cases a non-blank
                        // HelpContextId takes the place of the key.
                        var count = businessInfo.GetEntryCount();
                        for (var j = 0; j < count; j++)
                        {
                            var b = businessInfo.GetEntity(j);
                            if (b is HeadEntity || b is SubEntryEntity)
                            {
                                foreach (var field in b.Fields)
                                {
                                    var tkey = field.Key;
                                    if (!string.IsNullOrWhiteSpace(field.HelpContextId))
                                        tkey = field.HelpContextId;

                                    SaveObj(fHId, "F1Click", tkey,
                                        string.Format("{0}-{1}",
                                            meta.BusinessInfo.GetForm().Name + "_" + field.Name,
                                            "F1"));
                                }
                            }
                            else
                            {
                                var tkey = b.Key;
                                if (!string.IsNullOrWhiteSpace(b.HelpContextId))
                                    tkey = b.HelpContextId;

                                SaveObj(fHId, "F1Click", tkey,
                                        string.Format("{0}-{1}",
                                            meta.BusinessInfo.GetForm().Name + "_" + b.Name,
                                            "F1"));
                            }
                        }
                        // Every panel appearance gets an F1 record keyed by its help context id
                        // or, if blank, its own key. The label is the form name joined to the
                        // panel caption with "_".
                        var panelFields = (from flexField in appearances where flexField is PanelAppearance select flexField as PanelAppearance).ToList();
                        foreach (var flexField in panelFields)
                        {
                            var tkey = flexField.Key;
                            if (!string.IsNullOrWhiteSpace(flexField.HelpContextId))
                                tkey = flexField.HelpContextId;
                            SaveObj(fHId, "F1Click", tkey,
                                    string.Format("{0}-{1}",
                                        meta.BusinessInfo.GetForm().Name + "_" + flexField.Caption,
                                        "F1"));
                        }

                        //按钮


                        foreach (var buttonField in buttonFields)
                        {
                            //如果没有menu认为只是一个按钮
                            if (buttonField.Menu == null)
                            {
                                SaveObj(meta.BusinessInfo.GetForm().Id, "BClick",
                                            buttonField.Key + ".",
                                            string.Format("{0}-{1}-",
                                                meta.BusinessInfo.GetForm().Name,
                                                buttonField.Caption));
                            }
                            else
                            {
                                foreach (var barItem in buttonField.Menu.BarItems)
                                {
                                    SaveObj(meta.BusinessInfo.GetForm().Id, "BClick",
                                            buttonField.Key + "." + barItem.Key,
                                            string.Format("{0}-{1}-{2}",
                                                meta.BusinessInfo.GetForm().Name,
                                                buttonField.Caption,
                                                barItem.Caption));
                                }
                            }
                        }

                        //分录按钮
                        foreach (var entityAppearance in meta.LayoutInfos[0].GetEntityAppearances())
                        {
                            // Only entry-entity appearances that carry their own menu are
                            // recorded, under the EBIClick function.
                            var entryEntityAppearance = entityAppearance as EntryEntityAppearance;
                            if (entryEntityAppearance != null && entryEntityAppearance.Menu != null)
                            {
                                foreach (var barItem in entryEntityAppearance.Menu.BarItems)
                                {
                                    SaveObj(meta.BusinessInfo.GetForm().Id, "EBIClick",
                                            entryEntityAppearance.Key + "." + barItem.Key,
                                            string.Format("{0}-{1}-{2}",
                                                meta.BusinessInfo.GetForm().Name,
                                                entryEntityAppearance.Caption,
                                                barItem.Caption));
                                }
                            }
                        }

                        //菜单栏
                        FormAppearance activity = meta.LayoutInfos[0].GetFormAppearance();
                        // Unlike the other Deal* methods, no Visible or "-" caption filter is
                        // applied here, so every bar item of the form menu and list menu is
                        // recorded.
                        if (activity.Menu != null)
                        {
                            foreach (var barItem in activity.Menu.BarItems)
                            {
                                SaveObj(meta.BusinessInfo.GetForm().Id, "MBIClick",
                                barItem.Key,
                                string.Format("{0}-{1}-{2}",
                                    meta.BusinessInfo.GetForm().Name,
                                    ResManager.LoadKDString("单据", "016028000000599", SubSystemType.GLS),
                                    barItem.Caption));
                            }
                        }
                        if (activity.ListMenu != null)
                        {
                            foreach (var barItem in activity.ListMenu.BarItems)
                            {
                                // List-menu items go under "<formId>_List", so the same item key
                                // can appear under both the form and its list without the records
                                // clashing.
                                SaveObj(meta.BusinessInfo.GetForm().Id + "_List", "MBIClick",
                                barItem.Key,
                                string.Format("{0}-{1}-{2}",
                                    meta.BusinessInfo.GetForm().Name,
                                    ResManager.LoadKDString("列表", "016028000000598", SubSystemType.GLS),
                                    barItem.Caption));
                            }
                        }

                        //工具栏
                        var toolbarCtrlAppearance = meta.LayoutInfos[0].GetToolbarCtrlAppearances().ToList();
                        // Each toolbar's items are recorded as "<toolbarKey>.<itemKey>". Toolbars
                        // with no menu are skipped.
                        foreach (var appearance in toolbarCtrlAppearance)
                        {
                            if (appearance.Menu != null)
                            {
                                foreach (var barItem in appearance.Menu.BarItems)
                                {
                                    SaveObj(meta.BusinessInfo.GetForm().Id, "TBIClick",
                                            appearance.Key + "." + barItem.Key,
                                            string.Format("{0}-{1}-{2}",
                                                meta.BusinessInfo.GetForm().Name,
                                                appearance.Caption,
                                                barItem.Caption));
                                }
                            }
                        }
                    }
                    // The end log runs for every form, including those whose metadata failed to
                    // load. It shows the running i and actualCount totals, not figures for this
                    // form alone.
                    Logger.Debug(ResManager.LoadKDString("用户体验收集", "016028000000600", SubSystemType.GLS), ResManager.LoadKDString("结束：", "016028000000615", SubSystemType.GLS) + i + ResManager.LoadKDString("实际执行数字：", "016028000000616", SubSystemType.GLS) + actualCount);
                }
                catch (Exception ex)
                {
                    Logger.Error(ResManager.LoadKDString("用户体验收集", "016028000000600", SubSystemType.GLS), ResManager.LoadKDString("收集异常", "016028000000617", SubSystemType.GLS), ex);
                }
            }
        }
        
        /// <summary>
        /// Builds a new object of the bill type that this list displays and saves it at once, one
        /// database save per call. Model is "model.function.detail": ("X", "BClick", "btn.") gives
        /// "X.BClick.btn.". Action receives name, and FItem keeps the bare model. No duplicate
        /// check is made, so running the scan twice stores every record twice.
        /// </summary>
        private void SaveObj(string model, string function,string detail, string name)
        {
            // The record type comes from the list's own bill, so that bill must define the Model,
            // Action and FItem properties used below.
            var bo = this.Model.BillBusinessInfo;

            var p = new DynamicObject(bo.GetDynamicObjectType());
            p["Model"] = string.Format("{0}.{1}.{2}",model, function, detail);
            p["Action"] = name;
            p["FItem"] = model;
            BusinessDataServiceHelper.Save(base.Context, p);
        }
    }
}
