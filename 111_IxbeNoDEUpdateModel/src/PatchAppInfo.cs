/*
 * Pairs the numeric id of an application system that owns patches with its name, both as plain
 * get/set properties over private fields.
 */
namespace IxbeNo.DE.Update.Model
{
    public   class PatchAppInfo
    {
        /// <summary>
        /// An unset instance reports id 0 and a null name.
        /// </summary>
        private int _patch_appid=0;
        /// <summary>
        /// 补丁所属应用系统
        /// </summary>
        public int patch_Appid
        {
            get { return _patch_appid; }
            set { _patch_appid = value; }
        }
        private string _patch_appname=null;
        /// <summary>
        /// 补丁所属应用系统名称
        /// </summary>
        public string patch_Appname
        {
            get { return _patch_appname; }
            set { _patch_appname = value; }
        }
    }
}
