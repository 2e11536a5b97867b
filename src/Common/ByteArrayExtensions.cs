/*
 * Exposes byte-to-hex conversion as a byte array extension method, passing all work to
 * ByteArrayUtils.
 */
namespace Common
{
	using System.Runtime.CompilerServices;

	public static class ByteArrayExtensions
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ToHexString(this byte[] byteArray, bool capital = true)
		{
			return ByteArrayUtils.ToHexString(byteArray, capital);
		}
	}
}
