/*
 * Runs the edit form for one settlement type record. When a record is new, it fills the sort index
 * FBLNCTYPEINDEX with one more than the largest BLNCTYPEINDEX in T_BD_SETTLETYPE. On each bind it
 * remembers the current FNumber. Before saving it issues a new index if FNumber changed since that
 * bind, then checks the record against T_BD_SETTLETYPE for three things: a duplicate index, a
 * second active POS default, and a category left with no active default pay mode. Each failed
 * check shows a notice and sets Cancel. When no check failed and another active record in the same
 * category is already the default, it clears that flag on the other records in the category.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    [Description("结算方式维护单据插件")]
    public class SettleTypeEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 修改前的编码
        /// </summary>
        private string beforeChangeNumber;

        /// <summary>
        /// 数据初始化
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            // 加载默认值
            base.AfterBindData(e);
            // 加载排列序号
            this.IncreaseBlncIndex();
        }

        /// <summary>
        /// 加载排列序号
        /// </summary>
        private void IncreaseBlncIndex()
        {
            // The index is written straight into the model, so later reads of FBLNCTYPEINDEX, such
            // as the one in BeforeSave, see the new number.
            long lBlncIndex = this.GetBlncIndex();
            this.Model.SetValue("FBLNCTYPEINDEX", lBlncIndex);
        }

        /// <summary>
        /// 获取连续递增序号
        /// </summary>
        /// <returns></returns>
        private long GetBlncIndex()
        {
            // 查询“结算方式维护”表排列属性的最大值并+1
            string sSql = "SELECT MAX(BLNCTYPEINDEX) + 1 AS BLNCTYPEINDEX FROM T_BD_SETTLETYPE ";
            // 0 is passed as the default for the scalar. For example, with 7 as the largest
            // BLNCTYPEINDEX the query returns 8, which becomes this record's index.
            return DBUtils.ExecuteScalar<long>(this.Context, sSql, 0);
        }

        /// <summary>
        /// 界面显示时
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            // 获取修改前的编码
            this.beforeChangeNumber = this.Model.GetValue("FNumber") == null ? "" : this.Model.GetValue("FNumber").ToString();
        }

        /// <summary>
        /// 保存前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);

            string sFNumber = "";
            // The index is read here so that an unchanged FNumber keeps the value the user
            // entered; it is replaced below only when the number changed. A null field converts to
            // 0.
            long lBlncIndex = Convert.ToInt64(this.Model.GetValue("FBLNCTYPEINDEX"));

            if (this.Model.GetValue("FNumber") != null)
            {
                sFNumber = this.Model.GetValue("FNumber").ToString();

                // 判断修改是否修改了编码
                if (!this.beforeChangeNumber.Equals(sFNumber))
                {
                    // Because the stored number is updated first, a later BeforeSave with the same
                    // FNumber, for instance after a cancelled save, keeps the index issued here
                    // instead of drawing another one.
                    this.beforeChangeNumber = sFNumber;

                    // 加载排列序号
                    this.IncreaseBlncIndex();
                    // Reads the model again so the duplicate check below uses the new value, e.g.
                    // 8 when the largest existing index was 7.
                    lBlncIndex = Convert.ToInt64(this.Model.GetValue("FBLNCTYPEINDEX"));
                }
            }

            // True when another record whose FNumber differs already uses this index. When FNumber
            // was null, sFNumber is empty, so any record with a non-empty number and this index
            // counts.
            if (this.CheckBlncIndex(lBlncIndex, sFNumber))
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("餐饮POS排列序号重复，请重新输入!", "016103000000766", SubSystemType.SYC), "", Kingdee.BOS.Core.DynamicForm.MessageBoxType.Notice);
                // Setting Cancel does not stop the remaining checks, so a single save attempt can
                // show several notices.
                e.Cancel = true;
            }

            // Returns a non-empty name only when this record is marked as POS default and another
            // active record is as well.
            string settlename = SelAutoPosPayType();
            if (settlename != "")
            {
                this.View.ShowErrMessage(
                    ResManager.LoadKDString(string.Format("\"{0}\"已设定\"前台POS默认填充结算方式\"，不允许设置多个!", settlename),
                        "016103000000766", SubSystemType.SYC), "", Kingdee.BOS.Core.DynamicForm.MessageBoxType.Notice);
                e.Cancel = true;
            }

            // False only when this record is not the category default and no other active record
            // in the same FSETTLECATEGORY is.
            if (!bAutoPayType())
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("同一结算方式类别下，必须设定一个\"类别默认结算方式\",请在\"餐饮\"页签中进行勾选!", "016103000000766", SubSystemType.SYC), "", Kingdee.BOS.Core.DynamicForm.MessageBoxType.Notice);
                e.Cancel = true;
            }
            string paytypename = SelAutoPayType();
            // paytypename is non-empty only when this record has FISDEFPAYMODE set and another
            // active record in its category has it too.
            if (paytypename != "" && !e.Cancel)
            {
                // This update runs straight away inside BeforeSave, only when no earlier check
                // has set Cancel.
                CancelDefSettleType();
                // The message names only the first conflicting record that was found, in the form
                // [number-name].
                string displayInfo = string.Format("保存成功！由于同一\"结算方式类别\"下不允许设置多个\"类别默认结算方式\"；已覆盖并取消\"{0}\"的\"类别默认结算方式\"。", paytypename);
                this.View.ShowMessage(ResManager.LoadKDString(displayInfo, "016035000000005", SubSystemType.SYC), Kingdee.BOS.Core.DynamicForm.MessageBoxType.Notice);
            }
        }

        /// <summary>
        /// Returns "[number-name]" for the first active record (FFORBIDSTATUS 'A') other than this
        /// one that has FISPOSDEFSETTLEMODE set. It returns an empty string when this record is not
        /// the POS default or when no such record exists. The LEFT JOIN keeps records that have no
        /// row in T_BD_SETTLETYPE_L.
        /// </summary>
        private string SelAutoPosPayType()
        {
            string name = "";
            bool bisposdefault = Convert.ToBoolean(this.Model.GetValue("FISPOSDEFSETTLEMODE"));
            if (bisposdefault)
            {
                int id = Convert.ToInt32(this.View.Model.GetPKValue());
                string sSql = string.Format(
                    "/*dialect*/SELECT a.FNumber,b.FName FROM T_BD_SETTLETYPE a LEFT JOIN T_BD_SETTLETYPE_L b ON b.FID=a.FID WHERE FISPOSDEFSETTLEMODE=1 AND FFORBIDSTATUS='A' AND a.FID<>{0}", id);
                DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(this.Context, sSql);
                if (objs != null && objs.Count > 0)
                {
                    name = string.Format("[{0}-{1}]", objs[0]["FNumber"], objs[0]["FName"]);
                }
            }

            return name;
        }

        /// <summary>
        /// Returns true when this record is itself the category default, or when at least one other
        /// active record with the same FSETTLECATEGORY is. For example, unticking the only default
        /// in category 2 gives a count of 0 and returns false.
        /// </summary>
        private bool bAutoPayType()
        {
            bool btemp = false;
            bool b = Convert.ToBoolean(this.Model.GetValue("FISDEFPAYMODE"));
            string sSql = string.Empty;
            if (!b)
            {
                int iSettleCategory = Convert.ToInt32(this.Model.GetValue("FSETTLECATEGORY"));
                int id = Convert.ToInt32(this.View.Model.GetPKValue());
                sSql = string.Format("/*dialect*/SELECT count(1) FROM T_BD_SETTLETYPE WHERE FISDEFPAYMODE=1 AND FFORBIDSTATUS='A' AND FSETTLECATEGORY = {0} AND FID<>{1}", iSettleCategory, id);
                int count = DBUtils.ExecuteScalar<int>(this.Context, sSql, 0);
                if (count > 0)
                {
                    btemp = true;
                }
            }
            else
            {
                btemp = true;
            }
            return btemp;
        }

        /// <summary>
        /// Works like SelAutoPosPayType but for the per-category default. When this record has
        /// FISDEFPAYMODE set, it returns "[number-name]" for the first other active record in the
        /// same FSETTLECATEGORY that has it too; otherwise it returns an empty string.
        /// </summary>
        private string SelAutoPayType()
        {
            string name = "";
            bool b = Convert.ToBoolean(this.Model.GetValue("FISDEFPAYMODE"));
            if (b)
            {
                int iSettleCategory = Convert.ToInt32(this.Model.GetValue("FSETTLECATEGORY"));
                int id = Convert.ToInt32(this.View.Model.GetPKValue());
                string sSql = string.Format(
                    "/*dialect*/SELECT a.FID,a.FNumber,b.FName FROM T_BD_SETTLETYPE a LEFT JOIN T_BD_SETTLETYPE_L b ON b.FID=a.FID WHERE a.FISDEFPAYMODE=1 AND a.FFORBIDSTATUS='A' AND a.FSETTLECATEGORY = {0} AND a.FID<>{1} ", iSettleCategory, id);
                DynamicObjectCollection objs = DBUtils.ExecuteDynamicObject(this.Context, sSql);
                if (objs != null && objs.Count > 0)
                {
                    name = string.Format("[{0}-{1}]", objs[0]["FNumber"], objs[0]["FName"]);
                }
            }
            return name;
        }

        /// <summary>
        /// Clears FISDEFPAYMODE on every other record in this record's category, whatever their
        /// FFORBIDSTATUS, so this record is left as the only default in that category.
        /// </summary>
        private void CancelDefSettleType()
        {
            int iSettleCategory = Convert.ToInt32(this.Model.GetValue("FSETTLECATEGORY"));
            int id = Convert.ToInt32(this.View.Model.GetPKValue());
            string sSql = string.Format(
                "/*dialect*/UPDATE T_BD_SETTLETYPE SET FISDEFPAYMODE=0 WHERE FSETTLECATEGORY={0} AND FID<>{1}",
                iSettleCategory, id);
            DBUtils.Execute(this.Context, sSql);
        }

        /// <summary>
        /// TOP 1 1 returns 1, which is read as true; an empty result falls back to false. FNumber
        /// goes in as a parameter, and a null value becomes an empty string.
        /// </summary>
        private bool CheckBlncIndex(long lBlncIndex, string sFNumber)
        {
            string sSql = string.Format("SELECT TOP 1 1 FROM T_BD_SETTLETYPE WHERE BLNCTYPEINDEX = {0} AND FNUMBER <> @FNumber", lBlncIndex);

            return DBUtils.ExecuteScalar<bool>(this.Context, sSql, false, new SqlParam("@FNumber", KDDbType.String, sFNumber ?? ""));
        }
    }
}
