using Wintellect.PowerCollections;
#region Namespaces

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;


#endregion

namespace RevitCommon
{
  /// <summary>
  ///   wrapped up ConnectorUtils functions
  /// </summary>
  public static class ConnectorExt
  {
    /// <summary>
    ///   If two connectors reside on a same element, 
    ///   they are considered as a same one.
    /// 
    ///   you will use this function if you dont care the element the connector resided
    /// </summary>
    /// <param name="conn1"></param>
    /// <param name="conn2"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsSameAs (this Connector conn1, Connector conn2)
    {
      // Each method in this class forwards to the ConnectorUtils method of the same name. Null
      // handling, exceptions and results therefore come from that call, not from checks here.
      return ConnectorUtils.IsSameConnector(conn1, conn2);
    }

    /// <summary>
    ///   Only the angle of a duct's end point is allowed to set,
    ///   so for any other connectors,
    ///   the angle should by zero, and this function will returns false.
    /// </summary>
    /// <param name="conn"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CanSetAngle (this Connector conn)
    {
      // A false result here means SetAngle on the same connector is not expected to succeed, so
      // callers should check this first.
      return ConnectorUtils.CanSetAngle(conn);
    }

    /// <summary>
    ///   set the angle value of the specified MEP connector
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="ang"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetAngle (this Connector conn, double ang)
    {
      // No checks are made here. The exceptions listed above come from ConnectorUtils.SetAngle.
      ConnectorUtils.SetAngle(conn, ang);
    }

    /// <summary>
    ///   Only a round connector is able to set its diameter,
    ///   such as air duct, water piping, conduit, etc,
    ///   More specific, the shape of the connector should be round
    /// </summary>
    /// <param name="conn"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CanSetDiameter (this Connector conn)
    {
      // Call this before SetDiameter; a false result means the diameter cannot be set on this
      // connector.
      return ConnectorUtils.CanSetDiameter(conn);
    }

    /// <summary>
    ///   set the diameter value of the specified MEP connector
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="d"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetDiameter (this Connector conn, double d)
    {
      // No checks are made here. The exceptions listed above come from ConnectorUtils.SetDiameter.
      ConnectorUtils.SetDiameter(conn, d);
    }

    /// <summary>
    ///   Only a rectangular connector is able to set its width,
    ///   such as air duct, cable tray, etc.
    ///   More specific, the shape of the connector should be rectangular.
    /// </summary>
    /// <param name="conn"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CanSetWidth (this Connector conn)
    {
      // Call this before SetWidth or SetWidthHeight; a false result means the width cannot be set.
      return ConnectorUtils.CanSetWidth(conn);
    }

    /// <summary>
    ///   set the width value of the specified MEP connector
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="w"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetWidth (this Connector conn, double w)
    {
      // No checks are made here. The exceptions listed above come from ConnectorUtils.SetWidth.
      ConnectorUtils.SetWidth(conn, w);
    }

    /// <summary>
    ///   Only a rectangular connector is able to set its height,
    ///   such as air duct, cable tray, etc.
    ///   More specific, the shape of the connector should be rectangular.
    /// </summary>
    /// <param name="conn"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CanSetHeight (this Connector conn)
    {
      // Call this before SetHeight or SetWidthHeight; a false result means the height cannot be
      // set.
      return ConnectorUtils.CanSetHeight(conn);
    }

    /// <summary>
    ///  set the height value of the specified MEP connector
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="h"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetHeight (this Connector conn, double h)
    {
      // No checks are made here. The exceptions listed above come from ConnectorUtils.SetHeight.
      ConnectorUtils.SetHeight(conn, h);
    }

    /// <summary>
    ///   set the width and height value of the specified MEP connector
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="w"></param>
    /// <param name="h"></param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void SetWidthHeight (this Connector conn, double w, double h)
    {
      // Width is set before height, and the two calls are not rolled back together. If the height
      // call throws, the new width stays applied.
      conn.SetWidth(w);
      conn.SetHeight(h);
    }

    /// <summary>
    ///   For any connector, 
    ///   only round connector (connection end of a pipe or duct) can set the diameter value,
    ///   only rectangular connector (connection end of an off-round duct or a cable tray)
    ///   can set the height and width value.
    /// </summary>
    /// <param name="conn"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CanSetSize (this Connector conn)
    {
      // Oval connectors are grouped with rectangular ones, so an oval size counts as settable only
      // when both width and height can be set. Any other profile shape reports false.
      switch ( conn.Shape )
      {
        case ConnectorProfileType.Round: return conn.CanSetDiameter();
        case ConnectorProfileType.Rectangular:
        case ConnectorProfileType.Oval: return conn.CanSetWidth()
                                               && conn.CanSetHeight();
        default: return false;
      }
    }

    /// <summary>
    ///  Whether or not the connector's shape is round
    /// </summary>
    /// <param name="conn"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsRound (this Connector conn)
    {
      // Only a round profile gives true. Oval, rectangular and any other shape all give false, so
      // false does not mean rectangular.
      switch ( conn.Shape )
      {
        case ConnectorProfileType.Round:
          return true;

        case ConnectorProfileType.Rectangular:
        case ConnectorProfileType.Oval:
          return false;

        default:
          return false;
      }
    }

