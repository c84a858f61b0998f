/*
 * Declares what each node of a material tree exposes: parent and own material ids, material number
 * and name, and unit id, number, name and quantity.
 */
namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcWorkShop
{
    //树形结构声明接口
    public interface ITreeRoute
    {
        long parentMaterialId { get; set; }

        long materialId { get; set; }

        string materialNumber { get; set; }

        string materialName { get; set; }

        int unitId { get; set; }

        string unitNumber { get; set; }

        string unitName { get; set; }

        decimal unitQty { get; set; }
    }
}
