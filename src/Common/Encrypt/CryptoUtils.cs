/*
 * Encrypts and decrypts strings with AES, using a key and IV derived on each call from the default
 * password and salt held by Crypto, so text encrypted here can be decrypted here. EncryptString
 * turns UTF-8 text into Base64 ciphertext, and DecryptString reverses it. Both create a fresh
 * AesManaged and call the SetDefaultKeyIV extension, which routes back through SetDefaultKeyIV to
 * SetKeyIV. No state is kept between calls.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using NativeData;

namespace Common.Encrypt
{
    public static class CryptoUtils
    {
        /// <summary>
        ///     设置默认的密码和salt
        /// </summary>
        /// <param name="algorithm"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDefaultKeyIV(SymmetricAlgorithm algorithm)
        {
            algorithm.AssertNotNull(nameof(algorithm));

            SetKeyIV(algorithm);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetKeyIV(SymmetricAlgorithm algorithm)
        {
            var salt = Encoding.UTF8.GetBytes(Crypto.DefaultSalt);
            // Rfc2898DeriveBytes yields one continuous byte stream, so the key takes the first
            // KeySize/8 bytes and the IV takes the next BlockSize/8 bytes. With AesManaged's
            // defaults that is 32 and then 16 bytes. Swapping these two lines would change both
            // values and make existing ciphertext unreadable.
            var passwordDeriveBytes = new Rfc2898DeriveBytes(Crypto.DefaultPassword, salt, 1);

            algorithm.Key = passwordDeriveBytes.GetBytes(algorithm.KeySize / 8); //  this is where the key is generated
            algorithm.IV = passwordDeriveBytes.GetBytes(algorithm.BlockSize / 8); //  this is where the IV is generated
        }

        /// <summary>
        ///     加密,字符转字节数组加密
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncryptString(string plainText)
        {
            var data = Encoding.UTF8.GetBytes(plainText);
            var algorithm = new AesManaged();
            algorithm.SetDefaultKeyIV();

            byte[] array;
            var encryptor = algorithm.CreateEncryptor();
            using (var memoryStream = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(data, 0, data.Length);
                    // FlushFinalBlock pads and writes the last block, so ToArray must come after
                    // it. For example, 5 input bytes become 16 ciphertext bytes, which is 24
                    // Base64 characters.
                    cryptoStream.FlushFinalBlock();
                    array = memoryStream.ToArray();
                    cryptoStream.Close();
                }
                memoryStream.Close();
            }
            return System.Convert.ToBase64String(array);
        }

        /// <summary>
        ///     解密,密文-》字节数组-》字符串
        /// </summary>
        /// <param name="encryptedText"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecryptString(string encryptedText)
        {
            var cipherTextBytes = System.Convert.FromBase64String(encryptedText);

            var algorithm = new AesManaged();
            algorithm.SetDefaultKeyIV();

            var decryptor = algorithm.CreateDecryptor();
            var stream = new MemoryStream(cipherTextBytes);
            var cryptoStream = new CryptoStream(stream, decryptor, CryptoStreamMode.Read);
            // Ciphertext is never shorter than its plaintext, so a buffer of its length always
            // fits. The loop stops when the buffer is full or Read returns 0, and
            // decryptedByteCount holds the real length.
            var plainTextBytes = new byte[cipherTextBytes.Length];

            var decryptedByteCount = 0;
            int read;
            while (decryptedByteCount < plainTextBytes.Length && (read = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
                decryptedByteCount += read;

            stream.Close();
            cryptoStream.Close();

            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
        }
    }
}
