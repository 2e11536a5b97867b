/*
 * Converts between byte arrays and hexadecimal strings that use two characters per byte.
 */
namespace Common
{
	using System.Runtime.CompilerServices;

	using System.Runtime.Remoting.Metadata.W3cXsd2001;

	using System.Text;

	public static class ByteArrayUtils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ToHexString(byte[] byteArray, bool capital)
		{
			// A null array is rejected before any work is done, and an empty array yields an empty
			// string.
			ArgumentHelperExtensions.AssertNotNull(byteArray, nameof(byteArray));
			var stringBuilder = new StringBuilder();
			// The two-digit format pads each byte, so 10 becomes "0A" or "0a" and the output is
			// twice the array length.
			var format = capital ? "X2" : "x2";
			foreach(var byteItem in byteArray)
			{
				stringBuilder.Append(byteItem.ToString(format));
			}
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] HexStringToBytes(string hexString)
		{
			// Parsing is handed to SoapHexBinary.
			return SoapHexBinary.Parse(hexString).Value;
		}
	}
}
