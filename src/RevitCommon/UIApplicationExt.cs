/*
 * Holds UIApplication extension methods. It declares no members.
 */
namespace RevitCommon
{
	public static class UIApplicationExt
	{
	}
}
