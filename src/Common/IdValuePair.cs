/*
 * Represents an unordered pair of integer ids. The constructor stores the smaller value in First,
 * so (a, b) and (b, a) are equal and hash alike. Every Create overload reduces its arguments to
 * integer id values and goes through that constructor.
 */
using System;
using RevitCommon;
using DB = Autodesk.Revit.DB;
using R = RevitCommon;
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;

namespace Common
{
  /// <summary>
  /// Id值对结构（为了适配类型，放在这里）
  /// </summary>
  public struct IdValuePair : IEquatable<IdValuePair>
  {
    public readonly int First;
    public readonly int Second;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IdValuePair(int first, int second)
    {
      // Orders the two ids so that First <= Second: Create(7, 3) stores First 3 and Second 7, and
      // equal ids fill both fields with the same value.
      if (first < second)
      {
        this.First = first;
        this.Second = second;
      }
      else
      {
        this.First = second;
        this.Second = first;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override bool Equals(object obj)
    {
      if (obj is IdValuePair)
      {
        IdValuePair ivp = (IdValuePair)obj;
        return Equals(ivp);
      }

      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Equals(IdValuePair other)
    {
      return First == other.First && Second == other.Second;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int GetHashCode()
    {
      // This evaluates as First << (14 - First + Second), because + and - bind tighter than <<;
      // for example, (1, 2) gives 1 << 15 = 32768. The normalized order keeps swapped pairs
      // hashing alike.
      return First << 14 - First + Second;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IdValuePair Create(int elemId1, int elemId2)
    {
      return new IdValuePair(elemId1, elemId2);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IdValuePair Create(ElemWrap elem1, ElemWrap elem2)
    {
      return Create(elem1.IdValue, elem2.IdValue);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IdValuePair Create(DB.ElementId elemId1, DB.ElementId elemId2)
    {
      return Create(elemId1.IntegerValue, elemId2.IntegerValue);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IdValuePair Create(DB.Element elem1, DB.Element elem2)
    {
      return Create(elem1.Id.IntegerValue, elem2.Id.IntegerValue);
    }
  }
}
