/*
 * Pulls valid Solid objects out of a Revit GeometryElement and reports where they came from, via a
 * GeometrySource value. Geometry either sits directly in the element or inside GeometryInstance
 * children. GetSolids makes that split in one pass and collects accordingly, while
 * GetGeometrySource applies the same rule without collecting anything. Both assert the element is
 * non-null before reading it.
 */
using Autodesk.Revit.DB;
using Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
  public static class GeometryElementUtils
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    [DebuggerStepThrough]
    public static IList<Solid> GetSolids(GeometryElement geoElem)
    {
      return GetSolids(geoElem, out _);
    }

    /// <summary>
    /// Usage info: GeometryElement Class
    /// https://www.revitapidocs.com/2017/7c720c00-06a4-8eba-54ff-eec4a305bd22.htm
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IList<Solid> GetSolids(this GeometryElement geoElem, out GeometrySource source)
    {
      geoElem.AssertNotNull(nameof(geoElem));

      if (geoElem.Any())
      {
        List<Solid> solids = null;

        // the elem could either have geometry data embedded in GeoElem 
        // or under GeoInstance for each of its uniquely oriented and located
        bool allGeoInstance = geoElem.All(c => c is GeometryInstance);

        if (allGeoInstance)
        {
          source = GeometrySource.GeoInstance;
          // GetInstanceGeometry returns each instance's geometry in model coordinates, and the
          // results of all instances are flattened into one list of valid solids.
          solids = geoElem
            .Select(x => new { geoInst = x as GeometryInstance })
            .Select(c => new { c.geoInst, instGeoElem = c.geoInst.GetInstanceGeometry() })
            .SelectMany(c => c.instGeoElem.Select(subGeoObj => new { c.geoInst, c.instGeoElem, subGeoObj }))
            .Where(c => c.subGeoObj is Solid)
            .Select(c => new { c.geoInst, c.instGeoElem, c.subGeoObj, sld = c.subGeoObj as Solid })
            .Where(c => c.sld.IsValid())
            .Select(c => c.sld)
            .ToList();
        }

        else
        {
          source = GeometrySource.GeoElement;
          solids = geoElem.Where(x => x is Solid)
          .Select(x => new { geoObj = x as Solid })
          .Where(x => x.geoObj.IsValid())
          .Select(c => c.geoObj).ToList();
        }

        // An empty result becomes null, not an empty list, so callers must null-check even when
        // the source is set. For example, an instance holding only curves gives GeoInstance with a
        // null list.
        return solids.Count > 0 ? solids : null;
      }
      else
      {
        source = GeometrySource.None;
        return null;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static GeometrySource GetGeometrySource(this GeometryElement geoElem)
    {
      geoElem.AssertNotNull(nameof(geoElem));

      try
      {
        // This is the same rule as GetSolids: an empty element is None, any non-instance child
        // makes it GeoElement, and otherwise it is GeoInstance.
        return geoElem.Any()
        ? geoElem.Any(c => !(c is GeometryInstance)) ? GeometrySource.GeoElement : GeometrySource.GeoInstance
        : GeometrySource.None;
      }
      catch (Exception ex)
      {
        // An exception while enumerating is reported and treated as no geometry rather than
        // rethrown.
        DiagnosticUtils.Diagnostic(ex);
        return GeometrySource.None;
      };
    }
  }
}
