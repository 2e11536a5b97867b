// Stand-in for the host's Autodesk.Revit.DB.ChangePriority (RevitAPI): an updater's place in the order.
namespace Autodesk.Revit.DB
{
    public enum ChangePriority
    {
        GridsLevelsReferencePlanes = 0,
        Annotations = 1,
        MassingAndSite = 2,
        FloorsRoofsStructuralWalls = 3,
        InteriorWalls = 4,
        DoorsOpeningsWindows = 5,
        FreeStandingComponents = 6,
        Structure = 7,
        MEPAccessoriesFittingsSegmentsWires = 8,
        MEPFixtures = 9,
        MEPSystems = 10,
        Views = 11,
        Rooms = 12,
    }
}
