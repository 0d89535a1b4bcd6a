/*
 * Static RSA helpers over RSACryptoServiceProvider that pass keys as XML strings. GenrateKeyPair
 * makes a pair, the byte methods encrypt with the public key and decrypt with the private one, and
 * the string overloads wrap them with UTF-8 text and Base64.
 */
using System.Security.Cryptography;
using System.Text;
using System;
using System.Collections.Generic;

namespace UnityCipher
{
    /// <summary>
    /// RSA暗号の暗号文と復号化
    /// </summary>
    public class RSAEncryption
    {
        /// <summary>
        /// キーペア（鍵ペア）を作成する
        /// </summary>
        /// <param name="keySize">鍵の長さ</param>
        /// <returns>公開鍵と秘密鍵</returns>
        public static KeyValuePair<string, string> GenrateKeyPair(int keySize)
        {

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(keySize);
            string publicKey = rsa.ToXmlString(false);
            string privateKey = rsa.ToXmlString(true);
            // Key holds the public-only XML and Value holds the XML that also carries the private
            // parameters.
            return new KeyValuePair<string, string>(publicKey, privateKey);
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        public static string Encrypt(string plane, string publicKey)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plane), publicKey));
        }


        /// <summary>
        /// 暗号化
        /// </summary>
        public static byte[] Encrypt(byte[] src, string publicKey)
        {
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider())
            {
                provider.FromXmlString(publicKey);
                // false selects PKCS#1 v1.5 padding, which limits input to the key size in bytes
                // minus 11, for example 245 bytes for a 2048-bit key.
                return provider.Encrypt(src, false);
            }
        }

        /// <summary>
        /// 復号化
        /// </summary>
        public static string Decrypt(string encrtpted, string privateKey)
        {
            byte[] dencrypted = Decrypt(Convert.FromBase64String(encrtpted), privateKey);
            return Encoding.UTF8.GetString(dencrypted);
        }

        /// <summary>
        /// 復号化
        /// </summary>
        public static byte[] Decrypt(byte[] src, string privateKey)
        {
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider())
            {
                provider.FromXmlString(privateKey);
                // The padding must match the encrypt side; a wrong key or altered data makes this
                // throw CryptographicException.
                return provider.Decrypt(src, false);
            }
        }
    }
}
