/*
 * Lets any SymmetricAlgorithm call SetDefaultKeyIV as an extension method, forwarding to
 * CryptoUtils.SetDefaultKeyIV to get the shared derived key and IV.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Common.Encrypt
{
    public static class SymmetricAlgorithmExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDefaultKeyIV(this SymmetricAlgorithm algorithm)
        {
            CryptoUtils.SetDefaultKeyIV(algorithm);
        }
    }
}
