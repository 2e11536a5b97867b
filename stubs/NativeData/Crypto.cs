// Stand-in for NativeData.Crypto of the maker's native data assembly, which is not here.
// The key and salt are this stand-in's own: files that the original product encrypted will not open.
namespace NativeData
{
    public static class Crypto
    {
        public const string DefaultPassword = "MainUi.Standin.Password";

        public const string DefaultSalt = "MainUi.Standin.Salt";
    }
}
