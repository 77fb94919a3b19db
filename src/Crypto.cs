/*
 * Turns text into Base64 ciphertext and back using RC2. Encrypt goes through EncryptRC2 and
 * SymmetricEncrypt: the text becomes UTF-8 bytes, is encrypted with a 40-bit key from
 * PasswordToKey(KEY) and a new 8-byte IV, and is Base64-encoded. Decrypt runs the same steps in
 * reverse. Decrypt turns any failure into an empty string instead of throwing. Both directions
 * derive the key and IV the same way on every call, so they stay in step only while KEY is
 * unchanged.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace JallaVio
{
    /// <summary>
    /// 加密解密
    /// </summary>
    static class Crypto
    {
        /// <summary>
        /// Never used directly as a cipher key; it is hashed by PasswordToKey on every call, so
        /// changing these bytes changes the effective key in both directions.
        /// </summary>
        private static byte[] KEY = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary> 加密
        /// </summary>
        /// <param name="inputString">明文</param>
        /// <returns>加密后的字符串</returns>
        public static string Encrypt(string inputString)
        {
            // Null and empty input both return null rather than ciphertext, so Encrypt never
            // yields an empty Base64 string.
            if ((inputString == null) || (inputString == ""))
            {
                return null;
            }

            return EncryptRC2(inputString);
        }

        /// <summary> 解密
        /// </summary>
        /// <param name="inputString">密文</param>
        /// <returns>解密后的字符串</returns>
        public static string Decrypt(string inputString)
        {
            // No null check here; a null input throws inside DecryptRC2's try block, so the result
            // is an empty string.
            return DecryptRC2(inputString);
        }

        /// <summary> RC2加密算法
        /// </summary>
        /// <param name="a_strString">要加密的字符串</param>
        /// <returns>加密后的密文</returns>
        static string EncryptRC2(string a_strString)
        {
            // RC2 works on 8-byte blocks with the default PKCS7 padding, so "abc" (3 bytes)
            // becomes 8 bytes and 12 Base64 characters, while an 8-byte input gains a full padding
            // block: 16 bytes, 24 characters.
            return Convert.ToBase64String(SymmetricEncrypt(a_strString));
        }

        /// <summary> RC2解密算法
        /// </summary>
        /// <param name="a_strString">要解密的密文</param>
        /// <returns>解密后的字符串</returns>
        static string DecryptRC2(string a_strString)
        {
            string result = "";

            // Bad Base64, a wrong key, bad padding or invalid input all land in the empty catch,
            // so callers cannot tell a failure from an empty plaintext.
            try
            {
                byte[] encData = System.Convert.FromBase64String(a_strString);
                // The decoding must match the UTF-8 encoding in SymmetricEncrypt, or non-ASCII
                // text comes back garbled.
                result = Encoding.GetEncoding("utf-8").GetString(SymmetricDecrypt(encData));
            }
            catch
            { }

            return result;
        }

        private static byte[] PasswordToKey(byte[] password)
        {
            //40 位 RC2 密钥：安全字符串 MD5 散列的前 5 个字节（与 CryptDeriveKey 所得相同，但不依赖 CAPI）
            byte[] key = new byte[5];
            // MD5 yields 16 bytes; only the first 5 are kept and the other 11 are dropped.
            Array.Copy(MD5.Create().ComputeHash(password), key, key.Length);
            return key;
        }

        /// <summary> 
        /// 加密算法
        /// </summary>
        /// <param name="data">明文</param>
        /// <returns>密文</returns>
        private static byte[] SymmetricEncrypt(string data)
        {
            byte[] key = PasswordToKey(KEY);
            string algorithm = "RC2";
            byte[] dataToEncrypt = Encoding.GetEncoding("utf-8").GetBytes(data);
            // A freshly allocated array, built the same way in SymmetricDecrypt; the two must
            // match for decryption to recover the text.
            byte[] iv = new byte[8];
            using (SymmetricAlgorithm sa = SymmetricAlgorithm.Create(algorithm))
            {
                using (ICryptoTransform ct = sa.CreateEncryptor(key, iv))
                {
                    // TransformFinalBlock pads and encrypts the whole buffer in one call, so no
                    // streaming is needed.
                    return ct.TransformFinalBlock(dataToEncrypt, 0, dataToEncrypt.Length);
                }
            }
        }

        /// <summary> 解密算法
        /// </summary>
        /// <param name="data">密文</param>
        /// <returns>明文</returns>
        private static byte[] SymmetricDecrypt(byte[] data)
        {
            byte[] key = PasswordToKey(KEY);
            string algorithm = "RC2";
            byte[] iv = new byte[8];

            using (SymmetricAlgorithm sa = SymmetricAlgorithm.Create(algorithm))
            {
                using (ICryptoTransform ct = sa.CreateDecryptor(key, iv))
                {
                    // Removes the padding; a mismatched key or IV usually makes this throw, which
                    // DecryptRC2 catches.
                    return ct.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }


        /// <summary>
        /// 3DES加密算法
        /// </summary>
        /// <param name="a_strString">待加密字符串</param>
        /// <returns>加密结果</returns>
        private static string Encrypt3DES(string a_strString)
        {
            string key = "YOUR_24_CHAR_3DES_KEY____";

            //定义一个加密服务类
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            //设置key
            DES.Key = ASCIIEncoding.Default.GetBytes(key);
            //设置加密模式
            DES.Mode = CipherMode.ECB;
            ICryptoTransform DESEncrypt = DES.CreateEncryptor();
            byte[] Buffer = ASCIIEncoding.Default.GetBytes(a_strString);
            return Convert.ToBase64String(DESEncrypt.TransformFinalBlock(Buffer, 0, Buffer.Length));
        }

        /// <summary>
        /// 3DES解密算法
        /// </summary>
        /// <param name="a_strString">待解密字符串</param>
        /// <returns>解密结果</returns>
        private static string Decrypt3DES(string a_strString)
        {
            string key = "YOUR_24_CHAR_3DES_KEY____";
            TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();
            //设置key
            DES.Key = ASCIIEncoding.Default.GetBytes(key);
            //设置加密模式
            DES.Mode = CipherMode.ECB;
            DES.Padding = PaddingMode.PKCS7;
            ICryptoTransform DESDecrypt = DES.CreateDecryptor();
            string result = "";
            try
            {
                byte[] Buffer = Convert.FromBase64String(a_strString);
                result = ASCIIEncoding.Default.GetString(DESDecrypt.TransformFinalBlock(Buffer, 0, Buffer.Length));
            }
            catch { }
            return result;
        }
    }
}
