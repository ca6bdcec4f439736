/*
 * Static helpers: one strips certain characters from a string, and the rest encrypt and decrypt
 * text with Rijndael under a key and IV derived from a password. Encrypt turns text into UTF-16
 * bytes, encrypts them and returns Base64, and Decrypt undoes those steps in reverse order. A
 * value therefore round-trips only when both sides use the same password. The DataTable overload
 * of Decrypt rewrites the chosen columns in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Security.Cryptography;
using System.IO;

namespace Lorrerex.eSolution.ePayroll.DAL
{
    public class MiscDAL
    {
        public MiscDAL()
        {

        }

        /// <summary>
        /// For example "x, y;'z'" becomes "xyz"; a null value throws on the first Replace.
        /// </summary>
        public static string RemoveAllKeyValue(string value)
        {
            //Remove comma (,), semicolon(;), space(), quote(')
            value = value.Replace(",", "").Replace(";", "").Replace(" ", "").Replace("'", "");
            return value;
        }

        /// <summary>
        /// Encrypt and Decrypt both build PasswordDeriveBytes from the same password and salt and
        /// draw 32 bytes, then 16. The second GetBytes continues where the first stopped, so the
        /// key and IV must be drawn in this order on both sides to get the same pair.
        /// </summary>
        public static string Encrypt(string clearText, string Password)
        {
            byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password,
            new byte[] {0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c});
            byte[] encryptedData = Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// Closing the CryptoStream flushes the final padded block into ms, so ToArray is read only
        /// after Close; read earlier, the last block would be missing.
        /// </summary>
        private static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            cs.Close();
            byte[] encryptedData = ms.ToArray();
            return encryptedData;
        }

        /// <summary>
        /// Replaces each listed cell with its decrypted text, row by row. A cell that fails to
        /// decrypt, e.g. one that is not Base64 or was encrypted under another password, keeps its
        /// old value and the loop goes on. The same table object is changed and returned.
        /// </summary>
        public static DataTable Decrypt(DataTable dt, List<string> columns, string Password)
        {
            for (int r = 0; r < dt.Rows.Count; r++)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    try
                    {
                        dt.Rows[r][columns[i]] = Decrypt(dt.Rows[r][columns[i]].ToString(), Password);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// cipherText must be Base64 from Encrypt: malformed Base64 makes FromBase64String throw,
        /// and a wrong password usually makes the decryptor's padding check throw when the stream
        /// closes.
        /// </summary>
        public static string Decrypt(string cipherText, string Password)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password,
            new byte[] {0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c});
            byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));

            return System.Text.Encoding.Unicode.GetString(decryptedData);
        }

        /// <summary>
        /// Works like the private Encrypt, but Close must run before ToArray so the final block is
        /// unpadded and written to ms.
        /// </summary>
        private static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = Key;
            alg.IV = IV;

            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            byte[] decryptedData = ms.ToArray();
            return decryptedData;
        }
    }
}
