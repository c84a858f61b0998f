using System;
using System.Security.Cryptography;
using IxbeNo.DE.Utils;
using Xunit;

namespace IxbeNo.DE.Tests
{
    public class CryptoHelperTests
    {
        /// <summary>
        /// DES takes an 8-byte key, passed here as Base64.
        /// </summary>
        private static readonly string DesKey = Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });

        [Fact]
        public void DesRoundTripsAndRefusesAnotherKey()
        {
            string secret = KDDESUtil.Encrypt("device-0001|门店", DesKey);
            Assert.Equal("device-0001|门店", KDDESUtil.Decrypt(secret, DesKey));

            string otherKey = Convert.ToBase64String(new byte[] { 8, 7, 6, 5, 4, 3, 2, 1 });
            Assert.ThrowsAny<CryptographicException>(() => KDDESUtil.Decrypt(secret, otherKey));
        }

        [Fact]
        public void RsaRoundTripsAndRefusesAnotherKey()
        {
            string[] keys = KDRSAUtli.RSAKey();
            string plain = new string('x', 300);
            // keys[1] encrypts and keys[0] decrypts, in the order RSAKey returns them.
            string secret = KDRSAUtli.Encrypt(plain, keys[1]);
            Assert.Equal(plain, KDRSAUtli.Decrypt(secret, keys[0]));

            // Mono returns the failed padding as bytes where .NET throws: either way no plain text.
            string[] other = KDRSAUtli.RSAKey();
            string wrong;
            try { wrong = KDRSAUtli.Decrypt(secret, other[0]); } catch (CryptographicException) { wrong = null; }
            Assert.NotEqual(plain, wrong);
        }
    }
}
