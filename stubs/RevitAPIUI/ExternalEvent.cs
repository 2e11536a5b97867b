// Stand-in for the host's Autodesk.Revit.UI.ExternalEvent (RevitAPIUI): Raise runs the handler
// at once with the session's UIApplication, as the host would on its next idle.
using System;

namespace Autodesk.Revit.UI
{
    public class ExternalEvent : IDisposable
    {
        private IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            if (handler == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(handler));
            }

            return new ExternalEvent(handler);
        }

        public ExternalEventRequest Raise()
        {
            var uiApp = UIApplication.Session;
            if (_handler == null || uiApp == null)
            {
                return ExternalEventRequest.Denied;
            }

            _handler.Execute(uiApp);
            return ExternalEventRequest.Accepted;
        }

        public void Dispose()
        {
            _handler = null;
        }
    }
}
