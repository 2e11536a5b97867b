/*
 * Lets any SymmetricAlgorithm call SetDefaultKeyIV as an instance method, forwarding to
 * CryptoUtils, which assigns the shared fixed key and IV.
 */
namespace AppContext.Encrypt
{
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    public static class SymmetricAlgorithmExtensions
    {
        #region Static Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDefaultKeyIV(this SymmetricAlgorithm algorithm)
        {
            CryptoUtils.SetDefaultKeyIV(algorithm);
        }

        #endregion
    }
}
