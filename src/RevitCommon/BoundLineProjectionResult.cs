using Autodesk.Revit.DB;
using Common;
using Wintellect.PowerCollections;

namespace RevitCommon
{
  /// <summary>
  ///   The projection result between two bound line
  /// </summary>
  public class BoundLineProjectionResult
  {
    /// <summary>
    ///   The constructor
    /// </summary>
    /// <param name="point1">Point1 on line1</param>
    /// <param name="point2">The projected point of point1 on line2</param>
    public BoundLineProjectionResult(XYZ point1, XYZ point2)
    {
      // Only the unbound pair is set here. PointsOnBoundLine keeps its default until a caller
      // assigns it.
      PointsOnUnboundLine = Common.Pair.Create(point1, point2);
    }

    /// <summary>
    ///   The points located on bound line.
    /// </summary>
    public Pair<XYZ, XYZ> PointsOnBoundLine { get; set; }

    /// <summary>
    ///   The points located on unbound line.
    /// </summary>
    public Pair<XYZ, XYZ> PointsOnUnboundLine { get; set; }
  }
}
