// Stand-in for the host's Autodesk.Revit.DB.AddInId (RevitAPI): the id of an add-in.
using System;

namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        public AddInId(Guid val)
        {
            Guid = val;
        }

        internal Guid Guid { get; }
    }
}
