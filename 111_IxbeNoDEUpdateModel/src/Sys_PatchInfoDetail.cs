/*
 * Describes one downloadable patch package: its version number, package file name and location,
 * checksum string, the relative path its contents update and the owning application id. Every
 * property is a plain get/set over a private field with no validation, so any value, null
 * included, passes through unchanged.
 */
namespace IxbeNo.DE.Update.Model
{
    public class Sys_PatchInfoDetail
    {
        private string _patch_No = null;
        /// <summary>
        /// 补丁版本号
        /// </summary>
        public string patch_No
        {
            get { return _patch_No; }
            set { _patch_No = value; }
        }

        private string _patch_Filename = null;
        /// <summary>
        /// 补丁包名
        /// </summary>
        public string patch_Filename
        {
            get { return _patch_Filename; }
            set { _patch_Filename = value; }
        }

        private string _patch_Url = null;
        /// <summary>
        /// 补丁包地址
        /// </summary>
        public string patch_Url
        {
            get { return _patch_Url; }
            set { _patch_Url = value; }
        }

        /// <summary>
        /// Stored as given; nothing here computes or compares a hash.
        /// </summary>
        private string _fileMD5 = null;
        /// <summary>
        /// 补丁包校验码
        /// </summary>
        public string fileMD5
        {
            get { return _fileMD5; }
            set { _fileMD5 = value; }
        }

        private string _relativefile_Url = null;
        /// <summary>
        /// 补丁内容更新的相对地址
        /// </summary>
        public string relativefile_Url
        {
            get { return _relativefile_Url; }
            set { _relativefile_Url = value; }
        }

        /// <summary>
        /// Defaults to 0 while unset; every string field here defaults to null.
        /// </summary>
        private int _patch_Appid = 0;
        /// <summary>
        /// 补丁所属应用系统
        /// </summary>
        public int patch_Appid
        {
            get { return _patch_Appid; }
            set { _patch_Appid = value; }
        }
    }
}
