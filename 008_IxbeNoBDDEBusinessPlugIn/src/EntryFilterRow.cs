/*
 * Form-builder plug-in that turns on the filter row for the entry controls keyed FEntityFood and
 * FEntity. It sets showFilterRow on them while they are created, and other controls are left
 * unchanged.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

using System.ComponentModel;

namespace IxbeNo.BD.DE.Business.PlugIn
{
	/// <summary>
	/// 单据体过滤行插件：单据体接收动态插件，让分录显示可过滤行
	/// </summary>
	[Description("单据体过滤行插件")]
	public class EntryFilterRow : AbstractDynamicWebFormBuilderPlugIn
	{
		/// <summary>
		/// 动态生成控件插件，让其单据体加载时有过滤
		/// </summary>
		/// <param name="e">参数</param>
		public override void CreateControl(CreateControlEventArgs e)
		{
			switch (e.ControlAppearance.Key)
			{
				case "FEntityFood":
				case "FEntity": // 给那个分录显示过滤行，就加载时候给哪个分录指定过滤行的属性
					e.Control.Put("showFilterRow", true);
					break;
			}
			// The base call runs after the property is set, for every control.
			base.CreateControl(e);
		}
	}
}
