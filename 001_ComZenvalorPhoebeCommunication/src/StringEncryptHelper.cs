/*
 * Encrypts and decrypts strings with Triple DES in ECB mode with PKCS7 padding, producing and
 * accepting Base64 text. Both methods build the same 24-byte key: the stored key bytes are copied
 * into a 24-byte array and XORed with the characters of the factor before its first '@', capped at
 * 24 characters. As a result, a value encrypted with one factor decrypts with any factor that has
 * the same part before the '@'. The stored bytes must fit in 24 bytes, or CopyTo throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
namespace Com.Zenvalor.Phoebe.Communication
{
    /// <summary>
    /// 字符串加解密
    /// </summary>
    public class StringEncryptHelper
    {
        private static byte[] m_sOriginalKey = Convert.FromBase64String("UExBQ0VIT0xERVJLRVkwMTIzNDU2Nzg5"); 
        /// <summary>
        /// 加密方法
        /// </summary>
        /// <param name="code"></param>
        /// <param name="factor">用户名@others</param>
        /// <returns></returns>
        public static string StringEncrypt(string code, string factor)
        {
            byte[] keyArray = new byte[24];
            m_sOriginalKey.CopyTo(keyArray, 0);
            string key = String.Empty;
            // For example, the factor "bob@host" keys on "bob", so "bob" alone gives the same key.
            // A null factor throws here.
            if (factor.Contains("@"))
            {
                key = factor.Substring(0, factor.IndexOf('@'));
            }
            else
            {
                key = factor;
            }
            if (key.Length > 24)
            {
                key = key.Substring(0, 24);
            }
            int i = 0;
            foreach (char kI in key)
            {
                // Each character is cast to byte, keeping only its low 8 bits, and XORed into the
                // matching key position; positions past the name's length keep the stored bytes.
                keyArray[i++] ^= (byte)kI;
            }
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            des.KeySize = 192;
            // Setting Key throws for a key that Triple DES treats as weak. That happens outside
            // the try, so the exception escapes the method.
            des.Key = keyArray;
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            ICryptoTransform tct = des.CreateEncryptor();
            byte[] bytes = Encoding.UTF8.GetBytes(code);
            byte[] cRet;
            try
            {
                // Only a failure of the final transform becomes an empty string; a null code has
                // already thrown at GetBytes.
                cRet = tct.TransformFinalBlock(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return Convert.ToBase64String(cRet);
        }

        /// <summary>
        /// 解密方法
        /// </summary>
        /// <param name="code"></param>
        /// <param name="factor">用户名@others</param>
        /// <returns></returns>
        public static string StringDecrypt(string code, string factor)
        {
            byte[] keyArray = new byte[24];
            m_sOriginalKey.CopyTo(keyArray, 0);
            string key = String.Empty;
            if (factor.Contains("@"))
            {
                key = factor.Substring(0, factor.IndexOf('@'));
            }
            else
            {
                key = factor;
            }
            if (key.Length > 24)
            {
                key = key.Substring(0, 24);
            }
            int i = 0;
            foreach (char kI in key)
            {
                keyArray[i++] ^= (byte)kI;
            }
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            des.KeySize = 192;
            des.Key = keyArray;
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            ICryptoTransform tct = des.CreateDecryptor();
            // Invalid Base64 throws here, outside the try. Only a failed decrypt, such as a
            // padding error from a wrong key, returns the empty string.
            byte[] bytes = Convert.FromBase64String(code);

            byte[] cRet;
            try
            {
                cRet = tct.TransformFinalBlock(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return Encoding.UTF8.GetString(cRet);
        }
    }
}
