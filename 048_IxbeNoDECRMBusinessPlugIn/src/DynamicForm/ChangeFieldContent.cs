/*
 * Builds an embedded editor for one field, plus the chain of fields it depends on, copied from
 * another form's metadata, and fills it with the stored value of one guest card record. The
 * opener's FormId, FieldKey and FPKValue parameters are parsed by GetFieldMetadata, which each
 * setup hook calls and which returns early once metadata is loaded. OnSetBusinessInfo adds the
 * field copies and fills _fieldList. OnSetLayoutInfo then reads that list to add matching
 * appearances to _fieldAppList, so it depends on the earlier hook. AfterBindData stacks the
 * appearances in FPanel and loads the value with a direct query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.CRM.Business.PlugIn.DynamicForm
{


    /// <summary>
    /// 修改会员字段内容动态表单插件
    /// </summary>
    public class ChangeFieldContent : AbstractDynamicFormPlugIn
    {

        /// <summary>
        /// Fields added by CreateField: the requested field first, then each field reached through
        /// its ControlFieldKey chain.
        /// </summary>
        private List<Field> _fieldList = new List<Field>();

        /// <summary>
        /// Appearance copies in the same order as _fieldList, except for fields that have no
        /// appearance in the source layout; addCtrl treats entry 0 as the main field.
        /// </summary>
        private List<FieldAppearance> _fieldAppList = new List<FieldAppearance>();


        private LayoutInfo _currentBillLayoutInfo;

        private BusinessInfo _currentBillBusinessInfo;

        //上级页面传递参数
        private string formId;
        private FormMetadata _metadata;
        private string fieldKey;
        private long pkValue;

        public override void OnInitialize(InitializeEventArgs e)
        {
            GetFieldMetadata();
            base.OnInitialize(e);
        }

        private void GetFieldMetadata()
        {
            // Parameters and metadata are read only once; later calls from other hooks return
            // here.
            if (_metadata != null)
            { return; }

            if (View.OpenParameter.GetCustomParameter("FormId") != null)
            {
                formId = View.OpenParameter.GetCustomParameter("FormId").ToString();
                
	
            }

            if (View.OpenParameter.GetCustomParameter("FieldKey") != null)
            {
                fieldKey = View.OpenParameter.GetCustomParameter("FieldKey").ToString();

 
            }

            if (View.OpenParameter.GetCustomParameter("FPKValue") != null)
            {
                // FPKValue is converted with Convert.ToInt64; if the parameter is absent, pkValue
                // stays 0.
                pkValue = Convert.ToInt64(View.OpenParameter.GetCustomParameter("FPKValue"));


            }
        
        
            _metadata = GetFormMetadata(formId);


        }

        /// <summary>
        /// Reads the source form's metadata from FormMetaDataCache.
        /// </summary>
        private FormMetadata GetFormMetadata(string strFormId)
        {


            // 取客户端元数据
            return FormMetaDataCache.GetCachedFormMetaData(this.View.Context, strFormId) as FormMetadata;
           
        }

        /// <summary>
        /// 加载编辑界面
        /// </summary>
        private void addCtrl()
        {

            int lcid = this.View.Context.UserLocale.LCID;
            LayoutInfo otherLayout = new LayoutInfo();
            Container container = this.View.GetControl<Container>("FPanel");
            int top = 0;
            // The first appearance sits at top 0 with no label. Each later one gets the
            // parent-data caption and an 85-wide label, and sits at the previous top plus the
            // previous height plus 10. For example, heights 22 and 22 give tops 0, 32 and 64. All
            // are placed at left 0 with width 250, and their EntityKey and Container are cleared
            // before they are added to FPanel.
            for (int i = 0; i < _fieldAppList.Count; i++)
            {

                FieldAppearance fieldAppearance = _fieldAppList[i];
                if (i != 0)
                {
                    //修改字段标题
                    fieldAppearance.Caption[lcid] = ResManager.LoadKDString("┗上级资料：", "002014030004372", SubSystemType.BOS, new object[0]);

                    top += (int)_fieldAppList[i - 1].Height + 10;
                    fieldAppearance.LabelWidth[lcid] = "85";
                }

                else
                {
                    fieldAppearance.LabelWidth[lcid] = "0";

                }
                fieldAppearance.Top[lcid] = top.ToString();
                fieldAppearance.Left[lcid] = "0";
                fieldAppearance.Width[lcid] = "250";
                fieldAppearance.EntityKey = null;
                fieldAppearance.Container = null;
                otherLayout.Add(fieldAppearance);
            }
            container.AddControls(otherLayout);
        }

        /// <summary>
        /// Controls are placed first, so that the field editor exists when its value is set and
        /// refreshed.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {

            //界面自定义
            addCtrl();

            //加载值
            Model.SetValue(fieldKey, GetFieldValue(fieldKey, pkValue));
            View.UpdateView(fieldKey);
        }

        public override void OnSetBusinessInfo(SetBusinessInfoArgs e)
        {

            GetFieldMetadata();
            //1、元数据
            _currentBillBusinessInfo = ObjectUtils.CreateCopy(View.OpenParameter.FormMetaData.BusinessInfo) as BusinessInfo;
            // Adds the requested field, and its control-field chain, to the business info that is
            // built from this form's own metadata, then passes the result as both BusinessInfo and
            // BillBusinessInfo.
            CreateField(fieldKey);
            e.BusinessInfo = _currentBillBusinessInfo;
            e.BillBusinessInfo = _currentBillBusinessInfo;
            base.OnSetBusinessInfo(e);
        }

        private void CreateField(string strKey)
        {
            // The field taken from the source form is attached to entity 0 of this form. Its
            // update actions are cleared, and a base-data field gets an empty Filter.
            Field field = (Field)ObjectUtils.CreateCopy(_metadata.BusinessInfo.GetField(strKey));
            field.EntityKey = _currentBillBusinessInfo.GetEntity(0).Key;
            field.Entity = _currentBillBusinessInfo.GetEntity(0);
            if (!ListUtils.IsEmpty(field.UpdateActions))
            {
                field.UpdateActions.Clear();
            }
            if (field is BaseDataField)
            {
                ((BaseDataField)field).Filter = "";
            }
            _currentBillBusinessInfo.Add(field);
            _fieldList.Add(field);

            // Recursion follows ControlFieldKey. For example, a field whose control field is F2
            // adds F2 next. A DecimalField ends the chain.
            if (!StringUtils.IsEmpty(field.ControlFieldKey) && !(field is DecimalField))
            {
                CreateField(field.ControlFieldKey);
            }

        }

        /// <summary>
        /// 2、元数据布局
        /// </summary>
        /// <param name="e"></param>
        public override void OnSetLayoutInfo(SetLayoutInfoArgs e)
        {
            GetFieldMetadata();
            // Adds one appearance per field in _fieldList, so OnSetBusinessInfo must already have
            // filled that list.
            _currentBillLayoutInfo = ObjectUtils.CreateCopy(View.OpenParameter.FormMetaData.GetLayoutInfo()) as LayoutInfo;
            foreach (var field in _fieldList)
            {
                CreateFieldApp(field.Key);

            }
            e.BillLayoutInfo = _currentBillLayoutInfo;
            e.LayoutInfo = _currentBillLayoutInfo;
            base.OnSetLayoutInfo(e);
        }

        private void CreateFieldApp(string strKey)
        {

            FieldAppearance fieldApp = ObjectUtils.CreateCopy(_metadata.GetLayoutInfo().GetAppearance(strKey)) as FieldAppearance;
            // A field with no appearance in the source layout is skipped, so _fieldAppList can be
            // shorter than _fieldList.
            if (fieldApp == null)
            {
                return;
            }
            // Binds the appearance to the field instance that was added to this form's business
            // info, not to the source form's field.
            fieldApp.Field = _currentBillBusinessInfo.GetField(strKey);
            _currentBillLayoutInfo.Add(fieldApp);

            _fieldAppList.Add(fieldApp);


        }

        /// <summary>
        /// 获得字段值
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        private object GetFieldValue(string fieldKey, long pkvalue)
        {

            string sql = string.Empty;
            // FDESCRIPTION, matched in any case, is read from T_CRM_GUESTCARD_L. Any other key is
            // used as the column name in T_CRM_GUESTCARD, and both queries filter by FID.
            switch (fieldKey.ToLower())
            {
                case "fdescription":
                    sql = string.Format(@"/*dailect*/select FDESCRIPTION from T_CRM_GUESTCARD_L where FID={0};", pkvalue);
                    break;
                default:
                    sql = string.Format(@"/*dailect*/select {0} from T_CRM_GUESTCARD where FID={1};", fieldKey, pkvalue);
                    break;
            }


            DynamicObjectCollection dyCollection = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam[0]);
            // With no row, the result is an empty string; otherwise it is the column named
            // fieldKey from the first row.
            if (dyCollection.Count <= 0)
            {
                return string.Empty;

            }
            return dyCollection[0][fieldKey];


        }
    }
}
