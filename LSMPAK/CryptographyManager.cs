/*
 * Encrypts and decrypts a string with AES. The 32-byte key is derived by PBKDF2 (SHA-256, 10000
 * iterations) from a fixed passphrase and a random 16-byte salt made on each call. Encrypt writes
 * salt, IV and ciphertext in that order into one Base64 string. Decrypt splits the bytes at the
 * same offsets and derives the key again from the stored salt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LSMPAK
{
    /// <summary>
    /// AppSettings.xml に保存するパスワード（RuntimeSecurity）の暗号化と復号。
    /// AES で暗号化し、ソルトと IV を暗号文の前に付けて Base64 文字列にする。
    /// </summary>
    public class CryptographyManager
    {
        private const string PassPhrase = "LSMPAK RuntimeSecurity";
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        public string Encrypt(string PlainText)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            // Salt and IV are new on each call, so encrypting the same text twice gives different
            // strings, and both decrypt to it.
            using (Aes aes = CreateAes(salt))
            {
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(salt, 0, salt.Length);
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // Disposing the CryptoStream writes the final padded block, so ms.ToArray must
                    // come after this block closes.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(PlainText);
                        cs.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Encrypt の結果を元の文字列に戻す。形式が違えば例外になる。
        /// </summary>
        public string Decrypt(string CipherText)
        {
            byte[] data = Convert.FromBase64String(CipherText);
            byte[] salt = new byte[SaltSize];
            Array.Copy(data, salt, SaltSize);
            using (Aes aes = CreateAes(salt))
            {
                // AES blocks are 128 bits, so the IV is 16 bytes and the ciphertext starts at
                // offset 32.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                int offset = SaltSize + iv.Length;
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, offset, data.Length - offset);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static Aes CreateAes(byte[] salt)
        {
            Aes aes = Aes.Create();
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(PassPhrase, salt, Iterations, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
