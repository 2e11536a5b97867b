/*
 * Handles MEP element queries and insulation and lining in a Revit document. Category checks
 * decide whether duct or pipe insulation, or duct lining, applies, and the copy helpers use them
 * to copy from a reference element. CopyInsulationLining applies the copy to a fitting and its
 * directly connected family instances inside one SubTransaction, so it must run within an open
 * Transaction. Adjacency lookups walk each connected connector's AllRefs and return the neighbor
 * together with both connectors. The remaining methods read the system type, abbreviation and
 * insulation thickness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using Enumerable = System.Linq.Enumerable;

namespace RevitCommon {
  public static class MepElementUtil {
    /// <summary>
    /// Used as the default connector filter. GetAdjacent also treats it as the largest filter
    /// allowed and rejects any flag outside it.
    /// </summary>
    private const ConnectorType MepCurveAndFitting =
      ConnectorType.End | ConnectorType.Curve | ConnectorType.MasterSurface | ConnectorType.Logical;


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool CanInsulation(Element elem) {
      elem.AssertNotNullAndValid(nameof(elem));

      return CanDuctInsulation(elem)
             || CanPipeInsulation(elem);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static InsulationLiningBase GetInsulation(Element elem) {
      elem.AssertNotNullAndValid(nameof(elem));
      
      // Each element kind is sent to its own insulation reader. Elements that are none of these
      // kinds give null.
      if (elem is Duct duct) {
        return Mep.DuctExt.GetDuctInsulation(duct);
      }

      if (elem is Pipe pipe) {
        return PipeExt.GetPipeInsulation(pipe);
      }

      if (elem is FlexDuct flexDuct) {
        return FlexDuctExt.GetDuctInsulation(flexDuct);
      }

      if (elem is FlexPipe flexPipe) {
        return Mep.PipeUtil.GetPipeInsulation(flexPipe);
      }

      if (elem is FamilyInstance fitting) {
        return fitting.GetInsulation();
      }

      return null;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool CanDuctInsulation(Element e) {
      var bic = e.GetBuiltInCategory();
      return bic == BuiltInCategory.OST_DuctCurves
             || bic == BuiltInCategory.OST_FlexDuctCurves
             || bic == BuiltInCategory.OST_DuctFitting;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool CanDuctLining(Element e) {
      // Lining is allowed on exactly the same duct categories as duct insulation.
      return CanDuctInsulation(e);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool CanPipeInsulation(Element e) {
      var bic = e.GetBuiltInCategory();
      return bic == BuiltInCategory.OST_PipeCurves
             || bic == BuiltInCategory.OST_FlexPipeCurves
             || bic == BuiltInCategory.OST_PipeFitting;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CopyInsulation(Element e, Element refer) {
      // Both elements must be on the same side, duct or pipe. A duct paired with a pipe copies
      // nothing.
      if (CanDuctInsulation(e) && CanDuctInsulation(refer)) {
        Mep.DuctUtil.CopyDuctInsulation(e, refer);
        return;
      }

      if (CanPipeInsulation(e) && CanPipeInsulation(refer)) {
        Mep.PipeUtil.CopyPipeInsulation(e, refer);
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CopyLining(Element e, Element refer) {
      if (CanDuctLining(e) && CanDuctLining(refer)) {
        Mep.DuctUtil.CopyDuctLining(e, refer);
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CopyInsulationLining(
      FamilyInstance fitting,
      Element refer,
      IEnumerable<Element> exclude,
      out IEnumerable<FamilyInstance> fittings
    ) {
      fitting.AssertNotNullAndValid(nameof(fitting));
      refer.AssertNotNullAndValid(nameof(refer));

      // Turns the excluded elements into ids and delegates, so exclusion is checked by id.
      CopyInsulationLining(
        fitting,
        refer,
        exclude.Select(e => e.Id),
        out fittings
      );
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CopyInsulationLining(
      FamilyInstance fitting,
      Element refer,
      IEnumerable<ElementId> exclude,
      out IEnumerable<FamilyInstance> fittings
    ) {
      fitting.AssertNotNullAndValid(nameof(fitting));
      refer.AssertNotNullAndValid(nameof(refer));
      fitting.AssertSameDocument(refer, nameof(fitting), nameof(refer));

      using (var t = new SubTransaction(fitting.Document)) {
        t.Start();

        // A null exclude list becomes empty, so every neighboring family instance is processed.
        if (exclude == null) {
          exclude = new ElementId[0];
        }

        CopyInsulation(fitting, refer);
        CopyLining(fitting, refer);

        var list = new List<FamilyInstance> { fitting };

        // Only neighbors one step away through connected end connectors are visited. For each,
        // only the first connected connector's owner is used.
        foreach (var c in fitting.GetConnectors(ConnectorType.End).Where(c => c.IsConnected)) {
          var owner = c.GetConnectedConnectors(MepCurveAndFitting).FirstOrDefault()?.Owner;
          // Neighbors that are not family instances, such as straight ducts or pipes, are skipped,
          // and so are excluded ids.
          if ((owner is FamilyInstance) == false || exclude.Contains(owner.Id, ElementIdComparer.Instance)) {
            continue;
          }

          CopyInsulation(owner, refer);
          CopyLining(owner, refer);

          // The output list starts with the fitting itself, followed by each neighbor that was
          // updated.
          list.Add(owner as FamilyInstance);
        }

        // Regenerating before the commit brings the document up to date with the copied insulation
        // and lining.
        fitting.Document.Regenerate();
        fittings = list;

        t.Commit();
      }
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RemoveInsulation(Element e) {
      Mep.DuctUtil.RemoveDuctInsulation(e);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RemoveLining(Element e) {
      Mep.DuctUtil.RemoveDuctLining(e);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IList<Tuple<Element, Connector, Connector>> GetAdjacent(
      Element elem,
      ConnectorType connectorType = MepCurveAndFitting
    ) {
      elem.AssertNotNull(nameof(elem));

      // The check passes only when every flag in connectorType is also in MepCurveAndFitting. For
      // example, End|Curve passes, while a flag outside the set throws.
      if (MepCurveAndFitting.HasFlag(connectorType) == false) {
        throw ExceptionHelper.ArgumentOutOfRange(nameof(connectorType), connectorType);
      }

      var result = new List<Tuple<Element, Connector, Connector>>();
      var connectors = ConnectorUtils.GetMepConnectors(elem, connectorType);
      var id = elem.Id;


      foreach (var c in connectors) {
        if (c.IsConnected == false) {
          continue;
        }

        var allRefs = c.AllRefs;

        // One own connector can give several tuples, and the same neighbor can appear more than
        // once. References owned by the element itself are dropped.
        foreach (Connector connectorRef in allRefs) {
          var ct = connectorRef.ConnectorType;
          if (connectorType.HasFlag(ct) == false) {
            continue;
          }

          var owner = connectorRef.Owner;
          var idb = owner.Id;

          if (idb == id) {
            continue;
          }

          // Each tuple holds the neighbor, the element's own connector, and the neighbor's
          // connector.
          var tp = Tuple.Create(owner, c, connectorRef);
          result.Add(tp);
        }
      }

      return result;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Tuple<Element, Connector, Connector> GetAdjacentAt(
      Element elem,
      XYZ point,
      double tolerance = Constants.Epsilon,
      ConnectorType connectorType = MepCurveAndFitting
    ) {
      elem.AssertNotNull(nameof(elem));
      point.AssertNotNull(nameof(point));

      // If no connector lies within tolerance of the point, or that connector is unconnected, the
      // result is null.
      var self = ConnectorUtils.GetConnectorAt(elem, point, connectorType, tolerance);
      if (self is null) {
        return null;
      }

      if (self.IsConnected == false) {
        return null;
      }

      var doc = elem.Document;
      var id = elem.Id;

      foreach (Connector connectorRef in self.AllRefs) {
        var ct = connectorRef.ConnectorType;
        if (connectorType.HasFlag(ct) == false) {
          continue;
        }

        var connectorRefId = connectorRef.Owner.Id;

        if (connectorRefId == id) {
          continue;
        }

        // Only the first reference that passes the filters is returned, even if more neighbors
        // share this connector.
        return Tuple.Create(connectorRef.Owner, self, connectorRef);
      }

      return null;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static MEPSystemType GetSystemType(Element elem) {
      elem.AssertNotNull(nameof(elem));

      if (elem is MEPCurve mepCurve) {
        // A curve with no MEPSystem has no type id, so it gives null.
        var typeId = mepCurve.MEPSystem?.GetTypeId();
        if (typeId == null) {
          return null;
        }

        var type = elem.Document.GetElement(typeId) as MEPSystemType;
        return type;
      }

      if (elem is FamilyInstance fi) {
        // Family instances keep their system type in a parameter. If the parameter is missing, or
        // its id does not resolve to an MEPSystemType, the result is null.
        var param = fi.get_Parameter(BuiltInParameter.RBS_DUCT_PIPE_SYSTEM_TYPE_PARAM);
        if (param is null) {
          return null;
        }

        var typeId = param.AsElementId();
        var type = elem.Document.GetElement(typeId) as MEPSystemType;
        return type;
      }

      return null;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetSystemAbbreviation(Element elem) {
      elem.AssertNotNull(nameof(elem));

      var p = elem.get_Parameter(BuiltInParameter.RBS_DUCT_PIPE_SYSTEM_ABBREVIATION_PARAM);
      // The result is null when the element has no abbreviation parameter.
      return p?.AsString();
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double GetInsulationThickness(Element elem) {
      var p = elem.get_Parameter(BuiltInParameter.RBS_CURVE_INSULATION_THICKNESS_PARAM);
      // An element without the thickness parameter reports 0.
      return p?.AsDouble() ?? 0;
    }


    /// <summary>
    /// Compares ids by IntegerValue, so separate ElementId objects with the same value count as
    /// equal in the exclude check. The hash is that same integer.
    /// </summary>
    private sealed class ElementIdComparer : IEqualityComparer<ElementId> {
      public static ElementIdComparer Instance { get; } = new ElementIdComparer();

      public bool Equals(ElementId x, ElementId y) {
        return x.IntegerValue == y.IntegerValue;
      }

      public int GetHashCode(ElementId id) {
        return id.IntegerValue;
      }
    }
  }
}
