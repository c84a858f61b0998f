// Stand-in for the platform maker's standard modules: which fields of a purchase bill feed the price
// lists' custom dimensions (two base data, two assistant data and two text dimensions; null: none).
using Kingdee.BOS.Core.Metadata.FieldElement;

namespace IxbeNo.SCM.App.Pur.ServicePlugIn.GetPrice
{
    public class PurCustomPriceCfg
    {
        public Field DefBaseDataOId_Field { get; set; }
        public Field DefBaseDataTId_Field { get; set; }
        public Field DefAssistantOId_Field { get; set; }
        public Field DefAssistantTId_Field { get; set; }
        public Field DefTextO_Field { get; set; }
        public Field DefTextT_Field { get; set; }
    }
}
