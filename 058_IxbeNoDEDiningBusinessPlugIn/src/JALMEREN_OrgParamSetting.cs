/*
 * Lists the qualifying stores (FOrgFormID 109, document status C, forbid status A) with their
 * FIsChain flag and lets the user clear that flag on checked stores. OnLoad fills the FEntity grid
 * through BindData. The unenable button runs UnenableOrg, which validates the checked rows read
 * back from the grid and updates T_ORG_ORGANIZATIONS, after which the grid is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("门店参数设置插件")]
    public class JALMEREN_OrgParamSetting : AbstractDynamicFormPlugIn
    {

        #region 生命周期
        /// <summary>
        /// msg is filled by UnenableOrg only when it returns false. On success the reload shows the
        /// cleared flags as not enabled.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            string msg = "";
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBUNENABLE":
                    if (this.UnenableOrg(ref msg))
                    {
                        this.View.ShowMessage("反启用成功！");
                        this.RefreshForm();
                    }
                    else
                    {
                        this.View.ShowErrMessage(msg);
                    }
                    break;
                case "TBREFRESH":
                    this.RefreshForm();
                    break;

            }
        }


        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.BindData();
        }


        #endregion

        #region 自定义方法
        /// <summary>
        /// Collects the IDs of checked rows whose FIsChain is true and the names of checked rows
        /// whose flag is false. Any checked store that is not enabled refuses the whole operation
        /// and lists each such name on its own line, so no row is updated. With nothing valid
        /// checked it asks for a selection. Otherwise one UPDATE sets FIsChain to 0, so IDs 101 and
        /// 205 give IN (101,205), and a database error comes back through msg.
        /// </summary>
        private bool UnenableOrg(ref string msg)
        {
            msg = "";

            List<int> orgIds = new List<int>();

            List<string> FNoChains = new List<string>();


            DynamicObjectCollection entityCollection = this.GetEntityCollection();


            int i = 0;
            foreach (DynamicObject dobj in entityCollection)
            {
                if (Convert.ToBoolean(dobj["FSelected"]))
                {                    
                    if (Convert.ToBoolean(dobj["FIsChain"]))
                    {
                        orgIds.Add(Convert.ToInt32(dobj["FOrgID_Id"]));
                    }
                    else
                    {
                        //未启用数据将门店名称写入到msg中。
                        FNoChains.Add(((DynamicObject)dobj["FOrgID"])["Name"].ToString());
                    }
                }

                i++;
            }

            if (FNoChains.Count > 0)
            {
                foreach (string noChain in FNoChains)
                {
                    msg += string.Format("组织【{0}】未启用，无法重复操作！{1}", noChain, System.Environment.NewLine);
                }
                return false;
            }

            if (orgIds.Count == 0)
            {
                msg = "请选择反启用的组织";
                return false;
            }

            string sqlStr = string.Format("UPDATE T_ORG_ORGANIZATIONS SET FIsChain = 0 WHERE FORGID IN ({0})", string.Join(",", orgIds));

            try
            {
                DBUtils.Execute(this.Context, sqlStr);
                return true;
            }
            catch (Exception e)
            {
                msg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// ISNULL makes a missing flag 0, so such stores show and count as not enabled. FIsChain
        /// keeps the number that UnenableOrg tests, while FIsChainText holds the display words: 0
        /// maps to not enabled, any other value to enabled.
        /// </summary>
        private void BindData()
        {
            string sql = string.Format(@"SELECT ORG.FORGID, ISNULL(ORG.FIsChain, 0) FISCHAIN FROM T_ORG_ORGANIZATIONS ORG
WHERE ORG.FDOCUMENTSTATUS = 'C'
AND ORG.FFORBIDSTATUS = 'A'
AND ORG.FOrgFormID = 109", this.Context.UserLocale.LCID);


            DynamicObjectCollection orgCollection = DBUtils.ExecuteDynamicObject(this.Context, sql);
            string key = "FEntity";
            View.Model.DeleteEntryData(key);

            int i = 0;
            foreach (DynamicObject dobj in orgCollection)
            {
                int isChain = Convert.ToInt32(dobj["FISCHAIN"]);
                string isChainText = isChain == 0 ? "未启用" : "已启用";


                this.View.Model.CreateNewEntryRow(key);
                this.View.Model.SetValue("FOrgID", dobj["FORGID"], i);
                this.View.Model.SetValue("FIsChainText", isChainText, i);
                this.View.Model.SetValue("FIsChain", isChain, i);
                i++;

            }
        }

        /// <summary>
        /// UpdateView pushes the model rows rebuilt by BindData to the client.
        /// </summary>
        private void RefreshForm()
        {
            this.BindData();
            this.View.UpdateView("FEntity");
        }

        /// <summary>
        /// Returns the live FEntity row objects, so the checkboxes read reflect the user's current
        /// edits.
        /// </summary>
        private DynamicObjectCollection GetEntityCollection()
        {
            //获取单据体属性
            EntryEntity entryEntity = this.View.BillBusinessInfo.GetEntryEntity("FEntity");
            //从Model获取多据体所有行
            return this.View.Model.GetEntityDataObject(entryEntity);

        }
        #endregion
    }
}
