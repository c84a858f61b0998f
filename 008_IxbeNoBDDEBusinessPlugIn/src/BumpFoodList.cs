/*
 * List plug-in version of the TBCOPYBUMP action. It calls CopyBump once for each selected row and
 * collects one localized line per row. It then shows all the lines in one message and refreshes
 * the list.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using System.Text;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// 撞菜食品关系表维护-列表插件
    /// </summary>
    [Description("撞菜食品关系表列表插件")]
    public class BumpFoodList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            StringBuilder result = new StringBuilder();

            // The selection is read before the switch, so any button runs this read.
            var rowList = this.ListView.SelectedRowsInfo;
            switch (e.BarItemKey.ToUpper())
            {
                //复制子撞菜食品
                case "TBCOPYBUMP":
                    // With nothing selected only a warning shows, though the list is still
                    // refreshed below.
                    if (rowList.Count == 0)
                    {
                        View.ShowWarnningMessage(ResManager.LoadKDString("没有选择任何数据，请先选择数据！", "016103000000750", SubSystemType.BD));                        
                    }
                    else
                    {
                        for (int i = 0; i < rowList.Count; i++)
                        {
                            // Each row's primary key is converted with Convert.ToInt32. The row's
                            // Number and the text CopyBump returns fill the two slots of the line.
                            result.AppendLine(string.Format(ResManager.LoadKDString("复制成功！主撞菜食品{0}已复制到同组的以下主撞菜食品：{1}", "016103000000751", SubSystemType.BD), rowList[i].Number, BumpFoodServiceHelper.CopyBump(Context, Convert.ToInt32(rowList[i].PrimaryKeyValue))));
                        }
                        View.ShowMessage(result.ToString());
                    }

                    // The refresh runs after every copy, so the list shows the data the copies
                    // changed.
                    this.ListView.Refresh();
                    break;                   
            }
        }

    }
}
