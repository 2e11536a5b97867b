/*
 * Holds two element id values in ascending order, so a pair compares the same whichever element is
 * given first. Each constructor and Create overload leads to the int constructor, after turning
 * Elements, ElementIds or ElemWrap objects into integer id values.
 */
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary>用于工具方法中的图元的排序，便于整理已发现的构件的对应关系</summary>
    public partial class UnorderedIdPair : IdPair
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UnorderedIdPair(int idValue1, int idValue2)
        {
            // Swaps when needed so that First ≤ Second: (7, 3) and (3, 7) both give First = 3 and
            // Second = 7. Equal ids take the else branch unchanged.
            if (idValue1 > idValue2)
            {
                First = idValue2;
                Second = idValue1;
            }
            else
            {
                First = idValue1;
                Second = idValue2;
            }
        }

        /// <summary>
        /// Converts each ElementId through GetIdValue before the ordering step.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UnorderedIdPair(ElementId id1, ElementId id2)
            : this(id1.GetIdValue(), id2.GetIdValue())
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UnorderedIdPair(Element elem1, Element elem2)
            : this(elem1.Id, elem2.Id)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public UnorderedIdPair(ElemWrap elemWrap1, ElemWrap elemWrap2)
            : this(elemWrap1.IdValue, elemWrap2.IdValue)
        {
        }

        /// <summary>
        /// The Create overloads only forward to the matching constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UnorderedIdPair Create(int idValue1, int idValue2)
        {
            return new UnorderedIdPair(idValue1, idValue2);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UnorderedIdPair Create(ElementId id1, ElementId id2)
        {
            return new UnorderedIdPair(id1, id2);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UnorderedIdPair Create(Element elem1, Element elem2)
        {
            return new UnorderedIdPair(elem1, elem2);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static UnorderedIdPair Create(ElemWrap elemWrap1, ElemWrap elemWrap2)
        {
            return new UnorderedIdPair(elemWrap1, elemWrap2);
        }
    }
}