    /// <summary>
    ///   Find the connections that the current connector is
    ///   connected to.
    /// </summary>
    /// <param name="connector">
    ///   The connector where to find the connected
    ///   connection or connections.
    /// </param>
    /// <returns>
    ///   A collection of connectors.
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IList<Connector> GetConnectedConnectors(
     this Connector connector,
     ConnectorType connectorType = ConnectorType.Physical)
    {
      // With no argument, only physical connections are searched. Pass another ConnectorType to
      // include logical ones.
      return ConnectorUtils.GetConnectedConnectors(connector, connectorType);
    }

    /// <summary>
    ///   Find the elements that the current connector is
    ///   connected to.
    /// </summary>
    /// <param name="connector">
    ///   The connector where to find the connected
    ///   connection or connections.
    /// </param>
    /// <returns>
    ///   A collection of elements.
    /// </returns>
    [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static IList<Element> GetConnectedElements(
     this Connector connector,
     ConnectorType connectorType  = ConnectorType.Physical)
    {
      // Like GetConnectedConnectors, this searches physical connections unless another
      // ConnectorType is passed.
      return ConnectorUtils.GetConnectedElements(connector, connectorType);
    }

    /// <summary>
    ///   Provides the third basis vector of the light quadrants system 
    ///    of references for this connector.
    /// </summary>
    /// <param name="c">Connector you access</param>
    /// <returns>
    ///   Returns the third basis vector of the light
    ///   quadrants system of references for this connector.
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ BasisZ (this Connector c)
    {
      // BasisX, BasisY and BasisZ together give the connector's three reference vectors.
      return ConnectorUtils.BasisZ(c);
    }

    /// <summary>
    ///   Provides the X and Y basis vector of the light
    ///   quadrants system of references for this connector.
    /// </summary>
    /// <param name="c">Connector you access</param>
    /// <returns> 
    ///    Returns the X basis vector of the light
    ///    quadrants system of references for this connector.
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ BasisX (this Connector c)
    {
      return ConnectorUtils.BasisX(c);
    }

    /// <summary>
    /// Provides the X and Y basis vector of the light
    /// quadrants system of references for this connector.
    /// </summary>
    /// <param name="c">Connector you access</param>
    /// <returns>
    ///    Returns the Y basis vector of the light
    ///    quadrants system of references for this connector.
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ BasisY (this Connector c)
    {
      return ConnectorUtils.BasisY(c);
    }

    /// <summary>
    /// Determines whether the connectors can be joined with an elbow, union or transition
    /// </summary>
    /// <param name="conn1">First connector</param>
    /// <param name="conn2">Second connector</param>
    /// <returns>
    ///    True if the conectors can be joined, otherwise False.
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CanUnion(this Connector conn1, Connector conn2)
    {
      // This tests two connectors for an elbow, union or transition. Use CanCombine for a tee or
      // wye.
      return ConnectorUtils.CanUnion(conn1, conn2);
    }

    /// <summary>
    /// Determines whether the connectors can be combined with a tee or a wye
    /// </summary>
    /// <param name="conn1">First connector</param>
    /// <param name="conn2">Second connector</param>
    /// <returns>
    /// True if the conectors can be combined, otherwise False.
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool CanCombine(this Connector conn1, Connector conn2)
    {
      return ConnectorUtils.CanCombine(conn1, conn2);
    }

    /// <summary>
    /// To determine the connector is a primary connector 
    /// for a same domain connectors what more than two or the connection has angel
    /// </summary>
    /// <param name="c">Connector you access</param>
    /// <returns>
    /// Returns the primary result
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsPrimary(this Connector c)
    {
      return ConnectorUtils.IsPrimary(c);
    }

    /// <summary>
    /// To determine the connector is a secondary connector 
    /// for a same domain connectors what more then two or the connection has angel
    /// </summary>
    /// <param name="c">Connector you access</param>
    /// <returns>
    /// Returns the secondary result
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsSecondary(this Connector c)
    {
      return ConnectorUtils.IsSecondary(c);
    }

    /// <summary>
    ///   the project of the point which connector the connector on a line
    /// </summary>
    /// <param name="conn"></param>
    /// <param name="l"></param>
    /// <returns>
    ///   The pair of the projection point and the point of the connector
    /// </returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Pair<XYZ, XYZ> Project(this Connector conn, Line l)
    {
      // The returned pair holds the projection point and the connector's own point, as the summary
      // above describes.
      return ConnectorUtils.Project(conn, l);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsPhysical(this Connector connector)
    {
      return ConnectorUtils.IsPhysical(connector);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsEnd(this Connector connector)
    {
      return ConnectorUtils.IsEnd(connector);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsCurveOrSurface (this Connector connector)
    {
      return ConnectorUtils.IsCurveOrSurface(connector);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsLogical(this Connector connector)
    {
      return ConnectorUtils.IsLogical(connector);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static NorneRixDomain GetNaiveDomain(this Connector conn)
    {
      return ConnectorUtils.GetNaiveDomain(conn);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double GetSelfRoughness(this Connector conn)
    {
      return ConnectorUtils.GetSelfRoughness(conn);
    }
  }
}
