// Stand-in for the host's Autodesk.Revit.DB.ElementId (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public class ElementId : IComparable<ElementId>, IEquatable<ElementId>
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public ElementId(BuiltInCategory category)
        {
            IntegerValue = (int)category;
        }

        public ElementId(BuiltInParameter parameterId)
        {
            IntegerValue = (int)parameterId;
        }

        public static ElementId InvalidElementId
        {
            get { return new ElementId(-1); }
        }

        public int IntegerValue { get; }

        public int Compare(ElementId id)
        {
            return CompareTo(id);
        }

        public int CompareTo(ElementId other)
        {
            return other is null ? 1 : IntegerValue.CompareTo(other.IntegerValue);
        }

        public bool Equals(ElementId other)
        {
            return !(other is null) && other.IntegerValue == IntegerValue;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ElementId);
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }

        public override string ToString()
        {
            return IntegerValue.ToString();
        }

        public static bool operator ==(ElementId first, ElementId second)
        {
            if (first is null)
            {
                return second is null;
            }
            return first.Equals(second);
        }

        public static bool operator !=(ElementId first, ElementId second)
        {
            return !(first == second);
        }

        public static bool operator <(ElementId first, ElementId second)
        {
            return first.CompareTo(second) < 0;
        }

        public static bool operator >(ElementId first, ElementId second)
        {
            return first.CompareTo(second) > 0;
        }

        public static bool operator <=(ElementId first, ElementId second)
        {
            return first.CompareTo(second) <= 0;
        }

        public static bool operator >=(ElementId first, ElementId second)
        {
            return first.CompareTo(second) >= 0;
        }
    }
}
