// Stand-in for the host platform: the MD5 digest of a text, as lower-case hex of its UTF-8 bytes.
using System.Security.Cryptography;
using System.Text;

namespace Kingdee.BOS.Util
{
    public static class MD5Compute
    {
        public static string GetMD5String(string text)
        {
            using (var md5 = MD5.Create())
            {
                var sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty))) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
