// Stand-in for the host platform: a row of data read by column name (a list's selected row).
namespace Kingdee.BOS.Orm.DataEntity
{
    public interface IDataRow
    {
        object this[string propertyName] { get; set; }

        /// <summary>Whether the row has the column.</summary>
        bool ColumnContains(string propertyName);
    }
}
