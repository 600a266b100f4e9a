/*
 * Encrypts and decrypts strings with AES keyed by a password and salt through Rfc2898DeriveBytes,
 * and formats bytes as hex. Overloads without a password use one hashed from this assembly's name
 * and version, and overloads without a salt use Salt. Text therefore only decrypts with the same
 * password, salt and encoding, and a new assembly version changes the default password.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace Bratador.Common
{
    public static class Convert
    {
        public static byte[] EncryptString(string value, Encoding encoding)
        {
            return EncryptString(value, GenPassword(typeof(Convert).Assembly, encoding), encoding);
        }

        public static byte[] EncryptString(string value, string password, Encoding encoding)
        {
            return EncryptString(value, password, Salt, encoding);
        }

        public static byte[] EncryptString(string value, string password, byte[] salt, Encoding encoding)
        {
            using (var crypt = new AesManaged())
            {
                var key = new Rfc2898DeriveBytes(password, salt);
                // Key and then IV are read from one derivation stream, 32 and 16 bytes at the
                // default AES sizes, and DecryptString must read them in the same order.
                crypt.Key = key.GetBytes(crypt.KeySize / 8);
                crypt.IV = key.GetBytes(crypt.BlockSize / 8);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, crypt.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var buf = encoding.GetBytes(value);
                        cs.Write(buf, 0, buf.Length);
                        // Closing writes the final padded block, which ToArray would otherwise
                        // miss.
                        cs.Close();
                    }
                    return ms.ToArray();
                }
            }
        }

        public static string DecryptString(byte[] value, Encoding encoding)
        {
            return DecryptString(value, GenPassword(typeof(Convert).Assembly, encoding), encoding);
        }

        public static string DecryptString(byte[] value, string password, Encoding encoding)
        {
            return DecryptString(value, password, Salt, encoding);
        }

        public static string DecryptString(byte[] value, string password, byte[] salt, Encoding encoding)
        {
            using (var crypt = new AesManaged())
            {
                var key = new Rfc2898DeriveBytes(password, salt);
                crypt.Key = key.GetBytes(crypt.KeySize / 8);
                crypt.IV = key.GetBytes(crypt.BlockSize / 8);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, crypt.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(value, 0, value.Length);
                        // Padding is checked when the final block is handled here, so a wrong
                        // password or damaged data can fail at this point.
                        cs.Close();
                    }
                    return encoding.GetString(ms.ToArray());
                }
            }
        }

        public static string BytesToString(byte[] value, string delimiter = null, string prefix = null)
        {
            // Each byte becomes prefix plus two uppercase hex digits, so {0x0A, 0xFF} with "-" and
            // "0x" yields "0x0A-0xFF", and a null delimiter joins with nothing.
            return string.Join(delimiter, value.Select(b => string.Format("{0}{1:X2}", prefix, b)).ToArray());
        }
        
        private static string GenPassword(Assembly assembly, Encoding encoding)
        {
            var phrase = string.Format("{0}/{1}", assembly.GetName().Name, assembly.GetName().Version);
            using (var hash = MD5.Create())
            {
                return Common.Convert.BytesToString(hash.ComputeHash(encoding.GetBytes(phrase)));
            }
        }

        private static readonly byte[] Salt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    }
}
