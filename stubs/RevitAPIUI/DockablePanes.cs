// Stand-in for the host's Autodesk.Revit.UI.DockablePanes (RevitAPIUI): the ids of the host's own panes.
using System;

namespace Autodesk.Revit.UI
{
    public class DockablePanes
    {
        public class BuiltInDockablePanes
        {
            public static DockablePaneId PropertiesPalette { get; } =
                new DockablePaneId(new Guid("B7C9F9A8-F2A4-4D15-9A2B-3D2B1C1F5D01"));
        }
    }
}
