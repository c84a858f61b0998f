using System.Data;

namespace IxbeNo.DE.Update.DAL
{
    /// <summary>
    /// Folder mappings: which application a relative patch folder belongs to (sys_foldmap).
    /// </summary>
    public class Sys_FoldMapDAL
    {
        public int SelectALLFoldMap(out DataSet dsResult)
        {
            return DALHelper.Select(DALHelper.Cmd(
                "SELECT relativefile_Url, patch_Appid, patch_Appname FROM sys_foldmap ORDER BY fm_id"),
                out dsResult);
        }
    }
}
