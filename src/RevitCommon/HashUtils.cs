/*
 * Builds hash codes for pairs of element ids that ignore argument order. The two integer ids are
 * sorted before being passed to Hash.Combine. The ElementId, Element and ElemWrap overloads assert
 * both arguments are non-null and then funnel into the integer overload.
 */
using Autodesk.Revit.DB;

using Common;

using System.Runtime.CompilerServices;

namespace RevitCommon
{
  public class HashUtils
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int MakeUnorderedHashCode(int idValue1, int idValue2)
      => (idValue1 <= idValue2) ? Hash.Combine(idValue1, idValue2) : Hash.Combine(idValue2, idValue1);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int MakeUnorderedHashCode(ElementId id1, ElementId id2)
    {
      id1.AssertNotNull(nameof(id1));
      id2.AssertNotNull(nameof(id2));

      var p1 = id1.IntegerValue;
      var p2 = id2.IntegerValue;

      return MakeUnorderedHashCode(p1, p2);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int MakeUnorderedHashCode(Element elem1, Element elem2)
    {
      elem1.AssertNotNull(nameof(elem1));
      elem2.AssertNotNull(nameof(elem2));

      // This reads the Id of each element, so it hashes the same as passing elem.Id to the
      // ElementId overload.
      var p1 = elem1.Id.IntegerValue;
      var p2 = elem2.Id.IntegerValue;

      return MakeUnorderedHashCode(p1, p2);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int MakeUnorderedHashCode(ElemWrap elemWrap1, ElemWrap elemWrap2)
    {
      elemWrap1.AssertNotNull(nameof(elemWrap1));
      elemWrap2.AssertNotNull(nameof(elemWrap2));

      return MakeUnorderedHashCode(elemWrap1.IdValue, elemWrap2.IdValue);
    }

  }
}
