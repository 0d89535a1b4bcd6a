/*
 * Password-based Rijndael encryption in CBC mode with PKCS7 padding. Each Encrypt derives a key
 * from the password and a fresh random salt with Rfc2898DeriveBytes, generates a random IV, and
 * returns salt, IV and ciphertext joined in that order. Decrypt cuts the same pieces off the front
 * and rebuilds the key. The sizes live in static fields shared by every call, so
 * UpdateEncryptionKeySize affects all later encryption and decryption, and data decodes only with
 * the sizes it was made with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;


namespace UnityCipher
{
    /// <summary>
    /// Rijndael暗号の暗号生成と復号化
    /// </summary>
    public class RijndaelEncryption
    {
        /**********************************************************************/
        #region private property

        /// <summary>
        /// バッファのキーサイズ
        /// </summary>
        static private int BufferKeySize = 32;

        /// <summary>
        /// ブロックサイズ
        /// </summary>
        static private int BlockSize = 256;

        /// <summary>
        /// 鍵サイズ
        /// </summary>
        static private int KeySize = 256;

        /// <summary>
        /// RijndaelManaged作成
        /// </summary>
        static private RijndaelManaged SetupRijndaelManaged
        {
            // Each get builds a new instance with no key, so the caller owns it and disposes it
            // with using.
            get
            {
                RijndaelManaged rij = new RijndaelManaged
                {
                    BlockSize = RijndaelEncryption.BlockSize,
                    KeySize = RijndaelEncryption.KeySize,
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                };

                return rij;
            }
        }
        #endregion // private property


        /**********************************************************************/
        #region public method

        /// <summary>
        /// 暗号鍵情報を更新
        /// </summary>
        public static void UpdateEncryptionKeySize(int bufferKeySize = 32, int blockSize = 256, int keySize = 256)
        {
            // Decrypt reads the IV as BufferKeySize bytes and the key is derived as BufferKeySize
            // bytes, so the defaults fit together: 32 bytes equals 256 bits for both block and
            // key.
            RijndaelEncryption.BufferKeySize = bufferKeySize;
            RijndaelEncryption.BlockSize = blockSize;
            RijndaelEncryption.KeySize = keySize;
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        public static string Encrypt(string plane, string password)
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plane), password));
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <remarks>
        /// 暗号化後、復号に必要な情報を暗号文の先頭に付ける
        /// 「復号キー生成時の乱数」＋「初期化ベクトル」＋「暗号文」
        /// </remarks>
        public static byte[] Encrypt(byte[] src, string password)
        {
            using (RijndaelManaged rij = SetupRijndaelManaged)
            {
                // The int overload generates a random salt of that many bytes, so encrypting the
                // same text twice gives different output.
                Rfc2898DeriveBytes keygen = new Rfc2898DeriveBytes(password, RijndaelEncryption.BufferKeySize);

                byte[] passwordBytes = new byte[RijndaelEncryption.BufferKeySize];
                passwordBytes = keygen.Salt;
                byte[] keyBytes = keygen.GetBytes(RijndaelEncryption.BufferKeySize);

                rij.Key = keyBytes;
                rij.GenerateIV();

                using (ICryptoTransform encryptor = rij.CreateEncryptor(rij.Key, rij.IV))
                {
                    byte[] encryptBytes = encryptor.TransformFinalBlock(src, 0, src.Length);
                    // Layout example with the defaults: 32 salt bytes, 32 IV bytes, then
                    // ciphertext padded to 32-byte blocks, so 10 bytes of plaintext become 96
                    // bytes and a 128-character Base64 string.
                    List<byte> results = new List<byte>(passwordBytes);
                    results.AddRange(rij.IV);
                    results.AddRange(encryptBytes);
                    return results.ToArray();

                }
            }
        }

        /// <summary>
        /// 復号化
        /// </summary>
        public static string Decrypt(string encrtpted, string password)
        {
            byte[] dencrypted = Decrypt(Convert.FromBase64String(encrtpted), password);
            return Encoding.UTF8.GetString(dencrypted);
        }

        /// <summary>
        /// 復号化
        /// </summary>
        /// <remarks>
        /// 暗号文先頭から、鍵生成時の乱数、初期化ベクトルを取り出し、残りを復号する
        /// 「復号キー生成時の乱数バッファ」＋「初期化ベクトルバッファ」＋「暗号文」
        /// </remarks>
        public static byte[] Decrypt(byte[] src, string password)
        {
            using (RijndaelManaged rij = SetupRijndaelManaged)
            {
                // Input shorter than twice BufferKeySize makes GetRange throw ArgumentException
                // before any decryption.
                List<byte> source = new List<byte>(src);
                // 復号パスワードの生成に使用する乱数バッファを取り出す
                List<byte> passwordBytes = source.GetRange(0, RijndaelEncryption.BufferKeySize);
                // 復号ベクトルバッファを取り出す
                List<byte> vector = source.GetRange(RijndaelEncryption.BufferKeySize, RijndaelEncryption.BufferKeySize);
                rij.IV = vector.ToArray();
                // パスワードと乱数バッファから復号キーを生成する
                byte[] keyBytes = new Rfc2898DeriveBytes(password, passwordBytes.ToArray()).GetBytes(RijndaelEncryption.BufferKeySize);
                // The key is rebuilt from the same password and the stored salt; a wrong password
                // usually fails the PKCS7 padding check and throws CryptographicException.
                rij.Key = keyBytes;
                // 暗号バッファを抜き取る
                byte[] decryptBytes = source.GetRange(RijndaelEncryption.BufferKeySize * 2, source.Count - (RijndaelEncryption.BufferKeySize * 2)).ToArray();

                using (ICryptoTransform decryptor = rij.CreateDecryptor(rij.Key, rij.IV))
                {
                    return decryptor.TransformFinalBlock(decryptBytes, 0, decryptBytes.Length);
                }
            }
        }

        #endregion // public method

    }
}
