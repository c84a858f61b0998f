/*
 * Save operation for the material mapping table that registers MaterielMappingSaveValidator with
 * EntityKey FTreeEntity. The validator therefore receives that entry's rows, where its
 * MappingType, ROWID and PARENTROWID lookups apply.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using System.ComponentModel;
namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.MaterielMapping
{
    /// <summary>
    /// 物料映射关系表保存操作插件
    /// </summary>
    [Description("物料映射关系表保存操作插件")]
    public class Save : AbstractOperationServicePlugIn
    {

        /// <summary>
        /// 添加单据体编码唯一性校验器
        /// </summary>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            MaterielMappingSaveValidator cfn = new MaterielMappingSaveValidator();
            cfn.AlwaysValidate = true;
            cfn.EntityKey = "FTreeEntity";    // 执行校验的单据体标识 
            e.Validators.Add(cfn);
        }
    }
}
