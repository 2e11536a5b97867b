/*
 * Encrypts and decrypts strings with AES under one fixed key and IV derived from the Crypto
 * constants, so text from EncryptString can be read back by DecryptString wherever those constants
 * match. Both string methods reach SetDefaultKeyIV through the extension wrapper, which calls back
 * into this class, and ciphertext travels as Base64.
 */
namespace AppContext.Encrypt
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;

    using Common;
    using NativeData;

    public static class CryptoUtils
    {
        #region Static Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDefaultKeyIV(SymmetricAlgorithm algorithm)
        {
            algorithm.AssertNotNull("algorithm");

            var salt = Encoding.UTF8.GetBytes(Crypto.DefaultSalt);
            var keyIVGenerator = new Rfc2898DeriveBytes(Crypto.DefaultPassword, salt, 1);
            // Key bytes are drawn before IV bytes from the same generator, so swapping these lines
            // changes both values and breaks decryption of existing text; with AesManaged defaults
            // this is 256/8 = 32 key bytes, then 128/8 = 16 IV bytes.
            algorithm.Key = keyIVGenerator.GetBytes(algorithm.KeySize / 8);
            algorithm.IV = keyIVGenerator.GetBytes(algorithm.BlockSize / 8);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string EncryptString(string plainText)
        {
            var plainBytes = Encoding.UTF8.GetBytes(plainText);

            var encryptAlgorithm = new AesManaged();
            encryptAlgorithm.SetDefaultKeyIV();

            byte[] encryptedBytes;
            var encryptor = encryptAlgorithm.CreateEncryptor();
            using (var encryptStream = new MemoryStream())
            {
                using (var encoder = new CryptoStream(encryptStream, encryptor, CryptoStreamMode.Write))
                {
                    encoder.Write(plainBytes, 0, plainBytes.Length);
                    encoder.FlushFinalBlock();

                    // Read only after FlushFinalBlock so the padded last block is included: with
                    // default PKCS7 padding, 5 plaintext bytes become 16 cipher bytes, or 24
                    // Base64 characters.
                    encryptedBytes = encryptStream.ToArray();

                    encoder.Close();
                }

                encryptStream.Close();
            }

            var encryptedText = Convert.ToBase64String(encryptedBytes);
            return encryptedText;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DecryptString(string encryptedText)
        {
            var cipherBytes = Convert.FromBase64String(encryptedText);

            var encryptAlgorithm = new AesManaged();
            encryptAlgorithm.SetDefaultKeyIV();

            var decryptor = encryptAlgorithm.CreateDecryptor();

            var source = new MemoryStream(cipherBytes);
            var decryptStream = new CryptoStream(source, decryptor, CryptoStreamMode.Read);
            // Decrypted output is never longer than the ciphertext, so this buffer is large
            // enough, and decryptedCount marks how much of it holds data.
            var decryptedBytes = new byte[cipherBytes.Length];
            var decryptedCount = decryptStream.Read(decryptedBytes, 0, decryptedBytes.Length);

            source.Close();
            decryptStream.Close();

            return Encoding.UTF8.GetString(decryptedBytes, 0, decryptedCount).TrimEnd("\0".ToCharArray());
        }

        #endregion
    }
}
