/*
 * Static class in the Connection namespace that declares no members.
 */
namespace Connection
{
    public static class SolidUtils
    {
    }
}
