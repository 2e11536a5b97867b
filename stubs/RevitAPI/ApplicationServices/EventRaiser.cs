// Stand-in's own part of the host (not an API type): raises a host event as the host does, calling
// each add-in handler in turn; a handler that throws is reported on the console and the others still run.
using System;

namespace Autodesk.Revit.ApplicationServices
{
    internal static class EventRaiser
    {
        internal static void Raise<T>(EventHandler<T> handlers, object sender, T args, string eventName)
        {
            if (handlers == null)
            {
                return;
            }

            foreach (EventHandler<T> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(sender, args);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[Event] " + eventName + ": a handler failed: " + e.GetType().Name + ": " + e.Message);
                }
            }
        }
    }
}
