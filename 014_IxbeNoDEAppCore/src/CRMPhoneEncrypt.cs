using IxbeNo.DE.Core;

namespace IxbeNo.DE.App.Core
{
    /// <summary>
    /// 会员手机号的加解密：库中手机号以 EncryptHelper 的 TCP 编码保存；同一号码加密结果相同，可直接用于查询条件
    /// </summary>
    public static class CRMPhoneEncrypt
    {
        /// <summary>
        /// 加密手机号；keepEncrypted 为 true 时，已是密文的值原样返回（避免重复加密）
        /// </summary>
        public static string Encrypt(string phone, bool keepEncrypted = false)
        {
            if (string.IsNullOrEmpty(phone))
                return phone;
            if (keepEncrypted && TryDecrypt(phone) != null)
                return phone;
            return EncryptHelper.TcpEncode(phone);
        }

        /// <summary>
        /// 解密手机号；未加密的旧数据原样返回
        /// </summary>
        public static string Decrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return TryDecrypt(value) ?? value;
        }

        private static string TryDecrypt(string value)
        {
            try
            {
                return EncryptHelper.TcpDecode(value);
            }
            catch
            {
                return null;
            }
        }
    }
}
