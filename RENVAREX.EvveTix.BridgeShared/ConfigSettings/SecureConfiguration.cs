/*
 * Turns strings into Base64 DES cipher text and back. Both methods build the same key from the
 * first eight characters of _eKey and use the same fixed IV, so Decrypt reverses Encrypt only
 * while _eKey is unchanged between the calls. Failures in either method are logged and then
 * rethrown to the caller.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RENVAREX.EvveTix.BridgeShared.ConfigSettings
{
    public static class SecureConfiguration
    {
        private static log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(SecureConfiguration).Name);
        /// <summary>
        /// Public and writable: assigning it changes the key for every later Encrypt and Decrypt
        /// call in the process.
        /// </summary>
        public static string _eKey = "REPLACE_WITH_ENCRYPTION_KEY";

        #region Encryption and Decryption Methods
        public static string Decrypt(string stringToDecrypt)
        {
            // Null or empty input returns String.Empty without Base64 decoding or running the
            // cipher.
            if (!string.IsNullOrEmpty(stringToDecrypt))
            {
                byte[] key = new byte[0];
                byte[] IV = { 10, 20, 30, 40, 50, 60, 70, 80 };
                byte[] inputByteArray = new byte[stringToDecrypt.Length];

                try
                {
                    // DES needs an 8-byte key: if _eKey has fewer than eight characters, Substring
                    // throws, and non-ASCII characters in that span give more than eight UTF-8
                    // bytes, which the cipher rejects; both failures land in the catch below.
                    key = System.Text.Encoding.UTF8.GetBytes(_eKey.Substring(0, 8));
                    DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                    inputByteArray = Convert.FromBase64String(stringToDecrypt);
                    MemoryStream ms = new MemoryStream();
                    CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, IV), CryptoStreamMode.Write);
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock processes the last block and removes its padding before the
                    // stream's bytes are read out.
                    cs.FlushFinalBlock();

                    return System.Text.Encoding.UTF8.GetString(ms.ToArray());
                }
                catch (Exception ex)
                {
                    string innerPath = String.Format("{0}.{1} exception: {2}-{3}", System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                        System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                    _Logger.Error(innerPath);
                    throw ex;
                }
            }
            else
                return String.Empty;
        }

        public static string Encrypt(string stringToEncrypt)
        {
            byte[] key = new byte[0];
            byte[] IV = { 10, 20, 30, 40, 50, 60, 70, 80 };
            try
            {
                
                key = System.Text.Encoding.UTF8.GetBytes(_eKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // A null argument makes GetBytes throw, which is logged and rethrown; an empty
                // string still yields one padded 8-byte block, giving a 12-character Base64
                // result.
                byte[] inputByteArray = Encoding.UTF8.GetBytes(stringToEncrypt);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception ex)
            {
                string innerPath = String.Format("{0}.{1} exception: {2}-{3}", System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.Name,
                                                    System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Source, ex.Message);
                _Logger.Error(innerPath);
                throw ex;
            }
        }
        #endregion
    }
}
