// Stand-in for the host's Autodesk.Revit.DB.APIObject (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public class APIObject : IDisposable
    {
        public virtual bool IsReadOnly => false;

        public void Dispose()
        {
        }
    }
}
