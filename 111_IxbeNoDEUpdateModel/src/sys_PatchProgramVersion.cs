/*
 * Records which patch one host of a shop is running for an application: the shop id, a record id,
 * the host's IP, MAC and name, the application id, the patch number, the package MD5 string and
 * the upgrade completion time. Each property simply reads and writes its private field.
 */
using System;

namespace IxbeNo.DE.Update.Model
{
    public class sys_PatchProgramVersion
    {
        private int _shopid = 0;
        /// <summary>
        /// 门店ID
        /// </summary>
        public int shopId
        {
            get { return _shopid; }
            set { _shopid = value; }
        }
        private long _p_id = 0;
        /// <summary>
        /// p_id
        /// </summary>
        public long p_id
        {
            get { return _p_id; }
            set { _p_id = value; }
        }

        private string _hostIP = null;
        /// <summary>
        /// 主机IP
        /// </summary>
        public string hostIP
        {
            get { return _hostIP; }
            set { _hostIP = value; }
        }

        private string host_Mac = null;
        /// <summary>
        /// 主机MAC
        /// </summary>
        public string hostMAC
        {
            get { return host_Mac; }
            set { host_Mac = value; }
        }

        private string host_Name = null;
        /// <summary>
        /// 主机名
        /// </summary>
        public string hostName
        {
            get { return host_Name; }
            set { host_Name = value; }
        }

        /// <summary>
        /// Typed byte, so application ids here range from 0 to 255, while PatchAppInfo and
        /// Sys_PatchInfoDetail hold them as int; copying from those needs an explicit cast, and a
        /// value above 255 will not fit.
        /// </summary>
        private byte patchappid = 0;
        /// <summary>
        /// 补丁所属应用ID
        /// </summary>
        public byte patch_appid
        {
            get { return patchappid; }
            set { patchappid = value; }
        }

        private string _patchversion = null;
        /// <summary>
        /// patch号
        /// </summary>
        public string patchVersion
        {
            get { return _patchversion; }
            set { _patchversion = value; }
        }

        private string _fileversion = null;
        /// <summary>
        /// patch包文件MD5码
        /// </summary>
        public string fileVersion
        {
            get { return _fileversion; }
            set { _fileversion = value; }
        }

        /// <summary>
        /// Holds DateTime.MinValue until assigned, since the field has no initializer.
        /// </summary>
        private DateTime _upgrade_time;
        /// <summary>
        /// 升级完成时间
        /// </summary>
        public DateTime upgradeTime
        {
            get { return _upgrade_time; }
            set { _upgrade_time = value; }
        }
    }
}
