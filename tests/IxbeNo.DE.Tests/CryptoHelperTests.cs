/*
 * Checks the DES and RSA helpers by round-tripping text and by decrypting with a second key, and
 * checks that the SMS code check sends the phone number unchanged. The SMS test stands up a
 * one-shot HTTP server on a loopback port and points the default web proxy at it. That way the
 * outgoing request can be read back and answered without any outside service.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using IxbeNo.DE.Utils;
using Xunit;

namespace IxbeNo.DE.Tests
{
    public class CryptoHelperTests
    {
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
            // keys[1] encrypts and keys[0] decrypts, both from the pair one call to RSAKey
            // returns.
            string secret = KDRSAUtli.Encrypt(plain, keys[1]);
            Assert.Equal(plain, KDRSAUtli.Decrypt(secret, keys[0]));

            // Mono returns the failed padding as bytes where .NET throws: either way no plain text.
            string[] other = KDRSAUtli.RSAKey();
            string wrong;
            try { wrong = KDRSAUtli.Decrypt(secret, other[0]); } catch (CryptographicException) { wrong = null; }
            Assert.NotEqual(plain, wrong);
        }

        [Fact]
        public void VCodeCheckSendsThePhoneAsTyped()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // Port 0 lets the system pick a free port. Pointing the default proxy there makes the
            // check's request arrive as a proxy request, whose request line carries the full URI.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            Task<string> server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    string requestLine = reader.ReadLine();
                    // Headers are skipped up to the blank line; the reply's Content-Length of 13
                    // matches the 13 characters of its JSON body.
                    while (reader.ReadLine() != "") { }
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: 13\r\nConnection: close\r\n\r\n{\"errcode\":0}");
                    client.GetStream().Write(reply, 0, reply.Length);
                    return requestLine;
                }
            });
            try { SMS.CheckVCodeIsRight("+8613800138000", "1234", 1); }
            finally { WebRequest.DefaultWebProxy = proxy; listener.Stop(); }

            string query = new Uri(server.Result.Split(' ')[1]).Query.TrimStart('?');
            var values = query.Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => WebUtility.UrlDecode(p[1]));
            // UrlDecode turns a bare + into a space, so this passes only if the phone number's +
            // was percent-encoded on the way out.
            Assert.Equal("+8613800138000", values["phone"]);
            Assert.Equal("1234", values["vcode"]);
        }
    }
}
