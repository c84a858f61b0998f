/*
 * Wraps KDDESUtil symmetric encryption and decryption around one fixed key held in a constant.
 * Both methods log failures at debug level and return their input unchanged instead of throwing.
 */
using System;

using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.Util;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Utils;


namespace IxbeNo.DE.TALNOVEL.App.Core.Security
{
    //对称加解密程序
    internal class DESEncryptor
    {
        private const string key = "<DES_KEY>";
        /// <summary>
        /// 加密程序
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public string Encrypt(String strPwd)
        {
            try
            {
                return KDDESUtil.Encrypt(strPwd, key); //对称加密算法加密
            }
            catch (Exception e)
            {
                Kingdee.BOS.Log.Logger.Debug("JALMEREN_TALNOVEL", String.Format("Encrpytor.Encrypt秘钥错误！", e.Message));
                // On an exception the plaintext argument itself is returned, so the result equals
                // the input.
                return strPwd;
            }

        }

        /// <summary>
        /// 解密程序
        /// </summary>
        /// <param name="strEncrypt">待解密秘钥</param>
        /// <returns>解密后秘钥</returns>
        public String Decrypt(String strEncrypt)
        {
            try
            {
                return KDDESUtil.Decrypt(strEncrypt, key); //对称解密算法解密
            }
            catch (Exception e)
            {
                Kingdee.BOS.Log.Logger.Debug("JALMEREN_TALNOVEL", String.Format("Encrpytor.Decrypt秘钥错误！", e.Message));
                // Likewise, a value that cannot be decrypted is returned exactly as received.
                return strEncrypt;
            }

        }
    }
}
