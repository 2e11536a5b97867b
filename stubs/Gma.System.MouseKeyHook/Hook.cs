// Replacement for Gma.System.MouseKeyHook's Hook (package not served here): hands out event sources; nothing hooks the OS here.
namespace Gma.System.MouseKeyHook
{
    public static class Hook
    {
        /// <summary>A new application-level event source on each call, as the real hook does.</summary>
        public static IKeyboardMouseEvents AppEvents()
        {
            return new KeyboardMouseEvents();
        }
    }
}
