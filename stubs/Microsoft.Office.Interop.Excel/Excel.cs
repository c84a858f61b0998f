// Stand-in for the Office Excel interop assembly: the members 033's ExportAttachments calls, so it
// compiles. Nothing implements them: the program asks COM for Excel by class id, which Mono can't start
// (DllNotFoundException: ole32.dll), before any try of the code, so each such call fails there. Values Excel hands back untyped are dynamic, as under embedded
// interop types.
namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        bool Visible { get; set; }
        Workbooks Workbooks { get; }
        int Hwnd { get; }
        void Quit();
    }

    public interface Workbooks
    {
        Workbook Add(object Template);
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended,
            object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad);
    }

    public interface Workbook
    {
        Sheets Worksheets { get; }
        void Save();
    }

    public interface Sheets
    {
        dynamic this[object Index] { get; }
        object Add(object Before, object After, object Count, object Type);
    }

    public interface Worksheet
    {
        string Name { get; set; }
        Range Cells { get; }
        Range Range { get; }
        OLEObjects OLEObjects(object Index);
        void SaveAs(string Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup,
            object AddToMru, object TextCodepage, object TextVisualLayout, object Local);
    }

    public interface Range
    {
        dynamic this[object RowIndex, object ColumnIndex] { get; set; }
        object RowHeight { get; set; }
        object Value2 { get; set; }
        object Left { get; }
        object Top { get; }
        object Width { get; }
        object Height { get; }
        object Select();
    }

    public interface OLEObjects
    {
        object Add(object ClassType = null, object Filename = null, object Link = null, object DisplayAsIcon = null, object IconFileName = null,
            object IconIndex = null, object IconLabel = null, object Left = null, object Top = null, object Width = null, object Height = null);
    }

    public interface OLEObject
    {
        object Select(object Replace);
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1,
        xlShared = 2,
        xlExclusive = 3
    }
}
