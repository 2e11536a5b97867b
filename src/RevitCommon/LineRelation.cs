using System;
using Autodesk.Revit.DB;
using System.Linq;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;

namespace RevitCommon
{
  /// <summary>
  ///   The relationship between two lines
  /// </summary>
  public class LineRelation
  {
    /// <summary>
    ///   Line1
    /// </summary>
    Line mLine1;

    /// <summary>
    ///   Line2
    /// </summary>
    Line mLine2;

    /// <summary>
    ///   The closest point or overlapped points on the two lines
    /// </summary>
    Pair<XYZ, XYZ> mPoints;

    /// <summary>
    ///   Unbound Line1
    /// </summary>
    Line mUnboundLine1;

    /// <summary>
    ///   Unbound Line2
    /// </summary>
    Line mUnboundLine2;

    /// <summary>
    ///   The shortest distance between the two lines
    /// </summary>
    Double mDistance;

    /// <summary>
    ///   The shortest distance between the two unboud lines.
    /// </summary>
    Double mUnboundDistance;

    /// <summary>
    ///  Constructor
    /// </summary>
    /// <param name="line1">Line1</param>
    /// <param name="line2">Line2</param>
    public LineRelation(Line line1, Line line2)
    {
      // Both lines must be bound, because Distance and the overlap checks compare the finite
      // segments against their unbound copies.
      if (line1 == null) {
        throw new ArgumentNullException("line1");
      }

      if (line2 == null) {
        throw new ArgumentNullException("line2");
      }

      if (!line1.IsBound) {
        throw new ArgumentException("line1");
      }

      if (!line2.IsBound) {
        throw new ArgumentException("line2");
      }

      // Order matters. Setting Line1 runs getPoints while Line2 is still null, so it returns
      // early, and the point pair and distances are first computed when Line2 is assigned.
      Line1 = line1;
      Line2 = line2;
    }

    /// <summary>
    /// Stores a clone, so later changes to the caller's line do not alter the stored geometry or
    /// the cached results.
    /// </summary>
    private void cloneLine(ref Line a, Line b)
    {
      if (b == null) {
        a = null;
        return;
      }

      a = b.Clone() as Line;
    }

    /// <summary>
    ///   Line1
    /// </summary>
    public Line Line1
    {
      get { return mLine1; }
      set
      {
        if (value == null) {
          throw new ArgumentNullException("value");
        }

        if (!value.IsBound) {
          throw new ArgumentException("value");
        }

        // The setter keeps a copy and derives an unbound copy from it, so the bound and unbound
        // forms always describe the same line.
        cloneLine(ref mLine1, value);

        if (mLine1 == null) {
          UnboundLine1 = null;
        }
        else {
          UnboundLine1 = mLine1.Clone() as Line;
          UnboundLine1.MakeUnbound();
        }

        // The cached points and distances are recomputed on every assignment. Reading them never
        // recomputes.
        getPoints();
        getClosestPoints();
      }
    }

    /// <summary>
    ///   Line2
    /// </summary>
    public Line Line2
    {
      get { return mLine2; }
      set
      {

        if (value == null) {
          throw new ArgumentNullException("value");
        }

        if (!value.IsBound) {
          throw new ArgumentException("value");
        }

        cloneLine(ref mLine2, value);

        if (mLine2 == null) {
          UnboundLine2 = null;
        }
        else {
          UnboundLine2 = mLine2.Clone() as Line;
          UnboundLine2.MakeUnbound();
        }

        getPoints();
        getClosestPoints();
      }
    }

    /// <summary>
    ///   Unbound Line1
    /// </summary>
    public Line UnboundLine1
    {
      get { return mUnboundLine1; }
      private set { mUnboundLine1 = value; }
    }

    /// <summary>
    ///   Unbound Line2
    /// </summary>
    public Line UnboundLine2
    {
      get { return mUnboundLine2; }
      private set { mUnboundLine2 = value; }
    }

    private void getPoints()
    {
      if (UnboundLine1 == null || UnboundLine2 == null) {
        return;
      }

      // The pair comes from the infinite lines. A null result leaves both points null, which makes
      // the IsOnLine and IsOnLine*EndPoint properties return false.
      var points = UnboundLine1.GetOverlappedPoints(UnboundLine2, Constants.AngleTolerance);
      mPoints.First = points?.First;
      mPoints.Second = points?.Second;
      // With no point pair, the unbound distance falls back to the distance from Line1's origin to
      // unbound Line2.
      UnboundDistance = points == null
      ? UnboundLine1.Origin.DistanceTo(UnboundLine2)
        : points.First.DistanceTo(points.Second);
    }

