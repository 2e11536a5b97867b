/*
 * Holds two integer element id values as a pair whose order should not matter. The values are
 * stored through the RPair base in the order given, but GetHashCode combines them with an
 * unordered hash. The ElementId, Element and ElemWrap constructors each reduce their arguments to
 * int id values and chain down to the int constructor. The static Create overloads only forward to
 * the matching constructors.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
  /// <summary>
  /// 顺序不重要的 int Id 组合。
  /// </summary>
  public partial class IdPair : RPair<int, int>
  {
    /// <summary>
    /// 保护构造函数。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected IdPair()
    {
    }

    /// <summary>
    /// 带基础属性的构造函数。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IdPair(int idValue1, int idValue2)
      : base(idValue1, idValue2)
    {
    }

    /// <summary>
    /// Converts each ElementId with GetIdValue, then reuses the int constructor.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IdPair(ElementId id1, ElementId id2)
      : this(id1.GetIdValue(), id2.GetIdValue())
    {
    }

    /// <summary>
    /// Takes each element's Id and goes through the ElementId constructor, so elements end up as
    /// plain int values.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IdPair(Element elem1, Element elem2)
      : this(elem1.Id, elem2.Id)
    {
    }

    /// <summary>
    /// Reads IdValue from each wrapper directly, skipping the ElementId step.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IdPair(ElemWrap elemWrap1, ElemWrap elemWrap2)
      : this(elemWrap1.IdValue, elemWrap2.IdValue)
    {
    }

    /// <summary>
    /// 获取该实例的哈希值。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int GetHashCode()
    {
      // The hash does not depend on order, so IdPair(3, 7) and IdPair(7, 3) hash alike, while
      // First and Second still keep the order given.
      return HashUtils.MakeUnorderedHashCode(First, Second);
    }

    /// <summary>
    /// 构造该类的实例。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IdPair Create(int idValue1, int idValue2)
    {
      return new IdPair(idValue1, idValue2);
    }

    /// <summary>
    /// 构造该类的实例。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IdPair Create(ElementId id1, ElementId id2)
    {
      return new IdPair(id1, id2);
    }

    /// <summary>
    /// 构造该类的实例。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IdPair Create(Element elem1, Element elem2)
    {
      return new IdPair(elem1, elem2);
    }

    /// <summary>
    /// 构造该类的实例。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IdPair Create(ElemWrap elemWrap1, ElemWrap elemWrap2)
    {
      return new IdPair(elemWrap1, elemWrap2);
    }
  }
}
