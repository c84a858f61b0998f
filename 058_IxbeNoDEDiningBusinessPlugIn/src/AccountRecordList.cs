/*
 * Cancels reconciliation for account records selected in a list. The toolbar handler checks each
 * selected row's document status and whether a POS bill difference adjustment already exists for
 * the records' entry bill numbers. Only after the user confirms does it call the service helper,
 * with bill keys or entry keys depending on how rows were selected. For entry selections it also
 * reloads the bills, renumbers their entries with BomSeqSort and saves them, then refreshes the
 * list.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public class AccountRecordList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            switch (e.BarItemKey)
            {
                case "tbSplitCancelDevision":  // 取消对账
                    var selectRows = this.ListView.SelectedRowsInfo;
                    // An empty selection is ignored without a message.
                    if (selectRows.Count == 0)
                    {
                        return;
                    }
                    foreach (var row in selectRows)
                    {
                        var dataRow = row.DataRow as Kingdee.BOS.DynamicObjectDataRow;
                        var obj = dataRow.DynamicObject;
                        // One row outside status A or D stops the whole batch before any query, so
                        // a mixed selection cancels nothing.
                        if (obj["FDOCUMENTSTATUS"].ToString() != "A" && obj["FDOCUMENTSTATUS"].ToString() != "D")
                        {
                            this.View.ShowErrMessage("仅单据状态为创建和重新审核的单据可以取消对账！");
                            return;
                        }
                    }

                    string[] primaryKeyValues = this.ListView.SelectedRowsInfo.GetPrimaryKeyValues();
                    // Only keys made wholly of digits go into the comma list pasted into the IN
                    // clause; keys 100 and 101 give "100,101".
                    string fidList = string.Join(",", primaryKeyValues.Where(k => k != null && k.All(char.IsDigit)));
                    string str = string.Format(@"SELECT COUNT(*) CYCOUNT FROM T_TALNOVEL_POSCYTZDJSFS
                    WHERE FSOURCEBILLNO IN (
                    SELECT DISTINCT are.FNUMBER FROM T_TALNOVEL_AccountRecord ar
                    LEFT JOIN dbo.T_TALNOVEL_AccountRecordEntry are ON ar.FID=are.FID
                    WHERE ar.FID in ({0}))", fidList);
                    // The scalar defaults to 0 when no value comes back; any positive count blocks
                    // the entire selection.
                    int count = DBUtils.ExecuteScalar<int>(base.Context, str,0);
                    if (count > 0)
                    {
                        this.View.ShowErrMessage("所选对账记录的单据已生成POS账单差异调整单，不允许取消对账！");
                        return;
                    }
                    // Everything after this runs in the Yes/No callback, so nothing is cancelled
                    // until the user answers Yes; selectRows is captured for use inside it.
                    this.View.ShowMessage(new Kingdee.BOS.LocaleValue(Kingdee.BOS.Resource.ResManager.LoadKDString("是否执行取消对账?", "016061000001501", Kingdee.BOS.Resource.SubSystemType.BOS, new object[0]), this.View.Context.UserLocale.LCID), MessageBoxOptions.YesNo, msgResult =>
                    {
                        if (msgResult == MessageBoxResult.Yes)
                        {

                            string[] primaryKeys = selectRows.GetPrimaryKeyValues();
                            // An empty EntryEntityKey means whole bills were selected, so bill
                            // keys go with flag true; otherwise entry keys go with flag false.
                            if (ObjectUtils.IsNullOrEmpty(selectRows[0].EntryEntityKey))
                            {
                                AccountRecordServiceHelper.CanCelDevisionData(base.Context, primaryKeys.ToList<string>(), true);
                            }
                            else
                            {
                                string[] entryPrimaryKeyValues = selectRows.GetEntryPrimaryKeyValues();
                                AccountRecordServiceHelper.CanCelDevisionData(base.Context, entryPrimaryKeyValues.ToList<string>(), false);
                                var formMetadata = MetaDataServiceHelper.GetFormMetaData(base.Context, "JALMEREN_AccountRecord");
                                // After entry-level cancellation the parent bills are loaded by
                                // their bill keys so each FEntity collection can be renumbered and
                                // saved.
                                var dataObj = BusinessDataServiceHelper.Load(base.Context, primaryKeys, formMetadata.BusinessInfo.GetDynamicObjectType());
                                foreach (var d in dataObj)
                                {
                                    var collection = d["FEntity"] as Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection;
                                    BomSeqSort(collection);
                                }
                                if (dataObj.Count() > 0)
                                {
                                    BusinessDataServiceHelper.Save(this.View.Context, dataObj);
                                }
                            }
                            ((IDynamicFormView)this.ListView).GetMenu("ToolBar").ItemClick("tbRefresh");
                        }
                    });
                    break;
            }

        }
        
        /// <summary>
        /// Renumbers entry rows from 1 upward in ascending order of their current seq, matching
        /// each back to the first row with the same seq; rows with seq 2, 5 and 9 become 1, 2 and
        /// 3, and the collection keeps its own order.
        /// </summary>
        private void BomSeqSort(Kingdee.BOS.Orm.DataEntity.DynamicObjectCollection dataEntry)
        {
            List<Kingdee.BOS.Orm.DataEntity.DynamicObject> listDynamicObject = dataEntry.OrderBy(q => q.GetDynamicObjectItemValue<int>("seq", 0)).ToList<Kingdee.BOS.Orm.DataEntity.DynamicObject>();

            int sortCount = 1;
            foreach (var item in listDynamicObject)
            {
                //获取行号
                var seq = item.GetDynamicObjectItemValue("seq", (string)null);

                foreach (var obj in dataEntry)
                {
                    if (obj.GetDynamicObjectItemValue("seq", (string)null) == seq)
                    {
                        obj.SetDynamicObjectItemValue("Seq", sortCount);
                        break;
                    }
                }
                sortCount++;
            }
        }


    }

}
