// Stand-in for the host's UIFrameworkServices.CommandHandlerService (UIFramework): the host's own
// commands ("ID_ZOOM_IN", ...); nothing to draw here, so an invoked command is recorded.
using System.Collections.Generic;

namespace UIFrameworkServices
{
    public static class CommandHandlerService
    {
        /// <summary>The host commands invoked so far, oldest first.</summary>
        public static List<string> Invoked { get; } = new List<string>();

        public static bool canExecute(string commandId)
        {
            return !string.IsNullOrEmpty(commandId) && commandId.StartsWith("ID_");
        }

        public static void invokeCommandHandler(string commandId)
        {
            Invoked.Add(commandId);
        }
    }
}
