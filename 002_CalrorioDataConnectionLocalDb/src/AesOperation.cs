/*
 * Encrypts a string with AES and returns it as Base64, and reverses that step. Both methods build
 * the key from the UTF-8 bytes of the key string and use the same fixed 16-byte IV left at zero
 * bytes, so text from EncryptString decrypts only with the identical key string.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Calrorio.DataConnection.LocalDb
{
    public class AesOperation
    {
        public static string EncryptString(string key, string plainText)
        {
            byte[] iv = new byte[16];
            byte[] array;

            using (Aes aes = Aes.Create())
            {
                // AES accepts only 16, 24 or 32 key bytes, so the key string must encode to one of
                // those lengths in UTF-8; for example, 32 ASCII characters select AES-256, and any
                // other length makes this assignment throw.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(plainText);
                        }

                        // This read comes after the writer's using block on purpose: disposing the
                        // StreamWriter also closes the CryptoStream, which writes the final padded
                        // block. MemoryStream.ToArray still works after the stream is closed.
                        array = memoryStream.ToArray();
                    }
                }
            }

            return System.Convert.ToBase64String(array);
        }

        public static string DecryptString(string key, string cipherText)
        {
            byte[] iv = new byte[16];
            // If cipherText is not valid Base64, this throws FormatException before any decryption
            // is attempted.
            byte[] buffer = System.Convert.FromBase64String(cipherText);

            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using (MemoryStream memoryStream = new MemoryStream(buffer))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader streamReader = new StreamReader(cryptoStream))
                        {
                            // ReadToEnd decodes the decrypted bytes as text; with a wrong key the
                            // padding check usually fails here and throws.
                            return streamReader.ReadToEnd();
                        }
                    }
                }
            }
        }
    }
}