    private void getClosestPoints()
    {
      if (Line1 == null || Line2 == null) {
        return;
      }

      // This is the segment distance, so it is never less than UnboundDistance.
      Distance = LineUtils.Distance(Line1, Line2);
    }

    /// <summary>
    ///   The closest point or overlapped points on the two lines
    /// </summary>
    public Pair<XYZ, XYZ> PointPair
    {
      get { return mPoints; }
    }

    /// <summary>
    ///   The shortest distance between the two lines
    /// </summary>
    public Double Distance
    {
      get { return mDistance; }
      private set { mDistance = value; }
    }

    /// <summary>
    ///   The shortest distance between the two unboud lines.
    /// </summary>
    public Double UnboundDistance
    {
      get { return mUnboundDistance; }
      private set { mUnboundDistance = value; }
    }

    /// <summary>
    ///   Determine whether the two lines are coplanar
    /// </summary>
    public Boolean IsCoplanar
    {
      get { return mLine1.IsCoplanarTo(mLine2); }
    }

    /// <summary>
    ///   Determine whether the two lines are parallel
    /// </summary>
    public Boolean IsParallel
    {
      // The angular tolerance is the same one used for the overlap search and the cross-overlap
      // angle test.
      get { return mLine1.Direction.IsParallelTo(mLine2.Direction, Constants.AngleTolerance); }
    }

    /// <summary>
    ///   Determine whether the two parallel lines are overlapped
    /// </summary>
    public Boolean IsParallelOverlapped
    {
      get { return mLine1.IsParallelOverlapped(mLine2, Constants.CollisionTolerance); }
    }

    /// <summary>
    ///   Determine whether the two lines are cross overlapped(not including two collinear line condition)
    /// </summary>
    public Boolean IsCrossOverlapped
    {
      get
      {
        var angle = mLine1.Direction.AcuteAngleTo(mLine2.Direction);
        // Directions within the angular tolerance count as parallel or collinear, and so are never
        // cross-overlapped.
        if (angle.GreaterThan(Constants.AngleTolerance, Constants.Epsilon) == false) {
          return false;
        }

        // If the segment distance equals the infinite-line distance, within 1e-09, the closest
        // points of the infinite lines lie on both segments. For example, segments that cross give
        // 0 and 0.
        return Distance.GreaterThan(UnboundDistance, Constants.Epsilon) == false;
      }
    }

    /// <summary>
    ///   Determine whether the two lines are collinear
    /// </summary>
    public Boolean IsCollinear
    {
      get { return mLine1.IsCollinearTo(mLine2, Constants.Epsilon); }
    }

    /// <summary>
    ///   Determine whether the two lines are perpendicular
    /// </summary>
    public Boolean IsPerpendicular
    {
      get { return mLine1.IsPerpendicularTo(mLine2, Constants.AngleTolerance); }
    }

    /// <summary>
    ///   Determine whether the projected point of line1 is on line1
    /// </summary>
    public Boolean IsOnLine1
    {
      get
      {
        // A null point means no point pair was found for the unbound lines.
        if (PointPair.First == null) {
          return false;
        }

        return Line1.Contains(PointPair.First, Constants.Epsilon);
      }
    }

    /// <summary>
    ///   Determine whether the projected point of line2 is on line2
    /// </summary>
    public Boolean IsOnLine2
    {
      get
      {
        if (PointPair.Second == null) {
          return false;
        }

        return Line2.Contains(PointPair.Second, Constants.Epsilon);
      }
    }

    /// <summary>
    ///   Determine whether the projected point of line1 is the end point of line1
    /// </summary>
    public Boolean IsOnLine1EndPoint
    {
      get
      {
        if (PointPair.First == null) {
          return false;
        }

        return Line1.IsEndPoint(PointPair.First, Constants.Epsilon);
      }
    }

    /// <summary>
    ///   Determine whether the projected point of line2 is the end point of line2
    /// </summary>
    public Boolean IsOnLine2EndPoint
    {
      get
      {
        if (PointPair.Second == null) {
          return false;
        }

        return Line2.IsEndPoint(PointPair.Second, Constants.Epsilon);
      }
    }

    public Double Angle
    {
      get { return Line1.AngleTo(Line2); }
    }

    /// <summary>
    ///   Normal vector calculated by lines' direction
    /// </summary>
    public XYZ NormalVector
    {
      // The cross product is not normalized. For parallel directions it is the zero vector, and
      // its length is the sine of the angle between the lines.
      get { return Line1.Direction.CrossProduct(Line2.Direction); }
    }
  }

}
