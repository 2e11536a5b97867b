// Stand-in for the host's Autodesk.Revit.DB.ViewType, ViewFamily and ViewDetailLevel (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined = 0,
        FloorPlan = 1,
        EngineeringPlan = 115,
        AreaPlan = 116,
        CeilingPlan = 2,
        Elevation = 3,
        Section = 117,
        Detail = 118,
        ThreeD = 4,
        Schedule = 5,
        DraftingView = 10,
        DrawingSheet = 6,
        Legend = 11,
        Report = 8,
        ProjectBrowser = 7,
        SystemBrowser = 12,
        CostReport = 119,
        LoadsReport = 120,
        PresureLossReport = 121,
        ColumnSchedule = 122,
        PanelSchedule = 123,
        Walkthrough = 124,
        Rendering = 125,
        Internal = 214,
    }

    public enum ViewFamily
    {
        Invalid = 101,
        ThreeDimensional = 102,
        Walkthrough = 103,
        ImageView = 104,
        Schedule = 105,
        CostReport = 106,
        LoadsReport = 107,
        PressureLossReport = 108,
        Legend = 109,
        PanelSchedule = 110,
        GraphicalColumnSchedule = 111,
        FloorPlan = 112,
        CeilingPlan = 113,
        AreaPlan = 114,
        StructuralPlan = 115,
        Section = 116,
        Detail = 117,
        Elevation = 118,
        Drafting = 119,
        Sheet = 120,
        QuantityTakeoff = 121,
    }

    public enum ViewDetailLevel
    {
        Undefined = 0,
        Coarse = 1,
        Medium = 2,
        Fine = 3,
    }
}
